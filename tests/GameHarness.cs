using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Host's game role on a saved-data folder of its own, with what it prints captured.
    /// </summary>
    public class GameHarness : IDisposable
    {
        public readonly string dataPath = Path.Combine(Path.GetTempPath(), "eldelix-test-" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter output = new StringWriter();
        private readonly TextWriter _console = Console.Out;
        private Func<string, bool> _handleLine;

        public GameHarness()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
            Console.SetOut(output);
            Restart();
        }

        /// <summary>
        /// Starts the game role again, as a new run of the player: the menu scene, one frame.
        /// </summary>
        public void Restart()
        {
            _handleLine = GameScenes.Start();
            Frames(1);
        }

        /// <summary>
        /// Typed lines, a frame after each; each must name an active object where it names one.
        /// </summary>
        public void Lines(params string[] lines)
        {
            foreach (string line in lines)
            {
                Assert.True(_handleLine(line));
                Assert.DoesNotContain("not done", output.ToString());
                Frames(1);
            }
        }

        public void Frames(int count, float frameTimeS = 1.0f / 30.0f)
        {
            for (int i = 0; i < count; i++) EngineHost.RunFrame(frameTimeS);
        }

        public string Screen
        {
            get { return GameScenes.Screen(); }
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
            if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        }
    }
}
