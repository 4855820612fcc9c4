/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * 
 * - 로그를 전송하는 소켓용 클래스
 * 
 */

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;


namespace RalneRia
{
    /// <summary>
    /// Async Server-Client용 Client 소켓
    /// </summary>
    internal class AsyncSocketClient
    {
        // ===================================
        // • SyncState
        // ===================================
        /// <summary>
        /// 비동기 호출 결과 상태
        /// </summary>
        private class SyncState
        {
            /// <summary>
            /// 생성자
            /// </summary>
            public SyncState()
            {
                // One state object travels through BeginConnect and every BeginReceive on a
                // socket. Its 4096-byte buffer is reused, so a single receive delivers at most
                // 4096 bytes.
                socket = null;
                bufferByteArray = new byte[4096];
                pendingByteArray = new byte[0];
            }
            /// <summary>
            /// 연결 소켓
            /// </summary>
            /// <value>The socket.</value>
			public Socket socket
            {
                get;
                set;
            }

            /// <summary>
            /// 수신 데이터 버퍼
            /// </summary>
            /// <value>The buffer byte array.</value>
            public byte[] bufferByteArray
            {
                get;
                set;
            }

            /// <summary>
            /// 아직 Packet을 이루지 못한 수신 데이터
            /// </summary>
            public byte[] pendingByteArray
            {
                get;
                set;
            }
        }

        // ===================================
        // • Private
        // ===================================
        private Socket _socketClient;
        /// <summary>
        /// The state starts as END, so IsShoutDown reports true until a connect completes.
        /// </summary>
        private NetworkStateType _connectState = NetworkStateType.END;


        // ===================================
        // • Initialized
        // ===================================
        /// <summary>
        /// 생성자
        /// </summary>
		public AsyncSocketClient()
        {
            connectPort = SConsoleNetworkUtil.DEFAULT_PORT;
        }

