using System;
using System.IO;

namespace Common;

public static class SimpleLogger
{
    private static readonly object _sync = new();

    /// <summary>
    /// Appends "time [level] message" to logs/launcher.log beside the program. Logging never
    /// throws, so a failed write is dropped.
    /// </summary>
    public static void log(string message, string level)
    {
        try
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            lock (_sync)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, "launcher.log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
            }
        }
        catch (Exception)
        {
        }
    }
}
