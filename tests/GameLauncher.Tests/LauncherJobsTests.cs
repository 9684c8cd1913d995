/*
 * Drives GameLogic.Instance end to end against the fixture's server. StartUp writes
 * GameConfig.json with a channel and server id, binds a fresh RecordingView and runs initSystem.
 * The tests then check notices, a channel's server list, the package download, repair, cache
 * cleanup, a failed download and the no-server prompt. StartGame also selects server 101, clicks
 * start, waits for the window to close and polls the cache for launched.txt. GameLogic, YooAssets
 * and the cache are shared, so these tests rely on running one at a time, and later tests work on
 * whatever cache earlier ones left.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common;
using GameLauncher.Common;
using GameLauncher.Launcher;
using Newtonsoft.Json.Linq;
using UniFramework.Event;
using Xunit;
using YooAsset;

namespace GameLauncher.Tests
{
    public class LauncherJobsTests : IClassFixture<LauncherFixture>
    {
        private readonly LauncherFixture _fixture;
        /// <summary>
        /// Static because the listener registered in the static constructor is shared by the whole
        /// type and must see the flag that FailedDownload sets.
        /// </summary>
        private static bool _breakNextDownload;
        private static string _brokenFile;

        static LauncherJobsTests()
        {
            // Takes a file away on the server once the downloader has listed it, so its download fails.
            UniEvent.AddListener<PatchEventDefine.PatchStepsChange>(msg =>
            {
                // The flag is cleared before the move so only one download is broken; renaming the
                // file makes the server unable to find it.
                if (_breakNextDownload && ((PatchEventDefine.PatchStepsChange)msg).Tips == "下载资源文件...")
                {
                    _breakNextDownload = false;
                    File.Move(_brokenFile, _brokenFile + ".away");
                }
            });
        }

        public LauncherJobsTests(LauncherFixture fixture)
        {
            _fixture = fixture;
        }

        private static string ConfigFile => Path.Combine(LauncherFixture.BaseDir, "GameConfig.json");
        private static string Cached(string name) => Path.Combine(LauncherFixture.CacheDir, name);

        private static async Task<RecordingView> StartUp(string channel, long serverId)
        {
            // The doubled braces are literal braces in the interpolated string, so StartUp("2",
            // 202) writes {"channel":"2","serverid":202}.
            File.WriteAllText(ConfigFile, $"{{\"channel\":\"{channel}\",\"serverid\":{serverId}}}");
            var view = new RecordingView();
            // The view is bound before initSystem so everything start-up reports reaches this
            // view.
            GameLogic.Instance.bindLauncherView(view);
            await GameLogic.Instance.initSystem(view);
            return view;
        }

        private static async Task<RecordingView> StartGame()
        {
            var view = await StartUp("1", 0);
            view.Selected = 101;
            // The old marker is deleted first so the wait below only sees this run's launch.
            File.Delete(Cached("launched.txt"));
            await GameLogic.Instance.onStartClick();
            await RecordingView.Within(view.Closed.Task);
            // Polls up to 300 times every 100 ms, about 30 seconds, and returns even if the file
            // never appears; the callers' asserts then fail.
            for (int i = 0; i < 300 && !File.Exists(Cached("launched.txt")); i++)
                await Task.Delay(100);
            return view;
        }

        [Fact]
        public async Task Notices_ArriveAsPlainTextLines()
        {
            await StartUp("1", 0);

            var items = await SysNoticeClient.FetchPageNoticesAsync(0, 20);

            Assert.Equal(3, items.Count);
            // QuickRemoveTime is expected to keep only the date part of publicTime.
            Assert.Equal("2026-12-01", SysNoticeClient.QuickRemoveTime(items[0].publicTime));
            Assert.Equal("1.0.0 版本已上线\n新增内容：\n• 新地图\n• 新怪兽", HtmlNoticeFormatter.ToPlainText(items[0].content));
        }

        [Fact]
        public async Task StartUp_ChecksTheVersionAndShowsTheChannelsServersWithTheSavedOne()
        {
            var view = await StartUp("2", 202);

            // Only the first list is awaited; initFlag is true for the list sent at start-up, and
            // serverId is the 202 saved in GameConfig.json.
            var (servers, initFlag, serverId) = await RecordingView.Within(view.ServerList.Task);
            Assert.Equal("2", view.Channel);
            Assert.Equal(new long[] { 201, 202 }, servers.Select(s => s.Id));
            Assert.True(initFlag);
            Assert.Equal(202, serverId);
            // Both resource URLs are expected to be baseUrl from launcher.ini plus /res, and the
            // version numbers come from the server's answer.
            Assert.Equal($"http://127.0.0.1:{_fixture.Port}/res", YooAssets.resUrl);
            Assert.Equal(YooAssets.resUrl, YooAssets.resFallBackUrl);
            Assert.Equal("1.0.0", YooAssets.resVersion);
            Assert.Equal("1", YooAssets.manifestVer);
            Assert.Equal("1.0.0", GameLogic.Instance._currentVer);
            Assert.Contains("当前版本: 1.0.0", view.States);
        }

        [Fact]
        public async Task ChannelChange_SavesTheChannelAndReloadsTheList()
        {
            await StartUp("2", 0);
            // A new view is bound after start-up so its ServerList can only be completed by the
            // reload below, not by the start-up list.
            var view = new RecordingView();
            GameLogic.Instance.bindLauncherView(view);

            // The saved channel and the request channel are set separately here; passing false to
            // updateServerList marks it as a reload rather than the start-up list.
            GameLogic.Instance.writeChannelToCfg(1);
            HttpRequest.channel = "1";
            await GameLogic.Instance.updateServerList(false);

            var (servers, initFlag, _) = await RecordingView.Within(view.ServerList.Task);
            Assert.Equal(new long[] { 101 }, servers.Select(s => s.Id));
            Assert.False(initFlag);
            Assert.Equal("1", (string)JObject.Parse(File.ReadAllText(ConfigFile))["channel"]);
        }

        [Fact]
        public async Task Start_DownloadsThePackageAndStartsTheGameWithTheServersAddress()
        {
            // Removing the cache makes the next start download every file of the package.
            if (Directory.Exists(LauncherFixture.CacheDir))
                Directory.Delete(LauncherFixture.CacheDir, true);

            var view = await StartGame();

            Assert.Equal(File.ReadAllBytes(Path.Combine(_fixture.PackageDir, "readme.txt")), File.ReadAllBytes(Cached("readme.txt")));
            Assert.True(File.Exists(Cached("Game.exe")));
            // The last progress report must be 100, and the start button must stay disabled after
            // a successful launch.
            Assert.Equal(100f, view.Progress.Last());
            Assert.Equal(false, view.Enabled);
            Assert.EndsWith("127.0.0.1 7001", File.ReadAllText(Cached("launched.txt")).Trim());
            Assert.Equal(101, (long)JObject.Parse(File.ReadAllText(ConfigFile))["serverid"]);
        }

        [Fact]
        public async Task Fixing_RefetchesAFileCorruptedAtItsOwnSizeOnlyWithFullVerify()
        {
            await StartGame();
            byte[] good = File.ReadAllBytes(Cached("readme.txt"));
            // Flipping every bit keeps the file's length, so a size-only check passes and a normal
            // start leaves the bad bytes; only forceFullVerify makes the content check refetch the
            // file.
            byte[] bad = good.Select(b => (byte)~b).ToArray();
            File.WriteAllBytes(Cached("readme.txt"), bad);

            await StartGame();
            Assert.Equal(bad, File.ReadAllBytes(Cached("readme.txt")));

            YooAssets.forceFullVerify = true;
            try
            {
                await StartGame();
            }
            finally
            {
                // Reset in finally because YooAssets is static, and leaving it on would make every
                // later start fully verify.
                YooAssets.forceFullVerify = false;
            }
            Assert.Equal(good, File.ReadAllBytes(Cached("readme.txt")));
        }

        [Fact]
        public async Task Start_ClearsCachedFilesTheManifestDoesNotList()
        {
            Directory.CreateDirectory(LauncherFixture.CacheDir);
            // The manifest does not list this file, so the start must delete it while keeping the
            // files it does list.
            File.WriteAllText(Cached("stale.bin"), "old");

            await StartGame();

            Assert.False(File.Exists(Cached("stale.bin")));
            Assert.True(File.Exists(Cached("readme.txt")));
        }

        [Fact]
        public async Task FailedDownload_ShowsTheReasonAndEnablesStartAgain()
        {
            var view = await StartUp("1", 0);
            view.Selected = 101;
            // Deleting the cached copy puts readme.txt into the download list, so the listener's
            // move makes exactly that download fail.
            File.Delete(Cached("readme.txt"));
            _brokenFile = Path.Combine(_fixture.PackageDir, "readme.txt");
            _breakNextDownload = true;
            try
            {
                await GameLogic.Instance.onStartClick();
                string message = await RecordingView.Within(view.Message.Task);

                Assert.Contains("readme.txt", message);
                // After the failure the start button is enabled again and the window stays open.
                Assert.Equal(true, view.Enabled);
                Assert.False(view.Closed.Task.IsCompleted);
            }
            finally
            {
                _breakNextDownload = false;
                if (File.Exists(_brokenFile + ".away"))
                    File.Move(_brokenFile + ".away", _brokenFile);
            }
        }

        [Fact]
        public async Task Start_WithNoServerSelected_AsksForOneAndStartsNothing()
        {
            var view = await StartUp("2", 0);

            await GameLogic.Instance.onStartClick();

            Assert.Equal("请先选择服务器！", await RecordingView.Within(view.Message.Task));
            // Null means enableUICtrl was never called, so the click stopped before any download
            // began.
            Assert.Null(view.Enabled);
        }
    }
}
