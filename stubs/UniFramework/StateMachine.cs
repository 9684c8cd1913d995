// Stand-in for UniFramework's state machine (UniFramework.Machine), written from the launcher's
// Fsm* callers: nodes created once, entered and left on ChangeState, and a blackboard.
using System;
using System.Collections.Generic;

namespace UniFramework.Machine
{
	public interface IStateNode
	{
		void OnCreate(StateMachine machine);
		void OnEnter();
		void OnUpdate();
		void OnExit();
	}

	public class StateMachine
	{
		private readonly Dictionary<Type, IStateNode> _nodes = new Dictionary<Type, IStateNode>();
		private readonly Dictionary<string, object> _blackboard = new Dictionary<string, object>();
		private IStateNode _current;

		/// <summary>
		/// The owner is ignored in this stub, while UniFramework's StateMachine keeps it as its
		/// Owner property.
		/// </summary>
		public StateMachine(object owner)
		{
		}

		public void AddNode<T>() where T : IStateNode, new()
		{
			if (_nodes.ContainsKey(typeof(T)))
				return;
			var node = new T();
			_nodes.Add(typeof(T), node);
			node.OnCreate(this);
		}

		public void ChangeState<T>() where T : IStateNode
		{
			if (!_nodes.TryGetValue(typeof(T), out var next))
				throw new InvalidOperationException($"State node {typeof(T).Name} was not added.");
			_current?.OnExit();
			_current = next;
			next.OnEnter();
		}

		public void SetBlackboardValue(string key, object value)
		{
			_blackboard[key] = value;
		}

		public object GetBlackboardValue(string key)
		{
			return _blackboard.TryGetValue(key, out var value) ? value : null;
		}
	}
}
