/*
 * Requests the package's latest version string from the remote server with a 60-second timeout. On
 * success it stores the string as "PackageVersion" on the blackboard and moves to
 * FsmUpdatePackageManifest. On failure it logs and sends PackageVersionRequestFailed, and the
 * machine stays in this state.
 */
using UniFramework.Machine;
using YooAsset;

internal class FsmRequestPackageVersion : IStateNode
{
	private StateMachine _machine;

	void IStateNode.OnCreate(StateMachine machine)
	{
		_machine = machine;
	}
	void IStateNode.OnEnter()
	{
		PatchEventDefine.PatchStepsChange.SendEventMessage("请求资源版本...");
		UpdatePackageVersion();
	}
	void IStateNode.OnUpdate()
	{
	}
	void IStateNode.OnExit()
	{
	}

	private async void UpdatePackageVersion()
	{
		string packageName = (string)_machine.GetBlackboardValue("PackageName");
		var package = YooAssets.GetPackage(packageName);
		Common.SimpleLogger.log($"开始请求资源版本: PackageName={packageName}, ResUrl={YooAssets.resUrl}, Fallback={YooAssets.resFallBackUrl}, ResVersion={YooAssets.resVersion}, ManifestVer={YooAssets.manifestVer}", "INFO");

		// The true argument asks YooAsset to append time ticks to the request URL, so a cached
		// copy of the version file is not reused.
		var operation = package.RequestPackageVersionAsync(true, 60);
		await operation.Task;
		Common.SimpleLogger.log($"请求资源版本完成: Status={operation.Status}, PackageVersion={operation.PackageVersion}, Error={operation.Error}", "INFO");

		if (operation.Status != EOperationStatus.Succeed)
		{
			YooLogger.Warning(operation.Error);
			Common.SimpleLogger.log($"请求资源版本失败: {operation.Error}", "ERROR");
			PatchEventDefine.PackageVersionRequestFailed.SendEventMessage();
		}
		else
		{
			Common.SimpleLogger.log($"请求资源版本成功: PackageVersion={operation.PackageVersion}", "INFO");
			_machine.SetBlackboardValue("PackageVersion", operation.PackageVersion);
			_machine.ChangeState<FsmUpdatePackageManifest>();
		}
	}
}
