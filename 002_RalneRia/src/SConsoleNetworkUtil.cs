/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * - RalneRia.SRemoteConsole과 RalneRia.RemoteConsoleEditor의 통신을 담당
 * 
 */



namespace RalneRia
{
    /// <summary>
    /// SConsoleNetwork 공용 Util
    /// </summary>
    public static class SConsoleNetworkUtil
    {
        // ===================================
        // • Const / Readonly
        // ===================================
        public const int DEFAULT_PORT = 27889;
        /// <summary>
        /// The maximum connection count is passed to StartHost.
        /// </summary>
        public const int DEFAULT_MAX_CONNECTION = 10;

        // ===================================
        // • Value
        // ===================================
        /// <summary>
        /// 로컬 PC의 IP주소 반환
        /// </summary>
        public static string GetLocalIPAdress()
        {
            System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            string ip = string.Empty;
            for (int index = 0; index < hostEntry.AddressList.Length; index++)
            {
                // Only IPv4 addresses count, and the last one in the list wins. The result is an
                // empty string when there is none.
                if (hostEntry.AddressList[index].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    ip = hostEntry.AddressList[index].ToString();
                }
            }
            return ip;
        }
    }

}
