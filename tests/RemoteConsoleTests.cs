/*
 * Drives the remote console end to end in one process: most tests build a RemoteConsoleHarness,
 * connect the static app side (SRemoteConsole) and the console window as host, client or local,
 * send something, then pump frames until the harness's recording queues hold what is expected or a
 * timeout throws. Because SRemoteConsole is static, each test relies on the harness's Dispose to
 * shut it down and clear its delegates before the next one. The helpers serialize packets for raw
 * sockets, run code on a separate thread, and detect a held frame by watching Time.frameCount
 * stand still while the console keeps updating.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using RalneRia;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RemoteConsoleTests
    {
        [Fact]
        public void AppLogsAndEngineLogsReachTheConsoleWithTheirFields()
        {
            using RemoteConsoleHarness harness = new RemoteConsoleHarness();
            harness.ConnectAppHostedConsole();
            // Registered after connecting, so the Debug calls below are forwarded along with
            // SRemoteConsole's own logs.
            SRemoteConsole.RegisterUnityDebugLogCallback();

            SRemoteConsole.Log("plain");
            SRemoteConsole.LogWarning("warned", new GameObject("Turret"));
            SRemoteConsole.LogError("failed");
            Debug.Log("from the engine");
            Debug.LogException(new InvalidOperationException("thrown"));
            // Five entries: three app logs and two engine logs. The exception arrives as an Error
            // whose text only contains its message, so only the first four texts are compared
            // exactly.
            harness.Pump(() => harness.logs.Count >= 5);

            LogData[] logs = harness.logs.ToArray();
            Assert.Equal(new[] { "plain", "warned", "failed", "from the engine" }, logs.Take(4).Select(log => log.logContent));
            Assert.Equal(new[] { LogType.Log, LogType.Warning, LogType.Error, LogType.Log, LogType.Error }, logs.Select(log => log.logType));
            // objectName is taken from the context object passed to LogWarning; with no object it
            // is empty rather than null.
            Assert.Equal("Turret", logs[1].objectName);
            Assert.Equal(string.Empty, logs[0].objectName);
            Assert.Contains("thrown", logs[4].logContent);
            // frameCount and timeS are stamped when the log is made; after the connection frames
            // both are positive.
            Assert.True(logs[1].frameCount > 0 && logs[1].timeS > 0);

            // The main-thread callback leaves out other threads' logs; the threaded one takes them.
            RunOnAnotherThread(() => Debug.Log("off the main thread"));
            // The threaded callback is registered only after the first off-thread log, so that log
            // must be missing while the second one arrives.
            SRemoteConsole.RegisterUnityDebugLogCallbackThreaded();
            RunOnAnotherThread(() => Debug.Log("threaded"));
            // Pumping until "threaded" arrives gives the earlier log the same chance to come in,
            // so its absence shows it was dropped rather than late.
            harness.Pump(() => harness.LogTexts().Contains("threaded"));
            Assert.DoesNotContain("off the main thread", harness.LogTexts());
        }

        /// <summary>
        /// TCP keeps no packet bounds: two packets in one write, and one long packet in two, all
        /// arrive whole, at a hosting console and at a hosting app.
        /// </summary>
        [Fact]
        public void PacketsThatShareOrSplitAReceiveArriveWhole()
        {
            using RemoteConsoleHarness harness = new RemoteConsoleHarness();
            // Both sides host here, the app on a second port, and raw TcpClients play the peers so
            // the written bytes can be shaped freely.
            harness.console.StartHost(harness.port);
            int appPort = RemoteConsoleHarness.FreePort();
            SRemoteConsole.StartHost(appPort);
            string longText = new string('x', 6000);
            // Two framed packets in one buffer, so a single receive may hold both.
            byte[] logs = Packet(new LogPacket { data = { logContent = "one" } }).Concat(Packet(new LogPacket { data = { logContent = "two" } })).ToArray();
            byte[] longLog = Packet(new LogPacket { data = { logContent = longText } });
            byte[] commands = Packet(new CommandPacket { command = "spawn" }).Concat(Packet(new CommandPacket { command = "reset" })).ToArray();
            using System.Net.Sockets.TcpClient toConsole = new System.Net.Sockets.TcpClient("127.0.0.1", harness.port);
            using System.Net.Sockets.TcpClient toApp = new System.Net.Sockets.TcpClient("127.0.0.1", appPort);
            toConsole.Client.Send(logs);
            // Only the first 100 bytes of the 6000-character log are sent; the receiver has to
            // keep this partial packet until the rest arrives.
            toConsole.Client.Send(longLog, 0, 100, 0);
            toApp.Client.Send(commands);
            // 200 ms of frames lets the partial bytes be received on their own before the
            // remainder is sent.
            harness.PumpFor(200);
            toConsole.Client.Send(longLog, 100, longLog.Length - 100, 0);
            harness.Pump(() => harness.logs.Count >= 3 && harness.appCommands.Count >= 2);
            // Exactly three texts in order, with the long one intact, means nothing was lost,
            // duplicated or merged.
            Assert.Equal(new[] { "one", "two", longText }, harness.LogTexts());
            Assert.Equal(new[] { "spawn", "reset" }, harness.appCommands);
        }

        private static byte[] Packet(AbstractPacket packet)
        {
            // Write serializes the packet into its buffer, which is then sent as the bytes a peer
            // would write.
            packet.Write();
            return packet._byteArrayBuffer;
        }

        private static void RunOnAnotherThread(Action action)
        {
            // Join waits for the action to finish, so any log it makes is raised before the caller
            // goes on.
            Thread thread = new Thread(() => action());
            thread.Start();
            thread.Join();
        }

        [Fact]
        public void AppConnectsToAHostingConsoleAndABadAddressOnlyShutsItDown()
        {
            using RemoteConsoleHarness harness = new RemoteConsoleHarness();
            harness.console.StartHost(harness.port);
            SRemoteConsole.StartClient("127.0.0.1", harness.port);
            // Waits on both sides: the console's accept event and the app's CONNECT_COMPLETE
            // message.
            harness.Pump(() => harness.consoleEvents.Contains(NetworkEventType.COMPLETE_ACCEPT_CLIENT) && harness.appMessages.Any(m => m.Contains("CONNECT_COMPLETE")));
            Assert.False(SRemoteConsole.IsShotDown());
            SRemoteConsole.Log("to the hosting console");
            harness.Pump(() => harness.LogTexts().Contains("to the hosting console"));

            // A host name that cannot resolve: the app reports CONNECT_EXCEPTION and "Please Check
            // IP" and ends up shut down instead of throwing into the test.
            SRemoteConsole.StartClient("no.such.address", harness.port);
            harness.Pump(() => harness.appMessages.Any(m => m.Contains("Please Check IP")));
            Assert.Contains(harness.appMessages, m => m.Contains("CONNECT_EXCEPTION"));
            Assert.True(SRemoteConsole.IsShotDown());

            // A refused connection arrives on a pool thread and ends in the same state.
            SRemoteConsole.StartClient("127.0.0.1", RemoteConsoleHarness.FreePort());
            // Two CONNECT_EXCEPTION messages are needed: one from the bad name and one from the
            // refused port, which FreePort has already released.
            harness.Pump(() => harness.appMessages.Count(m => m.Contains("CONNECT_EXCEPTION")) >= 2);
            Assert.True(SRemoteConsole.IsShotDown());
        }

        [Fact]
        public void LocalModeCarriesLogsAndCommandsBothWays()
        {
            using RemoteConsoleHarness harness = new RemoteConsoleHarness();
            // Both sides start in local mode with no port; the pump checks that the log, the
            // command and the system info all get across.
            SRemoteConsole.StartLocal();
            harness.console.StartLocal();

            SRemoteConsole.Log("local log");
            harness.console.SendCommand("local command");
            harness.Pump(() => harness.LogTexts().Contains("local log") && harness.appCommands.Contains("local command") && harness.systemInfos.Count > 0);
        }

        [Fact]
        public void CommandsAreRegisteredOnEveryConnectionAndTheFreeVersionSendsTwo()
        {
            using RemoteConsoleHarness harness = new RemoteConsoleHarness();
            harness.ConnectAppHostedConsole();
            // Registered after the connection exists, so it is sent straight away.
            SRemoteConsole.RegistCommand("reload");
            harness.Pump(() => harness.registered.Contains("reload"));

            harness.console.SendCommand("first");
            harness.console.SendCommand("second");
            harness.console.SendCommand("third");
            // Three commands go out but only two arrive; the extra 200 ms shows the third was
            // dropped, not delayed.
            harness.Pump(() => harness.appCommands.Count >= 2);
            harness.PumpFor(200);
            Assert.Equal(new[] { "first", "second" }, harness.appCommands);

            // A new connection gets the registered commands again, and a new allowance.
            harness.console.End();
            harness.Pump(() => harness.consoleEvents.Contains(NetworkEventType.DISCONNECT_SERVER));
            // Drains the queue so the next wait sees only what the new connection delivers.
            while (harness.registered.TryDequeue(out _)) { }
            harness.console.StartClient("127.0.0.1", harness.port);
            harness.Pump(() => harness.registered.Contains("reload"));
            // "again" arriving shows the two-command allowance starts over on the new connection.
            harness.console.SendCommand("again");
            harness.Pump(() => harness.appCommands.Contains("again"));
        }

        [Fact]
        public void SystemInfoArrivesOnConnectAndProfileInfoEveryTenSeconds()
        {
            using RemoteConsoleHarness harness = new RemoteConsoleHarness();
            harness.ConnectAppHostedConsole();
            // System info is sent on connect, so the queue already holds it.
            SystemInfoData info = harness.systemInfos.First();
            Assert.Equal(Environment.ProcessorCount, info.processorCount);
            Assert.False(string.IsNullOrEmpty(info.operatingSystem));

            // Frames of 0.5 s: 2 frames per second, and a report each 10 s; a few frames with the
            // game paused by its time scale leave the frame rate a number.
            float startS = Time.realtimeSinceStartup;
            // A time scale of 0 pauses game time while real time keeps running on.
            Time.timeScale = 0;
            harness.Pump(() => Time.realtimeSinceStartup - startS > 2, 0.5f);
            Time.timeScale = 1;
            // Up to 25 s after start at one report per 10 s gives two or three reports, depending
            // on where the first fell, hence the range 2 to 3.
            harness.Pump(() => Time.realtimeSinceStartup - startS > 25, 0.5f);
            Assert.InRange(harness.profiles.Count, 2, 3);
            ProfileInfoData profile = harness.profiles.Last();
            Assert.True(profile.usedHeapSize > 0);
            Assert.True(profile.framePerSecond > 0);
        }

        [Fact]
        public void PreferencesSetTheAppsIntervalAndSkippedFrames()
        {
            using RemoteConsoleHarness harness = new RemoteConsoleHarness();
            harness.ConnectAppHostedConsole();
            // Reflection reads the private static _consoleNetwork to see the app's settings;
            // renaming that field breaks this test.
            SConsoleNetwork app = (SConsoleNetwork)typeof(SRemoteConsole).GetField("_consoleNetwork", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            harness.console.SendPreference(new PreferencesData { profileRefreshIntervalTimeS = 2.5f, skipStackFrameCount = 3 });
            // Both values come in the same preference message, so waiting for one is enough before
            // checking the other.
            harness.Pump(() => app.skipStackFrameCount == 3);
            Assert.Equal(2.5f, app.profileRefreshIntervalTimeS);

            SRemoteConsole.SkipStackFrameCount(5);
            // Set directly with no network hop, so no pump is needed; 5u matches the field's
            // unsigned type.
            Assert.Equal(5u, app.skipStackFrameCount);
        }

        [Fact]
        public void PauseHoldsTheAppsFrameUntilAStepOrAResume()
        {
            using RemoteConsoleHarness harness = new RemoteConsoleHarness();
            harness.ConnectAppHostedConsole();
            bool stop = false;
            // A pause blocks RunFrame, so frames run on their own thread while the test thread
            // keeps calling console.Update to send and receive.
            Thread frames = new Thread(() => { while (!Volatile.Read(ref stop)) { EngineHost.RunFrame(0.03f); Thread.Sleep(2); } });
            frames.Start();
            try
            {
                harness.console.SendPause(new PauseData());
                int held = WaitUntilHeld(harness);
                // canStep lets one frame through and holds again, so the next held count is
                // exactly one higher.
                harness.console.SendPause(new PauseData { canStep = true });
                int stepped = WaitUntilHeld(harness, held);
                Assert.Equal(held + 1, stepped);

                // Resumes and arms pausing on error; frames must go five past the step before the
                // error is logged.
                harness.console.SendPause(new PauseData { isPause = false, errorPause = true });
                PumpConsole(harness, () => Time.frameCount > stepped + 5);
                SRemoteConsole.LogError("pauses on error");
                WaitUntilHeld(harness);
                harness.console.SendPause(new PauseData { isPause = false });
                int resumed = Time.frameCount;
                PumpConsole(harness, () => Time.frameCount > resumed + 5);
            }
            finally
            {
                // Ending the flag stops the loop; Join's 5 s limit keeps a frame that is still
                // held from hanging the test, and IsAlive below reports that case.
                Volatile.Write(ref stop, true);
                harness.console.End();
                frames.Join(5000);
            }
            Assert.False(frames.IsAlive);
        }

        private static void PumpConsole(RemoteConsoleHarness harness, Func<bool> done)
        {
            // Same 5 s budget as Pump, but only console.Update runs here because another thread
            // runs the frames.
            DateTime until = DateTime.Now.AddSeconds(5);
            while (!done())
            {
                Assert.True(DateTime.Now < until, "the app's frames did not go on");
                harness.console.Update();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Waits until the frame count stays still for 300 ms, past the given count, and gives it.
        /// </summary>
        private static int WaitUntilHeld(RemoteConsoleHarness harness, int after = 0)
        {
            // Starting at -1 makes the first reading count as a change and starts the stillness
            // clock.
            int last = -1;
            DateTime stillSince = DateTime.Now;
            PumpConsole(harness, () =>
            {
                int now = Time.frameCount;
                if (now != last) { last = now; stillSince = DateTime.Now; }
                // With after = 40, frame 41 unchanged for 300 ms returns 41; a count at or below
                // 40 keeps waiting even when still, which skips the frame held before a step.
                return now > after && (DateTime.Now - stillSince).TotalMilliseconds > 300;
            });
            return last;
        }

        [Fact]
        public void ShutDownOnEitherSideIsReportedAndTheProcessGoesOn()
        {
            using RemoteConsoleHarness harness = new RemoteConsoleHarness();
            // A new console starts out shut down.
            Assert.True(harness.console.IsShoutDown());
            harness.ConnectAppHostedConsole();
            Assert.False(SRemoteConsole.IsShotDown());
            Assert.Contains(harness.appMessages, m => m.StartsWith("Accept Client"));

            // The console ends: the app hears of it and keeps hosting.
            harness.console.End();
            harness.Pump(() => harness.appMessages.Any(m => m.StartsWith("Disconnect Client")));
            Assert.True(harness.console.IsShoutDown());
            Assert.False(SRemoteConsole.IsShotDown());

            // The app shuts down: the console hears of it.
            harness.console.StartClient("127.0.0.1", harness.port);
            // The first COMPLETE_CONNECT_SERVER came from ConnectAppHostedConsole, so the
            // reconnect is the second.
            harness.Pump(() => harness.consoleEvents.Count(e => e == NetworkEventType.COMPLETE_CONNECT_SERVER) == 2);
            SRemoteConsole.ShoutDown();
            harness.Pump(() => harness.console.IsShoutDown());
            Assert.True(SRemoteConsole.IsShotDown());
            Assert.True(harness.console.IsShoutDown());
        }

        [Fact]
        public void LocalIPAddressIsThisMachinesIPv4()
        {
            string address = SConsoleNetworkUtil.GetLocalIPAdress();
            // The address must be one of this host's IPv4 entries in DNS.
            Assert.Contains(Dns.GetHostEntry(Dns.GetHostName()).AddressList, a => a.ToString() == address && a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
        }
    }
}
