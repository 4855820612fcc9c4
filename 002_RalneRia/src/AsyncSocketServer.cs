/*
 * Accepts TCP clients on a port and keeps each connection in a lock-guarded list, using callbacks
 * that run on pool threads. StartServer binds, listens and arms the first accept, and each accept
 * callback registers the client, starts its receive loop and arms the next accept. Receive
 * callbacks turn incoming bytes into complete packets handed to delegateOnReceive, and
 * SendToAllClients writes one buffer to every listed client. Clients leave the list on a
 * zero-length read or send, on a socket error, or when ShoutDown closes everything, and each step
 * is reported through the log and network-event delegates.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace RalneRia {
	internal class AsyncSocketServer {
		private Socket _socketServer;
		/// <summary>
		/// The accept, receive and send callbacks and ShoutDown all use this list, so every access
		/// takes its lock.
		/// </summary>
		private List<ClientInfoData> _clientInfoList = new List<ClientInfoData>();

		public Action<Byte[]> delegateOnReceive { get; set; }
		public Action<String> delegateOnSystemLog { get; set; }
		public Action<NetworkEventType> delegateOnNetworkEvent { get; set; }

		public int connectPort { get; private set; }
		public int maxConncetCount { get; private set; }

		public AsyncSocketServer() : base() {
			connectPort = SConsoleNetworkUtil.DEFAULT_PORT;
			maxConncetCount = SConsoleNetworkUtil.DEFAULT_MAX_CONNECTION;
		}

		public Boolean StartServer( int _connectPort = SConsoleNetworkUtil.DEFAULT_PORT, int _maxConnection = SConsoleNetworkUtil.DEFAULT_MAX_CONNECTION ) {
			connectPort = _connectPort;
			maxConncetCount = _maxConnection;

			try {
				if ( delegateOnSystemLog != null ) {
					delegateOnSystemLog( "Start Host" );
				}
				if ( delegateOnNetworkEvent != null ) {
					delegateOnNetworkEvent( NetworkEventType.START_SERVER );
				}
				// ShoutDown sets the field back to null, so a start after it gets a fresh socket.
				if ( _socketServer == null ) {
					_socketServer = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
				}
				var ipEndPoint = new IPEndPoint( IPAddress.Any, connectPort );
				_socketServer.Bind( ipEndPoint );

				// The argument is the backlog of pending connections the OS may queue, not a cap
				// on how many clients the list holds.
				_socketServer.Listen (maxConncetCount);
				// The listening socket is passed as the async state, and _AcceptCallback reads it
				// back to finish the accept.
				_socketServer.BeginAccept( new AsyncCallback( _AcceptCallback ), _socketServer );
			}
			catch (Exception exception) {
				Debug.LogException( exception );
				return false;
			}

			return true;
		}

		public void ShoutDown() {
			ClientInfoData[] clientInfoDataArray;
			// Pool threads add and remove clients, so the list is read and changed under its lock.
			lock ( _clientInfoList ) {
				clientInfoDataArray = _clientInfoList.ToArray();
				_clientInfoList.Clear();
			}
			foreach ( ClientInfoData clientInfoData in clientInfoDataArray ) {
				if ( clientInfoData.socket == null ) {
					continue;
				}
				try {
					clientInfoData.socket.Shutdown( SocketShutdown.Both );
				}
				catch( Exception exception ) {
					Debug.LogException( exception );
				}
				clientInfoData.socket.Close();
			}
			
			if ( _socketServer != null ) {
				try {
					if ( _socketServer.Connected == true ) {
						_socketServer.Shutdown( SocketShutdown.Both );
					}
				}
				catch( SocketException exception ) {
					Debug.LogException( exception );
				}
				_socketServer.Close();
				_socketServer = null;
				
				if ( delegateOnSystemLog != null ) {
					delegateOnSystemLog( "ShoutDown Host" );
				}
			}
			// This event is raised even when no listening socket existed.
			_ProcessNetworkEvent( NetworkEventType.SHOUT_DOWN_SERVER );
		}

		public Boolean IsShoutDown() {
			if ( _socketServer == null ) {
				return true;
			}
			return false;
		}

		private void _AcceptCallback( IAsyncResult _asyncResult ) {
			Socket serverSocket = ( Socket )_asyncResult.AsyncState;
			if ( serverSocket != null ) {
				try {
					Socket clientSocket = serverSocket.EndAccept( _asyncResult );
					if ( clientSocket != null ) {
						ClientInfoData clientInfoData = new ClientInfoData();
						clientInfoData.socket = clientSocket;

						lock ( _clientInfoList ) {
							_clientInfoList.Add( clientInfoData );
						}
					
						_ProcessNetworkEvent( NetworkEventType.COMPLETE_ACCEPT_CLIENT );
					
						// Each client has one receive outstanding at a time: every completed read
						// in _ReceiveCallback starts the next one, reusing the client's 4096-byte
						// buffer.
						clientSocket.BeginReceive( clientInfoData.byteArray, 0, clientInfoData.byteArray.Length, 0, new AsyncCallback( _ReceiveCallback ), clientInfoData );
						if ( delegateOnSystemLog != null ) {
							IPEndPoint remoteIPEndPoint = clientInfoData.socket.RemoteEndPoint as IPEndPoint;
							String strIPEndPiont = String.Empty;
							if ( remoteIPEndPoint != null ) {
								strIPEndPiont = String.Format( "{0}:{1}", remoteIPEndPoint.Address, remoteIPEndPoint.Port );
							}
							delegateOnSystemLog( String.Format( "Accept Client {0}", strIPEndPiont ) );
						}
					}

					// A new accept follows every accept, including one that returned no socket, so
					// the server keeps taking clients; an exception from EndAccept skips this step
					// and ends the accept chain.
					serverSocket.BeginAccept( new AsyncCallback( _AcceptCallback ), _socketServer );
				}
				catch( Exception exception ) {
					Debug.LogException( exception );
				}
			}
		}

		private void _ReceiveCallback( IAsyncResult _asyncResult ) {
			ClientInfoData clientInfoData = _asyncResult.AsyncState as ClientInfoData;
			if ( clientInfoData != null ) {
				try {
					Int32 _receiveSize = clientInfoData.socket.EndReceive( _asyncResult );
					// Zero bytes means the peer closed its side, so the client is removed instead
					// of being read again.
					if ( _receiveSize > 0 ) {
						// SplitPackets receives the leftover bytes from earlier reads plus this
						// read's bytes and calls OnReceive for the packets it finds; its return
						// value becomes the leftover for the next read.
						clientInfoData.pendingByteArray = AbstractPacket.SplitPackets( clientInfoData.pendingByteArray, clientInfoData.byteArray, _receiveSize, OnReceive );
						clientInfoData.socket.BeginReceive( clientInfoData.byteArray, 0, clientInfoData.byteArray.Length, 0, new AsyncCallback( _ReceiveCallback ), clientInfoData );
					}
					else {
						_RemoveClient( clientInfoData );
					}
				}
				catch( Exception exception ) {
					_RemoveBrokenClient( clientInfoData, exception );
				}
			}
		}

		/// <summary>
		/// This runs on a pool thread, so whatever is assigned to delegateOnReceive is called off
		/// the main thread.
		/// </summary>
		public void OnReceive( Byte[] byteArray_ ) {
			if ( delegateOnReceive != null ) {
				delegateOnReceive( byteArray_ );
			}
		}

		/// <summary>
		/// Every listed client gets the same buffer and _size, and each send completes in
		/// _SendCallback.
		/// </summary>
		public void SendToAllClients( Byte[] byteArray_, int _size ) {
			try {
				lock ( _clientInfoList ) {
					foreach ( ClientInfoData clientInfoData in _clientInfoList ) {
						clientInfoData.socket.BeginSend( byteArray_, 0, _size, 0, new AsyncCallback( _SendCallback ), clientInfoData );
					}
				}
			}
			catch( Exception exception ) {
				Debug.LogException( exception );
			}
		}

		private void _SendCallback( IAsyncResult _asyncResult ) {
			ClientInfoData clientInfoData = _asyncResult.AsyncState as ClientInfoData;
			if ( clientInfoData != null ) {
				try {
					Int32 _sendSize = clientInfoData.socket.EndSend( _asyncResult );
					// A send that moved no bytes is treated as a lost connection.
					if ( _sendSize <= 0 ) {
						_RemoveClient( clientInfoData );
					}
				}
				catch( Exception exception ) {
					_RemoveBrokenClient( clientInfoData, exception );
				}
			}
		}
		
		private void _RemoveBrokenClient( ClientInfoData _clientInfoData, Exception _exception ) {
			Debug.LogException( _exception );
			// A connection that this side closed has nothing left to clean up.
			SocketException socketException = _exception as SocketException;
			// Only a SocketException with a code other than OperationAborted removes the client;
			// any other exception type is just logged and the client stays listed.
			if ( socketException != null && socketException.SocketErrorCode != SocketError.OperationAborted ) {
				_RemoveClient( _clientInfoData );
			}
		}

		/// <summary>
		/// This handles both a graceful close and an error. The remote endpoint is read before
		/// Close, because a closed socket cannot report it.
		/// </summary>
		private void _RemoveClient( ClientInfoData _clientInfoData ) {
			if ( _clientInfoData != null ) {
				if ( delegateOnSystemLog != null ) {
					String strIPEndPiont = String.Empty;
					IPEndPoint remoteIPEndPoint = _clientInfoData.socket.RemoteEndPoint as IPEndPoint;
					if ( remoteIPEndPoint != null ) {
						strIPEndPiont = String.Format( "{0}:{1}", remoteIPEndPoint.Address, remoteIPEndPoint.Port );
					}
					delegateOnSystemLog( String.Format( "Disconnect Client {0}", strIPEndPiont ) );
				}
				try {
					_clientInfoData.socket.Shutdown( SocketShutdown.Both );
				}
				catch( Exception exception ) {
					Debug.LogException( exception );
				}
				_clientInfoData.socket.Close();
				
				lock ( _clientInfoList ) {
					// If ShoutDown has already taken the client out of the list, Remove does
					// nothing, but the disconnect event is still raised.
					_clientInfoList.Remove( _clientInfoData );
				}
				
				_ProcessNetworkEvent( NetworkEventType.DISCONNECT_CLIENT );
			}
		}
		
		private void _ProcessNetworkEvent( NetworkEventType _eventType ) {
			if ( delegateOnNetworkEvent != null ) {
				delegateOnNetworkEvent( _eventType );
			}
		}
	}
}
