/*
 * Replaces the launcher's own executable. An update is pending when '<exe path>.bak' exists. The
 * launcher then copies itself to '<name>_temp<ext>', starts the copy with '--update-mode', its own
 * path and the .bak path, and exits. The copy waits, deletes the original, renames the .bak into
 * its place, starts it and exits.
 */
using Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace GameLauncher.Common
{
    public class UpdateSelfHelper
    {
        /// <summary>
        /// 检查是否需要程序自更新（.bak） 和 是否进入更新模式
        /// </summary>
        /// <param name="args">命令行参数</param>
        /// <returns></returns>
        public static bool isNeedProgramUpdate(string[] args)
        {
            // Index 0 is skipped, as in Environment.GetCommandLineArgs, where it holds the program
            // path. args[2] and args[3] are read later.
            if (args.Length > 1 && args[1] == "--update-mode")
            {
                ExecuteUpdateProcess(args);
                // True is returned whenever update mode is seen, whether or not the replacement
                // succeeded, since failures inside are only logged.
                return true;
            }
            else
            {
                var currentProcess = Process.GetCurrentProcess();
                var filePath = currentProcess.MainModule.FileName;

                // After an update, the temp copy used to do the swap is left behind and is deleted
                // on a normal start; while that copy is still running it stays for a later start.
                String backupToRemove = Path.Combine(Path.GetDirectoryName(filePath),
                    Path.GetFileNameWithoutExtension(filePath) + "_temp" + Path.GetExtension(filePath));
                if (File.Exists(backupToRemove))
                {
                    Utils.RemoveReadOnlyAttribute(backupToRemove);
                    try
                    {
                        File.Delete(backupToRemove);
                    }
                    catch (Exception)
                    {
                    }
                }

                // filePath is absolute, so Path.Combine returns just filePath + ".bak".
                // Launcher.exe is therefore checked as Launcher.exe.bak in the same folder.
                var newExePath = Path.Combine(Utils.getProgramPath(), filePath + ".bak");
                if (File.Exists(newExePath))
                {
                    StartUpdateProcess(newExePath);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 检查是否需要重启启动器
        /// </summary>
        /// <returns></returns>
        public static bool CheckRestartLauncher()
        {
            // Runs the same pending-update check as the normal-start branch, without the args
            // handling or the temp-copy cleanup.
            var currentProcess = Process.GetCurrentProcess();
            var filePath = currentProcess.MainModule.FileName;
            var newExePath = Path.Combine(Utils.getProgramPath(), filePath + ".bak");
            if (File.Exists(newExePath))
            {
                StartUpdateProcess(newExePath);
                return true;
            }

            return false;
        }

        private static void StartUpdateProcess(string newExePath)
        {
            try
            {
                var currentProcess = Process.GetCurrentProcess();
                var filePath = currentProcess.MainModule.FileName;
                // 创建备份 准备更新工具
                string tempPath = Path.Combine(Path.GetDirectoryName(filePath),
                    Path.GetFileNameWithoutExtension(filePath) + "_temp" + Path.GetExtension(filePath));
                // A stale temp copy is made writable and deleted. Here a failure to delete aborts
                // the update through the catch below.
                if (File.Exists(tempPath))
                {
                    Utils.RemoveReadOnlyAttribute(tempPath);
                    File.Delete(tempPath);
                }

                // The updater runs from this copy, so the original file is not in use by it when
                // it is replaced.
                File.Copy(filePath, tempPath, true);
                SimpleLogger.log("创建备份: " + tempPath, "INFO");

                // 启动新进程并传递参数
                Process.Start(new ProcessStartInfo
                {
                    FileName = tempPath,
                    Arguments = $"--update-mode \"{filePath}\" \"{newExePath}\"",
                    UseShellExecute = true
                });

                // 退出当前进程
                SimpleLogger.log("启动更新进程，即将退出...", "INFO");
                // Ends the process at once so the original executable can be released. Control
                // reaches the catch only if a step above threw.
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                SimpleLogger.log("更新启动失败: " + ex.Message, "INFO");
            }
        }

        private static void ExecuteUpdateProcess(string[] args)
        {
            try
            {
                // Fewer than four arguments means no paths were passed, and nothing is done.
                if (args.Length < 4) return;
                string originalExe = args[2];
                string newExe = args[3];

                SimpleLogger.log("更新模式启动", "INFO");
                SimpleLogger.log("原始程序: " + originalExe, "INFO");
                SimpleLogger.log("新版本: " + newExe, "INFO");

                // 等待原始进程完全退出
                Thread.Sleep(2000);

                // 替换原始文件
                if (File.Exists(originalExe))
                {
                    Utils.RemoveReadOnlyAttribute(originalExe);
                    // Makes up to 11 delete attempts one second apart, while the old process may
                    // still hold the file. If all of them fail, File.Move below throws because the
                    // target exists, and the error is only logged.
                    for (int i = 10; i >= 0; i--)
                    {
                        try
                        {
                            File.Delete(originalExe);
                            break;
                        }
                        catch (Exception)
                        {
                            Thread.Sleep(1000);
                        }
                    }
                }

                // Renaming the .bak consumes it, so later starts find no pending update.
                File.Move(newExe, originalExe);
                SimpleLogger.log("文件替换完成: " + originalExe, "INFO");
                // 启动原始程序
                Process.Start(new ProcessStartInfo
                {
                    FileName = originalExe,
                    UseShellExecute = true
                });

                SimpleLogger.log("更新完成，启动新版本程序", "INFO");
                // The temp copy exits, and the relaunched exe tries to delete it on startup.
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                SimpleLogger.log("更新执行失败: " + ex.Message, "INFO");
            }
        }
    }
}
