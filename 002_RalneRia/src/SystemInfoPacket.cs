/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * 
 * - Application의 SystemInfo.*를 회신하기 위해 사용합니다.
 * 
 */


using UnityEngine;

namespace RalneRia
{
    /// <summary>
	/// SystemInfo 처리를 위한 PacketModel
    /// </summary>
	internal class SystemInfoPacket : AbstractPacket
    {
        /// <summary>
        /// 생성자
        /// </summary>
		public SystemInfoPacket()
        {
            // 내부 구조체 초기화
            data = new SystemInfoData();
            // isRequest is not set here and defaults to false. A new packet is a response unless
            // the sender sets isRequest.
            data.operatingSystem = string.Empty;
            data.deviceModel = string.Empty;
            data.processorCount = 0;
            data.systemMemorySize = 0;
            data.graphicsDeviceName = string.Empty;
            data.graphicsMemorySize = 0;
            data.maxTextureSize = 0;
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnWrite()
        {
            // The flag goes first so the reader knows whether a body follows. A request is one
            // bool; a response adds eight fields.
            _WriteBool(isRequest);
            // response일 경우만 가짐
            if (!isRequest)
            {
                // The response layout is string, string, int32, int32, string, int32, int32, bool.
                // OnRead must match it field for field.
                _WriteString(data.operatingSystem);
                _WriteString(data.deviceModel);
                _WriteInt32(data.processorCount);
                _WriteInt32(data.systemMemorySize);
                _WriteString(data.graphicsDeviceName);
                _WriteInt32(data.graphicsMemorySize);
                _WriteInt32(data.maxTextureSize);
                _WriteBool(data.isDevelopmentBuild);
            }
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnRead()
        {
            // The flag must be read before the body. On a request, data keeps its constructor
            // defaults.
            isRequest = _ReadBool();     // 요청이면 true, 응답이면 false
            // response일 경우만 가짐
            if (!isRequest)
            {
                data.operatingSystem = _ReadString();
                data.deviceModel = _ReadString();
                data.processorCount = _ReadInt32();
                data.systemMemorySize = _ReadInt32();
                data.graphicsDeviceName = _ReadString();
                data.graphicsMemorySize = _ReadInt32();
                data.maxTextureSize = _ReadInt32();
                data.isDevelopmentBuild = _ReadBool();
            }
        }
        /// <summary>
        /// 송신자가 요청이면 true, 응답이면 false
        /// </summary>
        /// <value><c>true</c> if is request; otherwise, <c>false</c>.</value>
        public bool isRequest
        {
            get;
            set;
        }
        /// <summary>
        /// 내부 구조체로, 응답일 경우만 데이터를 가집니다.
        /// </summary>
        /// <value>The data.</value>
        public SystemInfoData data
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
                return Type.SYSTEM_INFO;
            }
        }
    }
}
