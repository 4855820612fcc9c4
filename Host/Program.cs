// The short example that plays the engine's part and its callers' part: it runs frames at about
// 30 a second, as the engine's player loop does, while it reads typed lines on standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        private const float FRAME_TIME_S = 1.0f / 30.0f;

        public static int Main(string[] args)
        {
            Func<string, bool> handleLine = Start(args);
            if (handleLine == null)
            {
                Console.WriteLine("usage: app host PORT [threaded] | app client ADDRESS PORT [threaded] | console host PORT | console client ADDRESS PORT | local | game");
                return 2;
            }
            Run(handleLine, FRAME_TIME_S);
            return 0;
        }

        /// <summary>
        /// Starts the role that args name and gives its handler of typed lines, or null.
        /// </summary>
        public static Func<string, bool> Start(string[] args)
        {
            if (args.Length == 0) return null;
            switch (args[0])
            {
                case "app": return RemoteConsoleRoles.StartApp(args);
                case "console": return RemoteConsoleRoles.StartConsole(args);
                case "local": return RemoteConsoleRoles.StartLocal();
                case "game": return GameScenes.Start();
                default: return null;
            }
        }

        /// <summary>
        /// Runs frames until a line handler answers false or the input ends, then quits as the
        /// player does.
        /// </summary>
        private static void Run(Func<string, bool> handleLine, float frameTimeS)
        {
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            bool inputOpen = true;
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
                inputOpen = false;
            });
            reader.IsBackground = true;
            reader.Start();

            Stopwatch clock = Stopwatch.StartNew();
            float lastS = 0;
            bool running = true;
            while (running)
            {
                // One line a frame, as a player's clicks come in frames of their own.
                if (lines.TryDequeue(out string line))
                {
                    if (line.Trim().Length > 0) running = handleLine(line.Trim());
                }
                if (!inputOpen && lines.IsEmpty) running = false;

                float nowS = (float)clock.Elapsed.TotalSeconds;
                EngineHost.RunFrame(Math.Max(nowS - lastS, 0.001f));
                lastS = nowS;
                RemoteConsoleRoles.UpdateConsole();

                int sleepMs = (int)((lastS + frameTimeS - (float)clock.Elapsed.TotalSeconds) * 1000);
                if (sleepMs > 0) Thread.Sleep(sleepMs);
            }
            EngineHost.Quit();
        }
    }
}
