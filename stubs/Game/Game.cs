// Stand-in for the game client that the launcher downloads and starts: records the arguments it
// was started with (the server's ip and port) and its start time in launched.txt beside itself.
using System;
using System.IO;

internal static class Game
{
    private static int Main(string[] args)
    {
        string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {string.Join(" ", args)}";
        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "launched.txt"), line + Environment.NewLine);
        Console.WriteLine(line);
        return 0;
    }
}
