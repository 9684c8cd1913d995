/*
 * Initialization state: it gets or creates the YooAsset package named on the blackboard and builds
 * host-play parameters. Their cache file system fetches from a main and a fallback server, each
 * suffixed with YooAssets.resVersion. If the package is not initialized yet, it runs
 * InitializeAsync while a 30-second watchdog logs a stall. Success, or an already initialized
 * package, moves to FsmRequestPackageVersion; a failed status or any exception sends
 * InitializeFailed.
 */
using System;
using System.Threading.Tasks;
using UniFramework.Machine;
using YooAsset;

internal class FsmInitializePackage : IStateNode
{
	/// <summary>
	/// 远端资源地址查询服务类
	/// </summary>
	private class RemoteServices : IRemoteServices
	{
		private readonly string _defaultHostServer;
		private readonly string _fallbackHostServer;

		public RemoteServices(string defaultHostServer, string fallbackHostServer)
		{
			_defaultHostServer = defaultHostServer;
			_fallbackHostServer = fallbackHostServer;
		}
		string IRemoteServices.GetRemoteMainURL(string fileName)
		{
			return $"{_defaultHostServer}/{fileName}";
		}
		string IRemoteServices.GetRemoteFallbackURL(string fileName)
		{
			return $"{_fallbackHostServer}/{fileName}";
		}
	}

	private StateMachine _machine;

	void IStateNode.OnCreate(StateMachine machine)
	{
		_machine = machine;
	}
	void IStateNode.OnEnter()
	{
		PatchEventDefine.PatchStepsChange.SendEventMessage("初始化资源包！");
		InitPackage();
	}
	void IStateNode.OnUpdate()
	{
	}
	void IStateNode.OnExit()
	{
	}

	private async Task InitPackage()
	{
		try
		{
			// 资源系统运行模式
			EPlayMode playMode = (EPlayMode)_machine.GetBlackboardValue("PlayMode");
			string packageName = (string)_machine.GetBlackboardValue("PackageName");
			Common.SimpleLogger.log($"开始初始化资源包: PackageName={packageName}, PlayMode={playMode}", "INFO");

			// 创建资源包裹类
			var package = YooAssets.TryGetPackage(packageName);
			// TryGetPackage returns null for an unknown name, so the package is created on first
			// entry and reused when this state is entered again.
			if (package == null)
			{
				Common.SimpleLogger.log($"资源包不存在, 创建资源包: PackageName={packageName}", "INFO");
				package = YooAssets.CreatePackage(packageName);
			}
			else
			{
				Common.SimpleLogger.log($"资源包已存在: PackageName={packageName}, InitializeStatus={package.InitializeStatus}", "INFO");
			}

			InitializationOperation initializationOperation = null;

			string defaultHostServer = GetHostServerURL();
			string fallbackHostServer = GetFallBackServerURL();
			Common.SimpleLogger.log($"初始化资源包远端地址: Main={defaultHostServer}, Fallback={fallbackHostServer}, ResVersion={YooAssets.resVersion}, ManifestVer={YooAssets.manifestVer}", "INFO");
			IRemoteServices remoteServices = new RemoteServices(defaultHostServer, fallbackHostServer);
			var createParameters = new HostPlayModeParameters();
			createParameters.BuildinFileSystemParameters = FileSystemParameters.CreateDefaultBuildinFileSystemParameters();
			createParameters.CacheFileSystemParameters = FileSystemParameters.CreateDefaultCacheFileSystemParameters(remoteServices);
			// Full-verify mode, set from the "fixing" argument in Program, sets the cache file
			// system's verification concurrency limit to 4.
			if (YooAssets.forceFullVerify)
			{
				createParameters.CacheFileSystemParameters.AddParameter("FILE_VERIFY_MAX_CONCURRENCY", 4);
			}
			Common.SimpleLogger.log($"资源包初始化前状态: InitializeStatus={package.InitializeStatus}", "INFO");
			// A package that already succeeded skips InitializeAsync; any other status, including
			// an earlier failure, starts a new initialization.
			if (package.InitializeStatus != EOperationStatus.Succeed)
			{
				initializationOperation = package.InitializeAsync(createParameters);
				Common.SimpleLogger.log("已调用资源包InitializeAsync, 等待初始化完成...", "INFO");
				// Not awaited, so it runs alongside the initialization; it only logs and never
				// cancels the operation.
				LogInitializeWatchdog(initializationOperation);
				await initializationOperation.Task;
				Common.SimpleLogger.log($"资源包InitializeAsync完成: Status={initializationOperation.Status}, Error={initializationOperation.Error}", "INFO");

				if (initializationOperation.Status != EOperationStatus.Succeed)
				{
					YooLogger.Error(initializationOperation.Error ?? "");
					Common.SimpleLogger.log($"资源包初始化失败: {initializationOperation.Error}", "ERROR");
					PatchEventDefine.InitializeFailed.SendEventMessage();
					return;
				}

				Common.SimpleLogger.log("资源包初始化成功, 准备请求资源版本", "INFO");
			}
			else
			{
				Common.SimpleLogger.log("资源包已初始化成功, 直接请求资源版本", "INFO");
			}

			_machine.ChangeState<FsmRequestPackageVersion>();
		}
		catch (Exception ex)
		{
			Common.SimpleLogger.log($"资源包初始化异常: {ex.Message}", "ERROR");
			Common.SimpleLogger.log(ex.ToString(), "ERROR");
			PatchEventDefine.InitializeFailed.SendEventMessage();
		}
	}

	/// <summary>
	/// Waits 30000 ms once and logs an error only if the operation is still Processing by then.
	/// </summary>
	private async Task LogInitializeWatchdog(InitializationOperation operation)
	{
		try
		{
			await Task.Delay(30000);
			if (operation != null && operation.Status == EOperationStatus.Processing)
			{
				Common.SimpleLogger.log($"资源包初始化超过30秒仍未完成: Status={operation.Status}", "ERROR");
			}
		}
		catch (Exception ex)
		{
			Common.SimpleLogger.log($"资源包初始化观察日志异常: {ex.Message}", "ERROR");
		}
	}

	/// <summary>
	/// 获取资源服务器地址
	/// </summary>
	private string GetFallBackServerURL()
	{
		// 选择备用地址，直接追加版本号
		string backupUrl = string.IsNullOrEmpty(YooAssets.resFallBackUrl) ? YooAssets.resUrl : YooAssets.resFallBackUrl;
		// When resFallBackUrl is null or empty, the backup above is resUrl, so main and fallback
		// become the same address, e.g. both "base/3" for resVersion "3".
		string resVersion = YooAssets.resVersion;
		return $"{backupUrl}/{resVersion}";
	}

	/// <summary>
	/// 获取资源服务器地址
	/// </summary>
	private string GetHostServerURL()
	{
		// 使用主地址，直接追加版本号
		string mainUrl = YooAssets.resUrl;
		string resVersion = YooAssets.resVersion;
		return $"{mainUrl}/{resVersion}";
	}
}
