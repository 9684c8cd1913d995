/*
 * Download state that takes the downloader FsmCreateDownloader left on the blackboard and forwards
 * its error and progress callbacks as patch events. It then starts the downloader and awaits its
 * task. Only a Succeed status moves the machine to FsmDownloadPackageOver; any other result is
 * logged and the machine stays here.
 */
using UniFramework.Machine;
using YooAsset;

public class FsmDownloadPackageFiles : IStateNode
{
	private StateMachine _machine;

	void IStateNode.OnCreate(StateMachine machine)
	{
		_machine = machine;
	}
	void IStateNode.OnEnter()
	{
		PatchEventDefine.PatchStepsChange.SendEventMessage("下载资源文件...");
		BeginDownload();
	}
	void IStateNode.OnUpdate()
	{
	}
	void IStateNode.OnExit()
	{
	}

	private async void BeginDownload()
	{
		var downloader = (ResourceDownloaderOperation)_machine.GetBlackboardValue("Downloader");
		// Callbacks are assigned before BeginDownload, so the first progress and error reports
		// reach the event listeners.
		downloader.DownloadErrorCallback = PatchEventDefine.WebFileDownloadFailed.SendEventMessage;
		downloader.DownloadUpdateCallback = PatchEventDefine.DownloadUpdate.SendEventMessage;
		Common.SimpleLogger.log($"开始下载资源文件: TotalCount={downloader.TotalDownloadCount}, TotalSize={downloader.TotalDownloadBytes / 1048576f:f1} MB", "INFO");
		downloader.BeginDownload();
		await downloader.Task;
		Common.SimpleLogger.log($"下载资源文件任务结束: Status={downloader.Status}, CurrentCount={downloader.CurrentDownloadCount}/{downloader.TotalDownloadCount}, CurrentSize={downloader.CurrentDownloadBytes / 1048576f:f1}/{downloader.TotalDownloadBytes / 1048576f:f1} MB", "INFO");

		// 检测下载结果
		if (downloader.Status != EOperationStatus.Succeed)
		{
			Common.SimpleLogger.log($"下载资源文件未成功, 停止进入后续流程: Status={downloader.Status}", "ERROR");
			return;
		}

		Common.SimpleLogger.log("下载资源文件成功, 准备进入下载完成状态", "INFO");
		_machine.ChangeState<FsmDownloadPackageOver>();
	}
}
