using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Threading;
using RalneRia;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// An app (SRemoteConsole) and a console window (SConsoleNetwork of type EDITOR) in this
    /// process, each recording what it receives; frames run through the engine's loop.
    /// </summary>
    public class RemoteConsoleHarness : IDisposable
    {
        public readonly SConsoleNetwork console = new SConsoleNetwork(SConsoleType.EDITOR);
        public readonly ConcurrentQueue<LogData> logs = new ConcurrentQueue<LogData>();
        public readonly ConcurrentQueue<string> consoleMessages = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<NetworkEventType> consoleEvents = new ConcurrentQueue<NetworkEventType>();
        public readonly ConcurrentQueue<string> registered = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<SystemInfoData> systemInfos = new ConcurrentQueue<SystemInfoData>();
        public readonly ConcurrentQueue<ProfileInfoData> profiles = new ConcurrentQueue<ProfileInfoData>();
        public readonly ConcurrentQueue<string> appCommands = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<string> appMessages = new ConcurrentQueue<string>();
        public readonly int port = FreePort();

        public RemoteConsoleHarness()
        {
            // The test runner's threads are pool threads that block in the frame loop; the
            // sockets' callbacks need pool threads of their own to arrive in time.
            ThreadPool.SetMinThreads(16, 16);
            console.delegateOnReceiveLog = logs.Enqueue;
            console.delegateOnReceiveSystemMessage = consoleMessages.Enqueue;
            console.delegateOnNetwokrEvent = consoleEvents.Enqueue;
            console.delegateOnReceiveRegistCommand = registered.Enqueue;
            console.delegateOnReceiveSystemInfo = systemInfos.Enqueue;
            console.delegateOnReceiveProfileInfo = profiles.Enqueue;
            SRemoteConsole.delegateOnReceiveCommand = appCommands.Enqueue;
            SRemoteConsole.delegateOnReceiveSystemMessage = appMessages.Enqueue;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The app hosts and the console connects.
        /// </summary>
        public void ConnectAppHostedConsole()
        {
            SRemoteConsole.StartHost(port);
            console.StartClient("127.0.0.1", port);
            Pump(() => consoleEvents.Contains(NetworkEventType.COMPLETE_CONNECT_SERVER) && systemInfos.Count > 0);
        }

        /// <summary>
        /// Runs frames, the console's Update beside each, until done gives true.
        /// </summary>
        public void Pump(Func<bool> done, float frameTimeS = 0.03f)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.ElapsedMilliseconds > 5000) throw new TimeoutException("nothing arrived");
                EngineHost.RunFrame(frameTimeS);
                console.Update();
                Thread.Sleep(30);
            }
        }

        /// <summary>
        /// Runs frames for a while, for what must not arrive.
        /// </summary>
        public void PumpFor(int milliseconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            Pump(() => clock.ElapsedMilliseconds >= milliseconds);
        }

        public List<string> LogTexts()
        {
            return new List<LogData>(logs).ConvertAll(log => log.logContent);
        }

        public void Dispose()
        {
            SRemoteConsole.ShoutDown();
            console.End();
            PumpFor(50);
            SRemoteConsole.delegateOnReceiveCommand = null;
            SRemoteConsole.delegateOnReceiveSystemMessage = null;
            Application.RegisterLogCallback(null);
            Application.RegisterLogCallbackThreaded(null);
        }
    }
}
