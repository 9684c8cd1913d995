/*
 * Small helpers for the program folder, for directory creation and for clearing a file's read-only
 * flag.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace GameLauncher.Common;

public class Utils
{
    /// <summary>
    /// 获取程序根目录
    /// 非调试模式
    /// </summary>
    /// <returns></returns>
    public static string getProgramPath()
    {
        // Uses the directory of the process's main executable, not the current directory.
        var path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

        if (String.IsNullOrEmpty(path))
        {
            // 如果是Unit Test，就会没有返回， 所以要设置成当前路径
            path = Environment.CurrentDirectory;
        }

        return path;
    }

    public static void CreateFileDirectory(string filePath)
    {
        CreateDirectory(Path.GetDirectoryName(filePath));
    }

    public static void CreateDirectory(string directory)
    {
        // A bare file name has no directory part and is skipped. Existing folders are left alone,
        // and missing parent folders are created too.
        if (String.IsNullOrEmpty(directory))
            return;
        if (!Directory.Exists(directory))
            Directory.CreateDirectory(directory);
    }

    /// <summary>
    /// Clears only the read-only bit and keeps the other attributes. Returns true if the file ends
    /// up writable or already was, and false if it is missing or the change throws. Failures are
    /// written to the console, not thrown.
    /// </summary>
    public static bool RemoveReadOnlyAttribute(string filePath)
    {
        if (!File.Exists(filePath))
        {
            Console.WriteLine($"错误：文件不存在 - {filePath}");
            return false;
        }

        try
        {
            FileAttributes attributes = File.GetAttributes(filePath);
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                FileAttributes newAttributes = attributes & ~FileAttributes.ReadOnly;
                File.SetAttributes(filePath, newAttributes);
            }

            return true;
        }
        catch (Exception e)
        {
            Console.WriteLine($"操作失败：{e.Message}");
            return false;
        }
    }
}
