/*
 * One shared instance drives the launcher window through ILauncherView. initSystem reads the local
 * settings, then checks the version and fetches the server list over HTTP. onStartClick saves the
 * chosen server and runs the patch states. startGame starts the game process. The patch states
 * report back only through UniEvent messages, which the constructor routes to the view as step
 * text, progress and failures. Every view call is skipped while no view is bound, so events that
 * arrive before binding are lost.
 */
using System.Diagnostics;
using System.IO;
using Common;
using GameLauncher.Common;
using Newtonsoft.Json;
using Protocols;
using UniFramework.Event;
using UniFramework.Machine;
using YooAsset;
using static Protocols.NetworkProtocolData;

namespace GameLauncher.Launcher;

/// <summary>
/// The launcher's logic behind the window: settings, version check, server list, the patch state
/// machine and the game's start.
/// </summary>
public class GameLogic
{
    public static GameLogic Instance { get; } = new();

    public bool exitWebView;
    /// <summary>
    /// Holds the game version from the last successful check and stays empty until then.
    /// </summary>
    public string _currentVer = "";

    private ILauncherView? _view;
    private string _packageName = "DefaultPackage";
    private string _gameExe = "yoo/DefaultPackage/Game.exe";
    private GameConfigData _config = new() { channel = "1" };
    private List<ServerItemData> _servers = new();
    /// <summary>
    /// Set only by a successful checkVersion. While it is false, onStartClick checks again before
    /// patching.
    /// </summary>
    private bool _versionChecked;
    /// <summary>
    /// Built on the first start click and reused afterwards, so a retry after a failure restarts at
    /// FsmInitializePackage with the same nodes and blackboard.
    /// </summary>
    private StateMachine? _machine;

    /// <summary>
    /// Resolves against the program's folder rather than the current directory, so the settings
    /// files are found whatever folder the launcher was started from.
    /// </summary>
    private static string ProgramFile(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);

    private GameLogic()
    {
        UniEvent.AddListener<PatchEventDefine.PatchStepsChange>(msg => _view?.setStateText(((PatchEventDefine.PatchStepsChange)msg).Tips));
        UniEvent.AddListener<PatchEventDefine.DownloadUpdate>(msg =>
        {
            var update = (PatchEventDefine.DownloadUpdate)msg;
            // Shows the percentage of bytes downloaded. For example, 25 of 200 bytes gives 12.5. A
            // total of 0 shows 100 instead of dividing by zero.
            _view?.setProgress(update.TotalDownloadBytes > 0 ? update.CurrentDownloadBytes * 100f / update.TotalDownloadBytes : 100f);
        });
        // Moves the machine to the download state; before the first start click there is no
        // machine and this does nothing.
        UniEvent.AddListener<UserEventDefine.UserBeginDownloadWebFiles>(_ => _machine?.ChangeState<FsmDownloadPackageFiles>());
        UniEvent.AddListener<PatchEventDefine.InitializeFailed>(_ => onPatchFailed("资源包初始化失败，请重试！"));
        UniEvent.AddListener<PatchEventDefine.PackageVersionRequestFailed>(_ => onPatchFailed("请求资源版本失败，请检查网络后重试！"));
        UniEvent.AddListener<PatchEventDefine.PackageManifestUpdateFailed>(_ => onPatchFailed("更新资源清单失败，请检查网络后重试！"));
        UniEvent.AddListener<PatchEventDefine.WebFileDownloadFailed>(msg =>
        {
            var failed = (PatchEventDefine.WebFileDownloadFailed)msg;
            onPatchFailed($"下载文件失败: {failed.FileName}, {failed.Error}");
        });
    }

    public void bindLauncherView(ILauncherView view)
    {
        _view = view;
    }

    /// <summary>
    /// Reads launcher.ini and GameConfig.json, then checks the version and loads the server list
    /// in the background; the returned task ends when both are done.
    /// </summary>
    public Task initSystem(ILauncherView view)
    {
        _view = view;
        var ini = new Ini(ProgramFile("launcher.ini"));
        HttpRequest.baseUrl = ini.GetValue("baseUrl", "launcher", "");
        _packageName = ini.GetValue("package", "launcher", _packageName);
        _gameExe = ini.GetValue("gameExe", "launcher", _gameExe);

        string configFile = ProgramFile("GameConfig.json");
        // A missing file, or JSON that deserializes to null, keeps the default config with channel
        // "1"; malformed JSON makes JsonConvert throw out of initSystem.
        if (File.Exists(configFile))
            _config = JsonConvert.DeserializeObject<GameConfigData>(File.ReadAllText(configFile)) ?? _config;
        HttpRequest.channel = _config.channel ?? "";
        view.setChannelText(HttpRequest.channel);
        SimpleLogger.log($"启动器初始化: BaseUrl={HttpRequest.baseUrl}, Channel={HttpRequest.channel}, Package={_packageName}", "INFO");
        // The network steps are not awaited here, so the caller decides whether to wait for them.
        return initNetwork();
    }

    private async Task initNetwork()
    {
        await checkVersion();
        // The server list is fetched even if the version check failed, since checkVersion's result
        // is ignored here.
        await updateServerList(true);
    }

