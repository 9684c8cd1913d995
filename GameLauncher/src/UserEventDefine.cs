/*
 * User-action messages without fields, each posted through UniEvent by its own static
 * SendEventMessage. FsmCreateDownloader sends UserBeginDownloadWebFiles once there are files to
 * fetch.
 */
using UniFramework.Event;

public class UserEventDefine
{
	/// <summary>
	/// 用户尝试初始化
	/// </summary>
	public class UserTryInitialize : IEventMessage
	{
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new UserTryInitialize());
		}
	}

	/// <summary>
	/// 用户开始下载网络文件
	/// </summary>
	public class UserBeginDownloadWebFiles : IEventMessage
	{
		/// <summary>
		/// This is the type FsmCreateDownloader sends, not the same-named class in
		/// PatchEventDefine.
		/// </summary>
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new UserBeginDownloadWebFiles());
		}
	}

	/// <summary>
	/// 用户尝试更新静态版本
	/// </summary>
	public class UserTryRequestPackageVersion : IEventMessage
	{
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new UserTryRequestPackageVersion());
		}
	}

	/// <summary>
	/// 用户尝试更新补丁清单
	/// </summary>
	public class UserTryUpdatePackageManifest : IEventMessage
	{
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new UserTryUpdatePackageManifest());
		}
	}

	/// <summary>
	/// 用户尝试下载网络文件
	/// </summary>
	public class UserTryDownloadWebFiles : IEventMessage
	{
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new UserTryDownloadWebFiles());
		}
	}
}
