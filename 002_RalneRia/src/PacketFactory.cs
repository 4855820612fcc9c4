/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * 
 * - 패킷 타입에 따라 Packet을 반환
 * 
 */


namespace RalneRia
{
	/// <summary>
    /// Packet 타입에 따라 Packet을 반환하는 Factory Pattern
    /// </summary>
    internal static class PacketFactory
    {
        /// <summary>
        /// Packet 타입에 따라 해당 Packet을 반환
        /// </summary>
        public static AbstractPacket Instance(AbstractPacket.Type _packetType)
        {
            // Maps each AbstractPacket.Type to a new, empty packet whose OnRead can then fill it.
            // Every call builds a fresh instance, so two callers never share one packet's state.
            switch (_packetType)
            {
                case AbstractPacket.Type.LOG:
                    return new LogPacket();
                case AbstractPacket.Type.SYSTEM_LOG:
                    return new SystemLogPacket();
                case AbstractPacket.Type.COMMAND:
                    return new CommandPacket();
                case AbstractPacket.Type.SYSTEM_INFO:
                    return new SystemInfoPacket();
                case AbstractPacket.Type.REGIST_COMMAND:
                    return new RegistCommandPacket();
                case AbstractPacket.Type.PROFILE_INFO:
                    return new ProfileInfoPacket();
                case AbstractPacket.Type.PREFERENCES:
                    return new PreferencesPacket();
                case AbstractPacket.Type.PAUSE:
                    return new PausePacket();
                
                // Any type without a case here yields null, and that includes a type value read
                // from malformed input. Callers must check for null before reading, and a new
                // packet class needs its own case here before it can be created.
                default:
                    return null;
            }
        }
    }
}
