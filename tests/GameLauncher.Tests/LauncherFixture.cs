/*
 * Starts one GameServer per test class on a free loopback port, serving a private temp copy of the
 * test data. It also writes launcher.ini into the test output folder so the launcher's base URL,
 * package and game path lead to that server and to the cache under yoo/DefaultPackage.
 * RecordingView stands in for the launcher window, keeping what GameLogic reports so tests can
 * await or inspect it. Test parallelization is off for the whole assembly because all tests share
 * these files, the port and GameLogic.Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GameLauncher.Launcher;
using Xunit;
using static Protocols.NetworkProtocolData;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameLauncher.Tests
{
    /// <summary>
    /// The stand-in server on a free loopback port, serving a copy of its data with the stand-in
    /// game in the package; launcher.ini beside the tests points at it.
    /// </summary>
    public sealed class LauncherFixture : IDisposable
    {
        public static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        public readonly int Port;
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "launcher-tests-" + Guid.NewGuid().ToString("N"));
        private readonly GameServer _server;

        public LauncherFixture()
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped again at once
            // so the port can be given to GameServer.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string source = Path.Combine(BaseDir, "data");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Substring(source.Length + 1) drops the source folder and its separator, so
                // .../data/res/1.0.0/readme.txt becomes res/1.0.0/readme.txt and the tree is
                // rebuilt under DataDir.
                string target = Path.Combine(DataDir, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            // The game executable from the test output is put into the served package folder so
            // the launcher downloads it with the other files; the copy loop above must already
            // have created res/1.0.0.
            File.Copy(Path.Combine(BaseDir, "Game.exe"), Path.Combine(PackageDir, "Game.exe"), true);

            File.WriteAllText(Path.Combine(BaseDir, "launcher.ini"),
                $"[launcher]\nbaseUrl=http://127.0.0.1:{Port}\npackage=DefaultPackage\ngameExe=yoo/DefaultPackage/Game.exe\n");
            _server = new GameServer(Port, DataDir);
            _server.Start();
        }

        /// <summary>
        /// The served package folder inside the copied data; tests read files here and move them
        /// away to make downloads fail.
        /// </summary>
        public string PackageDir => Path.Combine(DataDir, "res", "1.0.0");
        /// <summary>
        /// The launcher's download cache, matching gameExe in launcher.ini; it lives in the test
        /// output folder, so it is not removed on Dispose and carries over between tests.
        /// </summary>
        public static string CacheDir => Path.Combine(BaseDir, "yoo", "DefaultPackage");

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(DataDir, true);
        }
    }

    /// <summary>Records what GameLogic tells the window.</summary>
    public sealed class RecordingView : ILauncherView
    {
        /// <summary>
        /// States and Progress are written under a lock because GameLogic may report from several
        /// threads; tests read them only after awaiting the launcher.
        /// </summary>
        public readonly List<string> States = new List<string>();
        public readonly List<float> Progress = new List<float>();
        public string Channel;
        public long Selected;
        public bool? Enabled;
        /// <summary>
        /// Each TaskCompletionSource is completed with TrySetResult, so only the first server list,
        /// message or close is kept and later calls are ignored.
        /// </summary>
        public readonly TaskCompletionSource<(List<ServerItemData> servers, bool initFlag, long serverId)> ServerList = new TaskCompletionSource<(List<ServerItemData>, bool, long)>();
        public readonly TaskCompletionSource<string> Message = new TaskCompletionSource<string>();
        public readonly TaskCompletionSource<bool> Closed = new TaskCompletionSource<bool>();

        public void setStateText(string text) { lock (States) States.Add(text); }
        public void enableUICtrl(bool enable) => Enabled = enable;
        public void closeSelf() => Closed.TrySetResult(true);
        public void ShowMessageBox(string showText, Action cb) => Message.TrySetResult(showText);
        public void setChannelText(string channelText) => Channel = channelText;
        public void updateServerList(List<ServerItemData> servers, bool initFlag, long serverId) => ServerList.TrySetResult((servers, initFlag, serverId));
        public void setProgress(float fProgress) { lock (Progress) Progress.Add(fProgress); }

        public bool checkSelectIndex(ref long nSelectIdx)
        {
            // A Selected value of 0 means no server is chosen: the method returns false and leaves
            // nSelectIdx untouched.
            if (Selected == 0)
                return false;
            nSelectIdx = Selected;
            return true;
        }

        /// <summary>
        /// The test fails with "timed out" if the task is not done within the given seconds (60 by
        /// default); the second await then just returns the result or rethrows the task's
        /// exception.
        /// </summary>
        public static async Task<T> Within<T>(Task<T> task, int seconds = 60)
        {
            Assert.True(await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(seconds))) == task, "timed out");
            return await task;
        }
    }
}
