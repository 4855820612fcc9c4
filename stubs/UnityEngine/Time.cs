// Stand-in for the Unity engine's Time, SystemInfo and Profiler. Time advances with each frame
// that EngineHost runs; SystemInfo and Profiler read the runtime and the OS. No renderer is
// rebuilt, so the graphics fields say there is none.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1.0f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float realDeltaTime)
        {
            frameCount++;
            realtimeSinceStartup += realDeltaTime;
            unscaledDeltaTime = realDeltaTime;
            deltaTime = realDeltaTime * timeScale;
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static string deviceModel
        {
            get { return Environment.MachineName + " (" + RuntimeInformation.OSArchitecture + ")"; }
        }

        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static string graphicsDeviceName
        {
            get { return "None"; }
        }

        public static int graphicsMemorySize
        {
            get { return 0; }
        }

        public static int maxTextureSize
        {
            get { return 0; }
        }
    }

    public static class Profiler
    {
        public static uint usedHeapSize
        {
            get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }
        }
    }
}
