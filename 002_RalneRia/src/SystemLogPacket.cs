/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * 
 * - 시스템 로그를 처리하기 위한 패킷
 * 
 */


namespace RalneRia
{
    /// <summary>
    /// SystemLog 처리에 대한 PacketModel
    /// </summary>
	internal class SystemLogPacket : AbstractPacket
    {
        /// <summary>
        /// 생성자
        /// </summary>
		public SystemLogPacket()
        {
            // The description starts empty, so an unset packet still writes a string.
            stateDescription = string.Empty;
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnWrite()
        {
            _WriteString(stateDescription);
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnRead()
        {
            // This reads back exactly the one string OnWrite wrote.
            stateDescription = _ReadString();
        }

        /// <summary>
        /// 상태 보고
        /// </summary>
        /// <value>The state description.</value>
        public string stateDescription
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
                return Type.SYSTEM_LOG;
            }
        }
    }
}
