// The remote console's callers, for Host: an app that uses SRemoteConsole, and the console
// window's part, an SConsoleNetwork of type EDITOR. Each prints what it receives.
using System;
using RalneRia;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Holds the console side so that StartConsole or StartLocal, UpdateConsole and
    /// HandleConsoleLine share it.
    /// </summary>
    public static class RemoteConsoleRoles
    {
        /// <summary>
        /// Null in the app role, so UpdateConsole then does nothing.
        /// </summary>
        private static SConsoleNetwork _console;
        /// <summary>
        /// True only after StartLocal; it lets lines the console does not know reach HandleAppLine.
        /// </summary>
        private static bool _appInLocal;

        public static Func<string, bool> StartApp(string[] args)
        {
            // threaded may stand anywhere in args, as in app host 7777 threaded.
            bool threaded = Array.IndexOf(args, "threaded") >= 0;
            // The receivers are set before the start, so anything received from then on is
            // printed.
            SRemoteConsole.delegateOnReceiveCommand = command => Console.WriteLine("[command] " + command);
            SRemoteConsole.delegateOnReceiveSystemMessage = message => Console.WriteLine("[system] " + message);
            // app host PORT reads the port from args[2]; app client ADDRESS PORT reads the address
            // and the port from args[2] and args[3].
            if (args.Length >= 3 && args[1] == "host")
            {
                SRemoteConsole.StartHost(int.Parse(args[2]));
            }
            else if (args.Length >= 4 && args[1] == "client")
            {
                SRemoteConsole.StartClient(args[2], int.Parse(args[3]));
            }
            else
            {
                // Null makes Main print the usage and return 2; the receivers set above stay in
                // place.
                return null;
            }
            // The log callback is registered only once a host or client has started.
            RegisterLogCallback(threaded);
            return HandleAppLine;
        }

        public static Func<string, bool> StartConsole(string[] args)
        {
            Console.WriteLine("[local ip] " + SConsoleNetworkUtil.GetLocalIPAdress());
            // The console is made before the role is checked, so on bad args _console is set
            // although null is returned; Main then exits without running frames.
            _console = CreateConsole();
            if (args.Length >= 3 && args[1] == "host")
            {
                _console.StartHost(int.Parse(args[2]));
            }
            else if (args.Length >= 4 && args[1] == "client")
            {
                _console.StartClient(args[2], int.Parse(args[3]));
            }
            else
            {
                return null;
            }
            return HandleConsoleLine;
        }

        /// <summary>
        /// The app and the console in one process, through LocalPacketMgr.
        /// </summary>
        public static Func<string, bool> StartLocal()
        {
            SRemoteConsole.delegateOnReceiveCommand = command => Console.WriteLine("[app command] " + command);
            SRemoteConsole.delegateOnReceiveSystemMessage = message => Console.WriteLine("[app system] " + message);
            // Both sides run here, the app through SRemoteConsole.StartLocal and the console
            // through its own StartLocal; the app's receivers print [app ...] to tell them apart.
            SRemoteConsole.StartLocal();
            // The local log callback is always the unthreaded one.
            RegisterLogCallback(false);
            _console = CreateConsole();
            _console.StartLocal();
            _appInLocal = true;
            // One handler serves both sides: console words first, then app words through
            // _appInLocal.
            return HandleConsoleLine;
        }

        /// <summary>
        /// The console window runs its network's Update each frame.
        /// </summary>
        public static void UpdateConsole()
        {
            // Program.Run calls this after each RunFrame.
            if (_console != null) _console.Update();
        }

        private static void RegisterLogCallback(bool threaded)
        {
            if (threaded) SRemoteConsole.RegisterUnityDebugLogCallbackThreaded();
            else SRemoteConsole.RegisterUnityDebugLogCallback();
        }

        private static SConsoleNetwork CreateConsole()
        {
            SConsoleNetwork console = new SConsoleNetwork(SConsoleType.EDITOR);
            // Each receiver prints one line; the log's time has two decimals.
            console.delegateOnReceiveLog = log => Console.WriteLine(string.Format("[log] {0} \"{1}\" time={2:0.00} frame={3} object={4}", log.logType, log.logContent, log.timeS, log.frameCount, log.objectName));
            console.delegateOnReceiveSystemMessage = message => Console.WriteLine("[system] " + message);
            console.delegateOnNetwokrEvent = networkEvent => Console.WriteLine("[event] " + networkEvent);
            console.delegateOnReceiveRegistCommand = command => Console.WriteLine("[regist] " + command);
            console.delegateOnReceiveSystemInfo = info => Console.WriteLine(string.Format("[system info] {0}; {1}; {2} MB; {3} cores; {4}; development build {5}", info.operatingSystem, info.deviceModel, info.systemMemorySize, info.processorCount, info.graphicsDeviceName, info.isDevelopmentBuild));
            console.delegateOnReceiveProfileInfo = profile => Console.WriteLine(string.Format("[profile] {0:0.0} fps, heap {1} bytes", profile.framePerSecond, profile.usedHeapSize));
            return console;
        }

        private static bool HandleAppLine(string line)
        {
            string word = line.Split(' ')[0];
            // rest is cut at word's full length before the @NAME part is removed from word, so
            // log@Turret hello leaves rest as hello and not @Turret hello.
            string rest = line.Substring(word.Length).Trim();
            UnityEngine.Object context = null;
            // log@NAME TEXT: the GameObject NAME is the log's context object.
            int at = word.IndexOf('@');
            // at > 0 needs a name before the @, so a word starting with @ stays whole and ends in
            // the default case; each such line makes a new GameObject rather than looking one up.
            if (at > 0)
            {
                context = new GameObject(word.Substring(at + 1));
                word = word.Substring(0, at);
            }
            switch (word)
            {
                case "log": SRemoteConsole.Log(rest, context); break;
                case "warning": SRemoteConsole.LogWarning(rest, context); break;
                case "error": SRemoteConsole.LogError(rest, context); break;
                case "debug": Debug.Log(rest); break;
                // debug and exception go through UnityEngine.Debug instead of SRemoteConsole; the
                // exception is only built and logged, never thrown.
                case "exception": Debug.LogException(new InvalidOperationException(rest)); break;
                case "regist": SRemoteConsole.RegistCommand(rest); break;
                // skip takes a whole number; a missing or non-numeric one makes int.Parse throw.
                case "skip": SRemoteConsole.SkipStackFrameCount(int.Parse(rest)); break;
                case "status": Console.WriteLine("[status] shut down: " + SRemoteConsole.IsShotDown()); break;
                case "shutdown": SRemoteConsole.ShoutDown(); break;
                // false ends Run's loop.
                case "quit": return false;
                default:
                    Console.WriteLine("unknown: " + line + " (log, warning, error, log@NAME, debug, exception, regist, skip, status, shutdown, quit)");
                    break;
            }
            return true;
        }

        private static bool HandleConsoleLine(string line)
        {
            string word = line.Split(' ')[0];
            // word comes from a plain split so command keeps its spacing in what follows; parts
            // drops empty entries for pref's numbers.
            string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (word)
            {
                // command sends the rest of the line as it was typed, trimmed at both ends.
                case "command": _console.SendCommand(line.Substring(word.Length).Trim()); break;
                case "pref":
                    PreferencesData preferences = new PreferencesData();
                    // pref 0.5 2 sends a profile refresh interval of 0.5 seconds and a skip of 2
                    // stack frames; fewer than two numbers leaves parts too short and indexing
                    // throws, and a negative skip makes uint.Parse throw.
                    preferences.profileRefreshIntervalTimeS = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
                    preferences.skipStackFrameCount = uint.Parse(parts[2]);
                    _console.SendPreference(preferences);
                    break;
                // pause sends PauseData as constructed; step, resume and errorpause change only
                // the fields they name.
                case "pause": _console.SendPause(new PauseData()); break;
                case "step": _console.SendPause(new PauseData { canStep = true }); break;
                case "resume": _console.SendPause(new PauseData { isPause = false }); break;
                case "errorpause": _console.SendPause(new PauseData { isPause = false, errorPause = true }); break;
                case "end": _console.End(); break;
                case "quit": return false;
                default:
                    // In local mode any other word goes to the app's handler, so log and the other
                    // app words work from the same input; quit is handled above and never reaches
                    // it.
                    if (_appInLocal) return HandleAppLine(line);
                    Console.WriteLine("unknown: " + line + " (command, pref INTERVAL SKIP, pause, step, resume, errorpause, end, quit)");
                    break;
            }
            return true;
        }
    }
}
