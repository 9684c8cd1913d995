// Stand-in for UniFramework's event bus (UniFramework.Event), written from the launcher's
// *EventDefine callers: listeners by message type, called in order on the sender's thread.
using System;
using System.Collections.Generic;

namespace UniFramework.Event
{
	public interface IEventMessage
	{
	}

	public static class UniEvent
	{
		private static readonly Dictionary<Type, List<Action<IEventMessage>>> _listeners = new Dictionary<Type, List<Action<IEventMessage>>>();

		public static void AddListener<T>(Action<IEventMessage> listener) where T : IEventMessage
		{
			lock (_listeners)
			{
				if (!_listeners.TryGetValue(typeof(T), out var list))
					_listeners[typeof(T)] = list = new List<Action<IEventMessage>>();
				list.Add(listener);
			}
		}

		public static void SendMessage(IEventMessage message)
		{
			Action<IEventMessage>[] listeners;
			lock (_listeners)
			{
				if (!_listeners.TryGetValue(message.GetType(), out var list))
					return;
				listeners = list.ToArray();
			}
			foreach (var listener in listeners)
				listener(message);
		}
	}
}
