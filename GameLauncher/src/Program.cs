/*
 * Entry point of the launcher. It scans the command line for "fixing", in any case, to turn on
 * YooAsset full verification, and lets UpdateSelfHelper end startup when a program update is
 * needed. It then installs handlers that log unhandled, unobserved-task and UI-thread exceptions
 * and runs the Main form.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Common;
using GameLauncher;
using GameLauncher.Common;
using YooAsset;

internal static class Program
{
	/// <summary>
	/// Logs type, message and stack, then recurses into InnerException, so three nested exceptions
	/// produce three logged blocks.
	/// </summary>
	private static void LogException(Exception ex)
	{
        SimpleLogger.log($"[{DateTime.Now}] 异常记录: {ex.GetType().Name}", "INFO");
        SimpleLogger.log($"异常消息: {ex.Message}", "INFO");
        SimpleLogger.log($"堆栈跟踪: {ex.StackTrace}", "INFO");

        if (ex.InnerException != null)
        {
            SimpleLogger.log($"内部异常:", "INFO");
            LogException(ex.InnerException);
        }
    }
	/// <summary>
	///  The main entry point for the application.
	/// </summary>
	[STAThread]
    static void Main()
    {
        bool isForceFullVerify = false;
        string[] args = Environment.GetCommandLineArgs();
        // Every argument is checked, including the executable path in args[0]; a match in any
        // position turns on verification.
        foreach (string arg in args)
        {
            if (string.Equals(arg, "fixing", StringComparison.OrdinalIgnoreCase))
            {
                isForceFullVerify = true;
            }
        }
        YooAssets.forceFullVerify = isForceFullVerify;
        if (isForceFullVerify)
        {
			SimpleLogger.log("检测到fixing启动参数, 本次启动将执行全局资源校验", "INFO");
		}
        bool isNeedOldSkin = false;

        // To customize application configuration such as set high DPI settings or default font,
        // see https://aka.ms/applicationconfiguration.
        ApplicationConfiguration.Initialize();

        // When this returns true, Main exits before any exception handler is registered or any
        // form is shown.
        if (UpdateSelfHelper.isNeedProgramUpdate(args))
        {
            return;
        }

        // 设置Windows Forms异常模式，让异常被捕获而不是直接崩溃
        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

        // 全局异常处理
        AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
        {
            Exception ex = (Exception)e.ExceptionObject;
            SimpleLogger.log($"全局捕获的未处理异常: {ex}", "INFO");
            LogException(ex);
			isNeedOldSkin = true;
        };

		// 任务异常处理
		TaskScheduler.UnobservedTaskException += (sender, e) =>
		{
			SimpleLogger.log($"全局捕获的未观察任务异常: {e.Exception}", "INFO");
			LogException(e.Exception);
			// SetObserved marks the exception as handled, so the runtime's unobserved-task policy
			// does not escalate it.
			e.SetObserved();
			isNeedOldSkin = true;
		};

		// Windows Forms线程异常处理
		Application.ThreadException += (sender, e) =>
		{
            isNeedOldSkin = true;
            GameLauncher.Launcher.GameLogic.Instance.exitWebView = true;
			Exception ex = e.Exception;
			LogException(ex);

			// 这里选择继续运行，避免整个程序崩溃
		};
		isNeedOldSkin = true;

		if (isNeedOldSkin)
        {
            Application.SetHighDpiMode(HighDpiMode.SystemAware);
            Application.EnableVisualStyles();
			Application.Run(new Main());
			SimpleLogger.log("normal UI finished...", "INFO");
		}
    }
}