    private async Task<bool> checkVersion()
    {
        try
        {
            var resp = await HttpRequest.RequestHttp<RespCheckVersion>("/api/version/checkVersion", new Dictionary<string, object>());
            // Only code "200" with a non-null result counts as success. Any other reply, or an
            // exception, returns false and leaves _versionChecked false.
            if (resp?.code == "200" && resp.result != null)
            {
                YooAssets.resUrl = resp.result.resUrl;
                YooAssets.resFallBackUrl = resp.result.resUrl2;
                YooAssets.resVersion = resp.result.gameVer;
                YooAssets.manifestVer = resp.result.verhash;
                _currentVer = resp.result.gameVer ?? "";
                _versionChecked = true;
                SimpleLogger.log($"版本检查成功: GameVer={_currentVer}, ResUrl={YooAssets.resUrl}", "INFO");
                _view?.setStateText($"当前版本: {_currentVer}");
                return true;
            }
            SimpleLogger.log($"版本检查失败: code={resp?.code}", "ERROR");
            _view?.setStateText($"版本检查失败: code={resp?.code}");
        }
        catch (Exception ex)
        {
            SimpleLogger.log($"版本检查异常: {ex.Message}", "ERROR");
            _view?.setStateText("版本检查失败，请检查网络！");
        }
        return false;
    }

    public async Task updateServerList(bool initFlag)
    {
        try
        {
            var resp = await HttpRequest.RequestHttp<RespGetServerList>("/api/server/getServerList", new Dictionary<string, object>());
            // Also catches a null response, because resp?.code is then null.
            if (resp?.code != "200")
            {
                SimpleLogger.log($"获取服务器列表失败: code={resp?.code}", "ERROR");
                _view?.setStateText("获取服务器列表失败！");
                return;
            }
            // A reply with no result gives an empty list rather than null.
            _servers = resp.result?.servers ?? new List<ServerItemData>();
            SimpleLogger.log($"获取服务器列表成功: Channel={HttpRequest.channel}, Count={_servers.Count}", "INFO");
            _view?.updateServerList(_servers, initFlag, _config.serverid);
        }
        catch (Exception ex)
        {
            SimpleLogger.log($"获取服务器列表异常: {ex.Message}", "ERROR");
            _view?.setStateText("获取服务器列表失败，请检查网络！");
        }
    }

    public void writeChannelToCfg(int channel)
    {
        // Only the saved file changes: HttpRequest.channel keeps its old value until initSystem
        // reads the config again.
        _config.channel = channel.ToString();
        saveConfig();
    }

    private void saveConfig()
    {
        File.WriteAllText(ProgramFile("GameConfig.json"), JsonConvert.SerializeObject(_config));
    }

    /// <summary>
    /// Checks the selection, then runs the patch state machine from FsmInitializePackage; the
    /// returned task ends once the machine has been started.
    /// </summary>
    public async Task onStartClick()
    {
        if (_view is null)
            return;
        long serverId = 0;
        // Fills serverId through ref and returns false when no server is selected.
        if (!_view.checkSelectIndex(ref serverId))
        {
            _view.ShowMessageBox("请先选择服务器！", () => { });
            return;
        }
        // Saved before any network step, because startGame later finds the server by
        // _config.serverid.
        _config.serverid = serverId;
        saveConfig();

        // The controls stay disabled for the whole run; in this class they are enabled again only
        // by a failed version check below or by onPatchFailed.
        _view.enableUICtrl(false);
        _view.setProgress(0);
        // Short-circuits, so the check runs again only when no earlier check succeeded.
        if (!_versionChecked && !await checkVersion())
        {
            _view.enableUICtrl(true);
            return;
        }

        if (_machine is null)
        {
            _machine = new StateMachine(this);
            _machine.AddNode<FsmInitializePackage>();
            _machine.AddNode<FsmRequestPackageVersion>();
            _machine.AddNode<FsmUpdatePackageManifest>();
            _machine.AddNode<FsmCreateDownloader>();
            _machine.AddNode<FsmDownloadPackageFiles>();
            _machine.AddNode<FsmDownloadPackageOver>();
            _machine.AddNode<FsmClearCacheBundle>();
            _machine.AddNode<FsmStartLaunch>();
            // These blackboard values are read by the states; FsmUpdatePackageManifest, for
            // example, reads PackageName.
            _machine.SetBlackboardValue("PackageName", _packageName);
            _machine.SetBlackboardValue("PlayMode", EPlayMode.HostPlayMode);
        }
        SimpleLogger.log($"开始更新流程: ServerId={serverId}", "INFO");
        _machine.ChangeState<FsmInitializePackage>();
    }

    /// <summary>
    /// Logs the reason, re-enables the controls and shows the reason to the user, leaving the
    /// machine in whatever state it reached so the next click can restart it.
    /// </summary>
    private void onPatchFailed(string reason)
    {
        SimpleLogger.log(reason, "ERROR");
        _view?.enableUICtrl(true);
        _view?.ShowMessageBox(reason, () => { });
    }

    /// <summary>
    /// Starts the downloaded game with the selected server's ip and port, then closes the launcher.
    /// </summary>
    public void startGame()
    {
        // If no server matches, server is null and the arguments become a single space, because
        // null interpolates as an empty string.
        var server = _servers.FirstOrDefault(s => s.Id == _config.serverid);
        // A relative _gameExe such as the default is joined to the program folder and normalised.
        string exe = Path.GetFullPath(ProgramFile(_gameExe));
        string arguments = $"{server?.ip} {server?.port}";
        try
        {
            // Sets the working folder to the executable's own folder, so the game resolves its
            // relative files there; with UseShellExecute off, the exe is started directly.
            Process.Start(new ProcessStartInfo(exe, arguments)
            {
                WorkingDirectory = Path.GetDirectoryName(exe),
                UseShellExecute = false,
            });
        }
        catch (Exception ex)
        {
            // A start failure is reported like a patch failure, so the launcher stays open with
            // its controls enabled.
            onPatchFailed($"启动游戏失败: {ex.Message}");
            return;
        }
        SimpleLogger.log($"启动游戏: {exe} {arguments}", "INFO");
        _view?.closeSelf();
    }
}
