using System.Windows.Forms;

namespace GameLauncher;

/// <summary>
/// What the .NET 6 Windows Forms template gives Program.cs, for net48.
/// </summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}

internal enum HighDpiMode
{
    DpiUnaware,
    SystemAware,
    PerMonitor,
    PerMonitorV2,
    DpiUnawareGdiScaled,
}

internal static class ApplicationHighDpiExtensions
{
    extension(Application)
    {
        /// <summary>net48 sets the DPI mode in the application manifest; this changes nothing.</summary>
        public static bool SetHighDpiMode(HighDpiMode highDpiMode) => false;
    }
}

internal static class MathF
{
    public static float Round(float x) => (float)System.Math.Round(x);
}
