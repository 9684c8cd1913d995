using System;
using System.Drawing;
using System.IO;

namespace GameLauncher.Common;

/// <summary>
/// The launcher's pictures, in the folder "home" beside the program.
/// </summary>
internal static class HomeAssets
{
    /// <summary>
    /// Loads home\relativePath, reading '\' as this platform's separator. Returns null when the
    /// file is missing; the caller owns the image.
    /// </summary>
    public static Image? LoadImage(string relativePath)
    {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "home",
            relativePath.Replace('\\', Path.DirectorySeparatorChar));
        return File.Exists(path) ? Image.FromFile(path) : null;
    }
}
