/*
 * Message types for the patch flow, each with a static SendEventMessage that creates an instance,
 * copies its arguments into public fields and posts it through UniEvent.SendMessage. Listeners
 * read those fields; the parameterless messages carry no data and signal only by their type.
 */
using UniFramework.Event;

public class PatchEventDefine
{
	/// <summary>
	/// 补丁流程步骤改变
	/// </summary>
	public class PatchStepsChange : IEventMessage
	{
		/// <summary>
		/// richText is stored unchanged in Tips; the states pass their step descriptions here.
		/// </summary>
		public static void SendEventMessage(string richText)
		{
			var msg = new PatchStepsChange();
			msg.Tips = richText;
			UniEvent.SendMessage(msg);
		}

		public string Tips;
	}

	/// <summary>
	/// 开始下载补丁文件
	/// </summary>
	public class StartDownloadWebFiles : IEventMessage
	{
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new StartDownloadWebFiles());
		}
	}

	/// <summary>
	/// 下载过程中的网络错误
	/// </summary>
	public class WebFileDownloadFailed : IEventMessage
	{
		/// <summary>
		/// The (fileName, error) signature matches the downloader's DownloadErrorCallback, so
		/// FsmDownloadPackageFiles assigns this method directly.
		/// </summary>
		public static void SendEventMessage(string fileName, string error)
		{
			var msg = new WebFileDownloadFailed();
			msg.FileName = fileName;
			msg.Error = error;
			UniEvent.SendMessage(msg);
		}

		public string FileName;
		public string Error;
	}

	public class UserTryDownloadWebFiles : IEventMessage
	{
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new UserTryDownloadWebFiles());
		}
	}

	public class DownloadUpdate : IEventMessage
	{
		/// <summary>
		/// The parameter order (total count, current count, total bytes, current bytes) matches
		/// DownloadUpdateCallback, which is assigned directly, so the order must stay as it is.
		/// </summary>
		public static void SendEventMessage(int TotalDownloadCount, int CurrentDownloadCount
			, long totalDownloadBytes, long currentDownloadBytes)
		{
			var msg = new DownloadUpdate();
			msg.TotalDownloadCount = TotalDownloadCount;
			msg.CurrentDownloadCount = CurrentDownloadCount;
			msg.TotalDownloadBytes = totalDownloadBytes;
			msg.CurrentDownloadBytes = currentDownloadBytes;
			UniEvent.SendMessage(msg);
		}

		// 总数
		public int TotalDownloadCount;

		// 结束个数
		public int CurrentDownloadCount;

		// 总数大小
		public long TotalDownloadBytes;

		// 当前下载大小
		public long CurrentDownloadBytes;
	}

	/// <summary>
	/// 初始化失败事件
	/// </summary>
	public class InitializeFailed : IEventMessage
	{
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new InitializeFailed());
		}
	}

	/// <summary>
	/// 请求远端版本失败
	/// </summary>
	public class PackageVersionRequestFailed : IEventMessage
	{
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new PackageVersionRequestFailed());
		}
	}

	/// <summary>
	/// 更新补丁清单失败
	/// </summary>
	public class PackageManifestUpdateFailed : IEventMessage
	{
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new PackageManifestUpdateFailed());
		}
	}

	/// <summary>
	/// A separate type from UserEventDefine.UserBeginDownloadWebFiles, which is the one
	/// FsmCreateDownloader sends.
	/// </summary>
	public class UserBeginDownloadWebFiles : IEventMessage
	{
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new UserBeginDownloadWebFiles());
		}
	}
}
