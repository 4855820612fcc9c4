/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * 
 * - Log Stream를 Packet Stream로 변경하는 객체
 * 
 */

using UnityEngine;


namespace RalneRia
{
    /// <summary>
    /// 로그 처리에 대한 PacketModel
    /// </summary>
    internal class LogPacket : AbstractPacket
    {
        /// <summary>
        /// The log record that OnWrite serializes and OnRead fills in. The constructor gives it a
        /// fresh LogData, and OnRead writes into that same instance rather than replacing it.
        /// </summary>
        public LogData data;

        /// <summary>
        /// 생성자
        /// </summary>
		public LogPacket()
        {
            // These assignments repeat values the LogData constructor already sets. The LogData
            // constructor also sets objectName to an empty string, which this list leaves out.
            data = new LogData();
            data.logType = LogType.Log;
            data.logContent = string.Empty;
            data.logStackTrace   = string.Empty;
            data.filePath   = string.Empty;
            data.lineNumber  = 0;
            data.columnNumber  = 0;
            data.frameCount  = 0;
            data.timeS  = 0;
        }
        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnWrite()
        {
            // This write order is the wire layout: type as Int32, three strings, then line, column
            // and frame as Int32, time as float, and the object name last. OnRead must read fields
            // in exactly this order, so a new field needs a matching read in the same position.
            _WriteInt32((int)data.logType);
            _WriteString(data.logContent);
            _WriteString(data.logStackTrace);
            _WriteString(data.filePath);
            _WriteInt32(data.lineNumber);
            _WriteInt32(data.columnNumber);
            _WriteInt32(data.frameCount);
            _WriteFloat(data.timeS);
            _WriteString(data.objectName);
        }
        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnRead()
        {
            // The cast back to LogType accepts any Int32 that is read. A number that is not a
            // defined LogType value is kept as it is instead of failing.
            data.logType = (LogType)_ReadInt32();
            data.logContent = _ReadString();
            data.logStackTrace = _ReadString();
            data.filePath = _ReadString();
            data.lineNumber = _ReadInt32();
            data.columnNumber = _ReadInt32();
            data.frameCount = _ReadInt32();
            data.timeS = _ReadFloat();
            data.objectName = _ReadString();
        }

        /// <summary>
        /// Packet Type
        /// </summary>
        /// <value>The type.</value>
		public override AbstractPacket.Type type
        {
            get
            {
                return Type.LOG;
            }
        }
    }
}
