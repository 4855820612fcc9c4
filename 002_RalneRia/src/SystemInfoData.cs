/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * 
 * - Application의 SystemInfo.*를 회신하기 위해 사용합니다.
 * 
 */


namespace RalneRia
{
    /// <summary>
    /// SystemInfo에 대한 데이터
    /// </summary>
    public class SystemInfoData
    {
        /// <summary>
        /// 생성자
        /// </summary>
        public SystemInfoData()
        {
            // SystemInfoPacket carries these fields only in a response. When a request is read,
            // the reading side keeps these defaults.
            operatingSystem = string.Empty;
            deviceModel = string.Empty;
            processorCount = 0;
            systemMemorySize = 0;
            graphicsDeviceName = string.Empty;
            graphicsMemorySize = 0;
            maxTextureSize = 0;
            // This is the last field of the response layout, after the two strings and four ints.
            isDevelopmentBuild = false;
        }
        /// <summary>
        /// Operating system.
        /// </summary>
        public string operatingSystem
        {
            get;
            set;
        }
        /// <summary>
        /// Device model.
        /// </summary>
        public string deviceModel
        {
            get;
            set;
        }
        /// <summary>
        /// Processor count.
        /// </summary>
        public int processorCount
        {
            get;
            set;
        }
        /// <summary>
        /// System memory size.
        /// </summary>
        public int systemMemorySize
        {
            get;
            set;
        }
        /// <summary>
        /// Graphics device name.
        /// </summary>
        public string graphicsDeviceName
        {
            get;
            set;
        }
        /// <summary>
        /// Graphics memory size.
        /// </summary>
        public int graphicsMemorySize
        {
            get;
            set;
        }
        /// <summary>
        /// Max texture size.
        /// </summary>
        public int maxTextureSize
        {
            get;
            set;
        }
        /// <summary>
        /// Is development build.
        /// </summary>
        public bool isDevelopmentBuild
        {
            get;
            set;
        }
    }
}
