/*
 * Round-trips each packet type through its Write, a reused receive buffer and PacketFactory, and
 * checks that a local application and console pair turn assert and exception logs into errors with
 * a fixed stack-trace text. RoundTrip finds the concrete type the way the receiving side does,
 * from the Int32 at the start of the bytes.
 */
using System;
using RalneRia;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PacketTests
    {
        /// <summary>
        /// Writes the packet, lays it in a reused receive buffer as the socket does, and reads it
        /// back through PacketFactory.
        /// </summary>
        private static T RoundTrip<T>(T packet) where T : AbstractPacket
        {
            packet.Write();
            byte[] receiveBuffer = new byte[4096];
            // Seeded noise fills the buffer past packetSize, so a read that goes beyond its packet
            // meets nonzero bytes instead of zeros, and the bytes are the same on each run.
            new System.Random(1).NextBytes(receiveBuffer);
            Array.Copy(packet._byteArrayBuffer, receiveBuffer, packet.packetSize);

            // BitConverter reads the first four bytes in the machine's byte order.
            AbstractPacket.Type type = (AbstractPacket.Type)BitConverter.ToInt32(receiveBuffer, 0);
            AbstractPacket read = PacketFactory.Instance(type);
            read.CopyFrom(receiveBuffer);
            read.Read();
            Assert.Equal(packet.packetSize, read.packetSize);
            // IsType requires exactly T, not a subtype, and returns the packet already cast.
            return Assert.IsType<T>(read);
        }

        [Fact]
        public void EveryPacketTypeReadsBackWhatWasWritten()
        {
            LogPacket log = new LogPacket();
            log.data.logType = LogType.Warning;
            // The é puts a character outside ASCII through the string encoding.
            log.data.logContent = "héllo";
            log.data.frameCount = 7;
            log.data.timeS = 1.5f;
            log.data.objectName = "Gun";
            LogData logRead = RoundTrip(log).data;
            Assert.Equal((LogType.Warning, "héllo", 7, 1.5f, "Gun"), (logRead.logType, logRead.logContent, logRead.frameCount, logRead.timeS, logRead.objectName));

            Assert.Equal("Start Host", RoundTrip(new SystemLogPacket { stateDescription = "Start Host" }).stateDescription);
            Assert.Equal("fire", RoundTrip(new CommandPacket { command = "fire" }).command);
            Assert.Equal("reload", RoundTrip(new RegistCommandPacket { command = "reload" }).command);

            SystemInfoPacket info = new SystemInfoPacket();
            info.data.operatingSystem = "os";
            info.data.processorCount = 2;
            info.data.isDevelopmentBuild = true;
            SystemInfoPacket infoRead = RoundTrip(info);
            Assert.Equal(("os", 2, true), (infoRead.data.operatingSystem, infoRead.data.processorCount, infoRead.data.isDevelopmentBuild));
            Assert.True(RoundTrip(new SystemInfoPacket { isRequest = true }).isRequest);

            ProfileInfoPacket profile = new ProfileInfoPacket();
            profile.data.framePerSecond = 29.5f;
            // 4000000000 is above int.MaxValue, so the field must keep all 32 bits as an unsigned
            // value.
            profile.data.usedHeapSize = 4000000000;
            // Each RoundTrip writes the packet again, so the same packet serves both reads.
            Assert.Equal((29.5f, 4000000000u), (RoundTrip(profile).data.framePerSecond, RoundTrip(profile).data.usedHeapSize));

            PreferencesPacket preferences = new PreferencesPacket();
            preferences.data.profileRefreshIntervalTimeS = 2.5f;
            preferences.data.skipStackFrameCount = 3;
            PreferencesData preferencesRead = RoundTrip(preferences).data;
            Assert.Equal((2.5f, 3u), (preferencesRead.profileRefreshIntervalTimeS, preferencesRead.skipStackFrameCount));

            PausePacket pause = new PausePacket();
            pause.data.isPause = false;
            pause.data.canStep = true;
            pause.data.errorPause = true;
            PauseData pauseRead = RoundTrip(pause).data;
            Assert.Equal((false, true, true), (pauseRead.isPause, pauseRead.canStep, pauseRead.errorPause));
        }

        [Fact]
        public void ExceptionAndAssertAreSentAsErrorsWithTheFreeVersionsStackTrace()
        {
            using RemoteConsoleHarness harness = new RemoteConsoleHarness();
            SConsoleNetwork app = new SConsoleNetwork(SConsoleType.APPLICATION);
            app.StartLocal();
            harness.console.StartLocal();
            app.SendLog(LogType.Assert, "asserted", "a trace", 0, null);
            app.SendLog(LogType.Exception, "thrown", "a trace", 0, null);
            app.Update();
            // Pump runs until both logs have arrived.
            harness.Pump(() => harness.logs.Count >= 2);
            Assert.All(harness.logs, log => Assert.Equal(LogType.Error, log.logType));
            Assert.All(harness.logs, log => Assert.Equal(SVersionDefine.DESC_LIMIT_FREEVERSION + " StackTrace", log.logStackTrace));
        }
    }
}
