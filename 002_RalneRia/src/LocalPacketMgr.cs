/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * 
 * - 같은 Process내에서 Editor와 Applicaition가 Local Communication(Queue)로 진행할 경우 Packet을 관리 합니다.
 * - Application Packet : Application Thread -> Unity Main Thread
 * - Editor Packet : Unity Main Thread -> Application Thread
 * 
 */
using System.Collections;

using System.Collections.Generic;


namespace RalneRia
{
    /// <summary>
    /// Local Packet 데이터를 관리하는 곳
    /// </summary>
    internal class LocalPacketMgr
    {
        /// <summary>
        /// 생성자
        /// </summary>
        public LocalPacketMgr()
        {
            
        }

        /// <summary>
        /// 테스트
        /// </summary>
        public int testNumber = 0;

        /// <summary>
        /// Application Packet을 넣는다.
        /// </summary>
        public void AddApplicationPacket(byte[] packetByteArray_)
        {
            // Application packets are added on the application thread and read on the Unity main
            // thread. Add and clear lock the list object itself, so readers must lock that same
            // object.
            lock (_applicationByteArrayList)
            {
                _applicationByteArrayList.Add(packetByteArray_);
            }
        }
        /// <summary>
        /// Application Packet을 비운다.
        /// </summary>
        public void ClearApplicationPacket()
        {
            lock (_applicationByteArrayList)
            {
                _applicationByteArrayList.Clear();
            }
        }
        
        /// <summary>
        /// Editor Packet을 넣는다.
        /// </summary>
        public void AddEditorPacket(byte[] packetByteArray_)
        {
            // Editor packets go the other way, under the same lock on their own list.
            lock (_editorByteArrayList)
            {
                _editorByteArrayList.Add(packetByteArray_);
            }
        }
        /// <summary>
        /// Editor Packet을 비운다.
        /// </summary>
        public void ClearEditorPacket()
        {
            lock (_editorByteArrayList)
            {
                _editorByteArrayList.Clear();
            }
        }

        /// <summary>
        /// Applicaition에서 송신한 Packet List
        /// </summary>
        /// <value>The application byte array list.</value>
		public List<byte[]> applicationByteArrayList
        {
            get
            {
                // This returns the live list, not a copy. Enumerate it only while holding a lock
                // on it, or an Add on another thread can change it mid-loop.
                return _applicationByteArrayList;
            }
        }
        /// <summary>
        /// Editor에서 송신한 Packet List
        /// </summary>
        /// <value>The editor byte array list.</value>
		public List<byte[]> editorByteArrayList
        {
            get
            {
                return _editorByteArrayList;
            }
            
        }

        /// <summary>
        /// Single Tons
        /// </summary>
        /// <value>The instance.</value>
        public static LocalPacketMgr Instance
        {
            get
            {
                // The instance is created with the class, so both threads see the same one, and
                // kept for the life of the process. Queued packets therefore outlive a restart of
                // SRemoteConsole until they are cleared.
                if (_instance != null)
                    return _instance;
                else
                    return _instance = new LocalPacketMgr();
            }
        }

		private static LocalPacketMgr _instance = new LocalPacketMgr();
        private List<byte[]> _applicationByteArrayList = new List<byte[]>();
        private List<byte[]> _editorByteArrayList = new List<byte[]>();
    }
}
