/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * 
 * - Application에서 Log를 호출하면 LogData Class에 Log 메세지, StackTrace 등의 정보를 가집니다.
 * 
 */
using UnityEngine;


namespace RalneRia
{
    /// <summary>
	/// 로그 POD
    /// </summary>
	public class LogData
    {
        /// <summary>
        /// 생성자
        /// </summary>
        public LogData()
        {
            // Strings start empty rather than null and numbers start at zero, so readers of a
            // default LogData need no null checks.
            logType = LogType.Log;
            logContent = string.Empty;
            logStackTrace = string.Empty;
            filePath = string.Empty;
            lineNumber = 0;
            columnNumber = 0;
            timeS = 0.0f;
            frameCount = 0;
            objectName = string.Empty;
        }
        /// <summary>
        /// 로그 종류
        /// </summary>
        /// <value>The type of the log.</value>
        public LogType logType
        {
            // LogPacket sends this as its int value. The LogType numbering must therefore agree on
            // both ends.
            get;
            set;
        }

        /// <summary>
        /// 로그 메세지
        /// </summary>
        /// <value>The log content.</value>
        public string logContent
        {
            get;
            set;
        }

        /// <summary>
        /// 로그 StackTrace
        /// </summary>
        /// <value>The log stack trace.</value>
        public string logStackTrace
        {
            get;
            set;
        }

        /// <summary>
        /// StackTrace가 있다면 파일 주소
        /// </summary>
        /// <value>The file path.</value>
        public string filePath
        {
            get;
            set;
        }

        /// <summary>
        /// StackTrace가 있다면 파일 라인번호
        /// </summary>
        /// <value>The line number.</value>
        public int lineNumber
        {
            get;
            set;
        }

        /// <summary>
        /// 호출된 열 번호
        /// </summary>
        /// <value>The column number.</value>
        public int columnNumber
        {
            get;
            set;
        }

        /// <summary>
        /// 실행된 시간
        /// </summary>
        /// <value>The time.</value>
        public float timeS
        {
            get;
            set;
        }

        /// <summary>
        /// 호출된 시간의 frame 번호
        /// </summary>
        /// <value>The frame count.</value>
        public int frameCount
        {
            get;
            set;
        }

        /// <summary>
        /// 이벤트가 발생된 객체 이름
        /// </summary>
        /// <value>The object name.</value>
        public string objectName
        {
            // This is the only field the LogPacket constructor does not reset. It keeps the empty
            // default set here.
            get;
            set;
        }
    }
}
