/*
 * Starts the scene named by the first argument (Main by default), then feeds each input line to
 * the host until it ends or input runs out.
 */
using System;

namespace Play
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = new Host();
            host.Start(args.Length > 0 ? args[0] : "Main");
            string line;
            while (!host.Ended && (line = Console.ReadLine()) != null) host.Run(line);
        }
    }
}
