/*
 * Builds a resource downloader for the blackboard's package and stores it under "Downloader" for
 * the download state. When nothing needs fetching it skips to cache cleanup; otherwise it logs the
 * total size and sends the user begin-download event.
 */
using UniFramework.Machine;
using YooAsset;

public class FsmCreateDownloader : IStateNode
{
	private StateMachine _machine;

	void IStateNode.OnCreate(StateMachine machine)
	{
		_machine = machine;
	}
	void IStateNode.OnEnter()
	{
		CreateDownloader();
	}
	void IStateNode.OnUpdate()
	{
	}
	void IStateNode.OnExit()
	{
	}

	private void CreateDownloader()
	{
		string packageName = (string)_machine.GetBlackboardValue("PackageName");
		var package = YooAssets.GetPackage(packageName);

		int downloadingMaxNum = 10;
		int failedTryAgain = 3;
		var downloader = package.CreateResourceDownloader(downloadingMaxNum, failedTryAgain);
		// Stored before the zero check, so the blackboard entry exists on both paths.
		_machine.SetBlackboardValue("Downloader", downloader);

		//没有需要下载的资源
		if (downloader.TotalDownloadCount == 0)
		{
			_machine.ChangeState<FsmClearCacheBundle>();
			return;
		}

		int totalDownloadCount = downloader.TotalDownloadCount;
		// Converts bytes to megabytes with one decimal, e.g. 5,242,880 / 1048576 gives "5.0".
		string totalDownloadSizeMB = (downloader.TotalDownloadBytes / 1048576f).ToString("f1");
		Common.SimpleLogger.log($"需要下载文件数量: {totalDownloadCount}, 需要下载文件大小: {totalDownloadSizeMB} MB", "INFO");

		//发送开始下载事件
		UserEventDefine.UserBeginDownloadWebFiles.SendEventMessage();
	}
}
