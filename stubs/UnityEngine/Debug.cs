// Stand-in for the Unity engine's Debug, LogType and Application: the player's log goes to
// standard output, and every log reaches the callback registered with Application, as in the
// engine. This is a built player (not the editor) on this machine.
using System;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Write(message == null ? "Null" : message.ToString(), LogType.Log);
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().FullName + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? string.Empty);
        }

        private static void Write(string condition, LogType type, string stackTrace = null)
        {
            Console.WriteLine(condition);
            stackTrace = stackTrace ?? new StackTrace(2, true).ToString();
            Application.LogCallback threaded = Application.threadedLogCallback;
            if (threaded != null) threaded(condition, stackTrace, type);
            Application.LogCallback mainThread = Application.mainThreadLogCallback;
            bool onMainThread = EngineHost.mainThreadId == -1 || EngineHost.mainThreadId == Thread.CurrentThread.ManagedThreadId;
            if (mainThread != null && onMainThread) mainThread(condition, stackTrace, type);
        }
    }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback mainThreadLogCallback;
        internal static LogCallback threadedLogCallback;

        public static bool isEditor
        {
            get { return false; }
        }

        /// <summary>
        /// Logs from the main thread only, as in the engine.
        /// </summary>
        public static void RegisterLogCallback(LogCallback handler)
        {
            mainThreadLogCallback = handler;
        }

        /// <summary>
        /// Logs from any thread.
        /// </summary>
        public static void RegisterLogCallbackThreaded(LogCallback handler)
        {
            threadedLogCallback = handler;
        }
    }
}
