using GameLauncher.Launcher;
using UniFramework.Machine;

/// <summary>
/// The package is up to date: starts the game.
/// </summary>
internal class FsmStartLaunch : IStateNode
{
	void IStateNode.OnCreate(StateMachine machine)
	{
	}
	void IStateNode.OnEnter()
	{
		PatchEventDefine.PatchStepsChange.SendEventMessage("启动游戏！");
		GameLogic.Instance.startGame();
	}
	void IStateNode.OnUpdate()
	{
	}
	void IStateNode.OnExit()
	{
	}
}
