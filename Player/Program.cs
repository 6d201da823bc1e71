// Player <view> [--screen WxH] [--dir DIR] [--resources DIR]: opens the view and reads commands from stdin.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// Applies the options, copies the shipped StreamingAssets, opens the view, then feeds
        /// stdin lines to the Runner one at a time and runs idle frames while no line is waiting.
        /// It returns 2 when no view is given, and 0 on quit or at the end of stdin.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Player <view> [--screen WxH] [--dir DIR] [--resources DIR]");
                return 2;
            }
            // Options come as name/value pairs after the view name; an unknown name is skipped
            // together with its value, and a trailing name with no value is ignored.
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--screen":
                        string[] wh = args[i + 1].Split('x');
                        Screen.SetResolution(int.Parse(wh[0]), int.Parse(wh[1]), false);
                        break;
                    case "--dir": Application.RootDirectory = args[i + 1]; break;
                    case "--resources": Resources.Roots.Insert(0, args[i + 1]); break;
                }
            }

            // StreamingAssets ship beside the Player (the build puts the hot-fix bundle there); --dir gets a copy.
            string shipped = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            // Both paths are compared in full form so a folder is never copied onto itself; files
            // already in the destination are overwritten.
            if (Directory.Exists(shipped) && Path.GetFullPath(shipped) != Path.GetFullPath(Application.streamingAssetsPath))
            {
                foreach (string file in Directory.GetFiles(shipped)) File.Copy(file, Path.Combine(Application.streamingAssetsPath, Path.GetFileName(file)), true);
            }

            Runner runner = new Runner();
            runner.Open(args[0]);

            BlockingCollection<string> lines = new BlockingCollection<string>();
            // Reading stdin blocks, so a background thread queues the lines while the main thread
            // keeps running frames; as a background thread it does not keep the process alive
            // after Main returns.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            while (!runner.Quit)
            {
                if (lines.TryTake(out string line))
                {
                    Console.Out.WriteLine("$ " + line);
                    runner.Execute(line);
                }
                else if (lines.IsCompleted) break;
                else runner.Frames(1);
            }
            return 0;
        }
    }
}
