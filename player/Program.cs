using System;
using System.IO;

namespace Player
{
    /// <summary>
    /// The console player: one command a line from standard input (or from the file given as first argument);
    /// the view goes to standard output after each command, the engine's and plugins' logs to standard error.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            using TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            using (var host = new PlayerHost())
            {
                string line;
                // Reading stops once the game has quit, even when lines remain.
                while (!host.Exited && (line = input.ReadLine()) != null)
                {
                    // Blank lines and lines starting with # are skipped and not echoed.
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                    Console.Out.WriteLine("> " + line.Trim());
                    Console.Out.WriteLine(host.Run(line));
                    Console.Out.Flush();
                }
                // At the end of input, the scene still gets its quit once.
                if (!host.Exited) host.Quit();
            }
            return 0;
        }
    }
}