        /// <summary>
		/// 소켓을 통해 서버에 연결하는 메소드
        /// </summary>
        /// <returns><c>true</c> if this instance connect server the specified ipAdress_ port_; otherwise, <c>false</c>.</returns>
        /// <param name="ipAdress_">Ip adress_.</param>
        /// <param name="port_">Port_.</param>
        public bool ConnectServer(string ipAdress_, int port_ = SConsoleNetworkUtil.DEFAULT_PORT)
        {
            // 서버 정보 할당
            serverIPAddress = ipAdress_;
            connectPort = port_;

            Socket socketConnect = null;
            try
            {
                // START_CONNECT_SERVER is forwarded to listeners but leaves _connectState
                // unchanged.
                _ProcessNetworkEvent(NetworkEventType.START_CONNECT_SERVER);

                _SystemLog(string.Format("CONNECT_START : {0}:{1}", serverIPAddress, connectPort));

                socketConnect = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // IPAddress.Parse throws FormatException for anything that is not a literal IP,
                // such as a host name. The catch below then closes the socket, shuts down and
                // returns false.
                IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(serverIPAddress), connectPort);

                SyncState syncState = new SyncState();
                syncState.socket = socketConnect;

                // True only means the attempt has started. The outcome arrives later in
                // _ConnectCallback on a thread-pool thread.
                socketConnect.BeginConnect(ipEndPoint, new AsyncCallback(_ConnectCallback), syncState);
            }
            catch (Exception exception)
            {
                _SystemLog(string.Format("CONNECT_EXCEPTION \n {0}", exception.ToString()));
                _SystemLog("Please Check IP or Port or Firewall");
                if (socketConnect != null)
                {
                    socketConnect.Close();
                }
                this.ShoutDown();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 모든 소켓, 스트림 연결을 닫음
        /// </summary>
        public void ShoutDown()
        {
            // _socketClient is assigned only after a successful connect. Shutting down an
            // unconnected client therefore only raises DISCONNECT_SERVER. A receive callback and
            // the caller can shut down at once, so only one of them takes the socket.
            Socket socketClient = Interlocked.Exchange(ref _socketClient, null);
            if (null != socketClient)
            {
                try
                {
                    // Shutdown can throw on a socket that is already disconnected. The exception
                    // is logged and Close still runs.
                    socketClient.Shutdown(SocketShutdown.Both);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                socketClient.Close();
                _SystemLog(string.Format("DISCONNECT"));
            }

            // This is raised on every call, even when no socket was open, so each failure path
            // sets the state to END and notifies listeners.
            _ProcessNetworkEvent(NetworkEventType.DISCONNECT_SERVER);
        }

        // ===================================
        // • Framework callBack
        // ===================================
        /// <summary>
        /// 비동기 호출 결과 콜백
        /// </summary>
        /// <param name="asyncResult_">Async result_.</param>
        private void _ConnectCallback(IAsyncResult asyncResult_)
        {
            SyncState syncState = asyncResult_.AsyncState as SyncState;

            if (syncState != null && syncState.socket != null)
            {
                try
                {
                    // EndConnect throws if the connection failed. The first receive is started
                    // before _socketClient is assigned, so a failure in either step leaves
                    // _socketClient null, and the attempted socket is closed here.
                    syncState.socket.EndConnect(asyncResult_);
                    syncState.socket.BeginReceive(syncState.bufferByteArray, 0, syncState.bufferByteArray.Length, 0, new AsyncCallback(_ReceiveCallback), syncState);
                }
                catch (Exception exception)
                {
                    _SystemLog(string.Format("CONNECT_EXCEPTION \n {0}", exception.ToString()));
                    syncState.socket.Close();
                    ShoutDown();
                    return;
                }

                // The socket is published only after its receive loop is running.
                _socketClient = syncState.socket;

                _ProcessNetworkEvent(NetworkEventType.COMPLETE_CONNECT_SERVER);

                // The endpoint text is built only when someone listens for system logs.
                if (delegateOnSystemLog != null)
                {
                    IPEndPoint ipEndPoint = syncState.socket.RemoteEndPoint as IPEndPoint;
                    string remoteEndPoint = string.Empty;
                    if (ipEndPoint != null)
                    {
                        remoteEndPoint = string.Format("{0}:{1}", ipEndPoint.Address, ipEndPoint.Port);
                    }
                    _SystemLog(string.Format("CONNECT_COMPLETE : {0}", remoteEndPoint));
                }
            }
            else
            {
                _SystemLog(string.Format("Connected Socket is NULL. Please Retry Connect Server : {0}:{1}", serverIPAddress, connectPort));
                ShoutDown();
            }
        }

        /// <summary>
        /// 비동기 호출 결과 콜백
        /// </summary>
        /// <param name="asyncResult_">Async result_.</param>
        private void _ReceiveCallback(IAsyncResult asyncResult_)
        {
            SyncState syncState = asyncResult_.AsyncState as SyncState;

            if (syncState != null)
            {
                try
                {
                    // EndReceive returns 0 when the remote side closes the connection, and that ends
                    // the session below.
                    int receiveSize = syncState.socket.EndReceive(asyncResult_);

                    if (receiveSize > 0)
                    {
                        // The handler gets each whole packet as an array of its own, as the next
                        // BeginReceive refills the shared buffer; a packet's unfinished part waits
                        // for the next receive.
                        syncState.pendingByteArray = AbstractPacket.SplitPackets(syncState.pendingByteArray, syncState.bufferByteArray, receiveSize, OnReceive);

                        syncState.socket.BeginReceive(syncState.bufferByteArray, 0, syncState.bufferByteArray.Length, 0, new AsyncCallback(_ReceiveCallback), syncState);
                    }
                    else
                    {
                        ShoutDown();
                    }
                }
                catch (Exception e)
                {
                    _ShoutDownOnBrokenConnection(e);
                }
            }
        }

        /// <summary>
        /// 서버로 보내기
        /// </summary>
        /// <param name="byteArray_">Byte array_.</param>
        public void SendToServer(byte[] byteArray_, int size_)
        {
            try
            {
                // The field is read once, as a receive callback can shut down at the same time.
                Socket socketClient = _socketClient;
                if (socketClient != null)
                {
                    // The socket is the async state, and size_ bytes are sent from offset 0. Calls
                    // made while not connected are ignored.
                    socketClient.BeginSend(byteArray_, 0, size_, 0, new AsyncCallback(_SendCallback), socketClient);
                }
            }
            catch (Exception e)
            {
                _ShoutDownOnBrokenConnection(e);
            }
        }

        /// <summary>
        /// Sends the callback.
        /// </summary>
        /// <param name="asyncResult_">Async result_.</param>
        private void _SendCallback(IAsyncResult asyncResult_)
        {
            Socket socket = asyncResult_.AsyncState as Socket;

            if (socket != null)
            {
                try
                {
                    int sendSize = socket.EndSend(asyncResult_);
                    // A send that completes with zero bytes is treated as a closed connection.
                    if (sendSize <= 0)
                    {
                        ShoutDown();
                    }
                }
                catch (Exception e)
                {
                    _ShoutDownOnBrokenConnection(e);
                }
            }
        }

        /// <summary>
        /// A connection that this side closed has nothing left to clean up; a broken one is shut
        /// down.
        /// </summary>
        private void _ShoutDownOnBrokenConnection(Exception exception_)
        {
            Debug.LogException(exception_);
            SocketException socketException = exception_ as SocketException;
            if (socketException != null && socketException.SocketErrorCode != SocketError.OperationAborted)
            {
                ShoutDown();
            }
        }

        /// <summary>
        /// 데이터 수신되면 실행되는 핸들러
        /// </summary>
        public void OnReceive(byte[] byteArray_)
        {
            if (delegateOnReceive != null)
            {
                delegateOnReceive(byteArray_);
            }
        }

        
        // ===================================
        // • System
        // ===================================
        /// <summary>
        /// 소켓 연결 대기상태 체크
        /// </summary>
        /// <returns><c>true</c> if this instance is shout down; otherwise, <c>false</c>.</returns>
        public bool IsShoutDown()
        {
            // This is true before the first completed connect and after any ShoutDown.
            if (NetworkStateType.END == _connectState)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 로그 출력
        /// </summary>
        /// <param name="log_">Log_.</param>
        private void _SystemLog(string log_)
        {
            if (delegateOnSystemLog != null)
            {
                // The prefix marks messages raised by the socket layer itself.
                delegateOnSystemLog("[System]" + log_);
            }
        }

        /// <summary>
        /// 소켓 연결 상태 처리
        /// </summary>
        /// <param name="_eventType">Event type.</param>
		private void _ProcessNetworkEvent(NetworkEventType _eventType)
        {
            // Only these two events change _connectState. All events, including these two, are
            // forwarded to delegateOnNetworkEvent.
            switch (_eventType)
            {
                case NetworkEventType.COMPLETE_CONNECT_SERVER:
                    _connectState = NetworkStateType.START;
                    break;
                case NetworkEventType.DISCONNECT_SERVER:
                    _connectState = NetworkStateType.END;
                    break;
            }

            if (delegateOnNetworkEvent != null)
            {
                delegateOnNetworkEvent(_eventType);
            }
        }

        // ===================================
        // • Value
        // ===================================
		public int connectPort
		{
			// The setter is private, so only ConnectServer changes the port and address.
			get;
			private set;
		}
		public string serverIPAddress
		{
			get;
			private set;
		}
        public Action<byte[]> delegateOnReceive
        {
            get;
            set;
        }
        public Action<string> delegateOnSystemLog
        {
            get;
            set;
        }
        public Action<NetworkEventType> delegateOnNetworkEvent
        {
            get;
            set;
        }
    }
}
