/*
 * A patch state that, once entered, takes the package name and version from the machine's
 * blackboard and asks that package to fetch the version's manifest. On success it moves the
 * machine to FsmCreateDownloader. On failure it raises PackageManifestUpdateFailed, which
 * GameLogic turns into a message and re-enabled controls, and the machine stays in this state.
 */
using UniFramework.Machine;
using YooAsset;

/// <summary>
/// Fetches the manifest of the version that FsmRequestPackageVersion stored on the blackboard.
/// </summary>
internal class FsmUpdatePackageManifest : IStateNode
{
	private StateMachine _machine;

	void IStateNode.OnCreate(StateMachine machine)
	{
		_machine = machine;
	}
	void IStateNode.OnEnter()
	{
		PatchEventDefine.PatchStepsChange.SendEventMessage("更新资源清单！");
		UpdateManifest();
	}
	void IStateNode.OnUpdate()
	{
	}
	void IStateNode.OnExit()
	{
	}

	/// <summary>
	/// This is async void, so OnEnter returns at the first await and the state change happens
	/// later, in the continuation.
	/// </summary>
	private async void UpdateManifest()
	{
		string packageName = (string)_machine.GetBlackboardValue("PackageName");
		string packageVersion = (string)_machine.GetBlackboardValue("PackageVersion");
		var package = YooAssets.GetPackage(packageName);
		var operation = package.UpdatePackageManifestAsync(packageVersion);
		await operation.Task;

		if (operation.Status != EOperationStatus.Succeed)
		{
			YooLogger.Warning(operation.Error);
			Common.SimpleLogger.log($"更新资源清单失败: {operation.Error}", "ERROR");
			PatchEventDefine.PackageManifestUpdateFailed.SendEventMessage();
		}
		else
		{
			Common.SimpleLogger.log($"更新资源清单成功: PackageVersion={packageVersion}", "INFO");
			_machine.ChangeState<FsmCreateDownloader>();
		}
	}
}
