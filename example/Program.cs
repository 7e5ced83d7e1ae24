using System;
using System.IO;

/// <summary>
/// Plays Unity's part: loads the menu, then reads one player command a line from standard input
/// until the input ends or the game quits. The data folder is the first argument, "data" if none.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var dataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        Directory.CreateDirectory(dataPath);
        var commands = new Commands(dataPath, Console.Out);
        string line;
        while (!commands.Quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                commands.Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        return 0;
    }
}
