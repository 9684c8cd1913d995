/*
 * Patch-flow state that clears the unused cache files of the package named on the blackboard, then
 * moves the machine to FsmStartLaunch.
 */
using UniFramework.Machine;
using YooAsset;

internal class FsmClearCacheBundle : IStateNode
{
	private StateMachine _machine;

	void IStateNode.OnCreate(StateMachine machine)
	{
		_machine = machine;
	}
	void IStateNode.OnEnter()
	{
		PatchEventDefine.PatchStepsChange.SendEventMessage("清理未使用的缓存文件！");
		string packageName = (string)_machine.GetBlackboardValue("PackageName");
		var package = YooAssets.GetPackage(packageName);
		var operation = package.ClearUnusedCacheFilesAsync();
		operation.Completed += Operation_Completed;
	}
	void IStateNode.OnUpdate()
	{
	}
	void IStateNode.OnExit()
	{
	}

    /// <summary>
    /// Runs whatever the operation's status is, so a failed cleanup still goes on to launch.
    /// </summary>
    private void Operation_Completed(AsyncOperationBase obj)
		=> _machine.ChangeState<FsmStartLaunch>();
}
