/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * 
 * - Editor -> App으로 command를 송신하기 위한 패킷
 * 
 */


namespace RalneRia
{
    /// <summary>
	/// Command를 처리하기 위한 PacketModel 입니다.
    /// </summary>
	internal class CommandPacket : AbstractPacket
    {
        /// <summary>
        /// 생성자
        /// </summary>
		public CommandPacket()
        {
            // The command starts empty, so an unset command is still written as a string.
            command = string.Empty;
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnWrite()
        {
            // This is the single string field. Its layout matches RegistCommandPacket, so only the
            // Type separates a command sent to the game from a registration sent by it.
            _WriteString(command);
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnRead()
        {
            command = _ReadString();
        }
        
        /// <summary>
        /// 명령어 문구
        /// </summary>
        /// <value>The command.</value>
        public string command
        {
            get;
            set;
        }

        /// <summary>
        /// Packet Type
        /// </summary>
        /// <value>The type.</value>
		public override AbstractPacket.Type type
        {
            get
            {
                return Type.COMMAND;
            }
        }
    }
}
