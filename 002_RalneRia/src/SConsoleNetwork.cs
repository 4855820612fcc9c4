/*
 * Carries console traffic between an application side and an editor side: logs, commands, system
 * and profile info, preferences and pause state. In LOCAL mode, written packets go into
 * LocalPacketMgr lists that the other side drains in its own Update. In REMOTE mode, they are
 * rebuilt from their bytes, queued, and sent one per Update through whichever socket server or
 * client exists. Bytes arriving from socket threads become packets held in _receivePacketList
 * until Update dispatches them to the delegates, except pause packets, which are applied at once.
 * Update must be called regularly, and in remote player builds it blocks while paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RalneRia {
	public class SConsoleNetwork {
		public UInt32 skipStackFrameCount { get; set; }
		public Single profileRefreshIntervalTimeS { get; private set;	}
		public SConsoleNetworkType consoleNetworkType { get; private set; }
		/// <summary>
		/// Counts SendCommand calls since the last StartHost or StartClient, including calls past
		/// the limit.
		/// </summary>
		public Int32 sendCommandCount { get; private set; }

		private AsyncSocketServer	_socketServer;
		private AsyncSocketClient	_socketClient;
		
		/// <summary>
		/// Socket threads fill this list and Update drains it, so both take its lock.
		/// </summary>
		private List< AbstractPacket > _receivePacketList = new List< AbstractPacket >();
		/// <summary>
		/// _SendPacket fills this queue and each Update call removes at most one entry.
		/// </summary>
		private Queue< AbstractPacket > _sendPacketQueue = new Queue< AbstractPacket >();
		
		private Single _lastSendTimeS = 0.0f;
		
		// Pause
		private volatile Boolean _isPause = false;
		/// <summary>
		/// Both flags are volatile because a socket thread sets them through PAUSE packets while
		/// Update's wait loop polls them; _canStep lets one Update through and is cleared when
		/// used.
		/// </summary>
		private volatile Boolean _canStep = false;
		/// <summary>
		/// When a remote PAUSE packet sets this, an error log in a remote player build turns on
		/// _isPause.
		/// </summary>
		private Boolean _errorPause = false;
		
		private SConsoleType _consoleType;
		
		public Action< LogData > delegateOnReceiveLog { get; set; }
		public Action< String > delegateOnReceiveSystemMessage { get; set; }
		internal Action< String > delegateOnReceiveCommand { get; set; }
		public Action< String > delegateOnReceiveRegistCommand { get; set; }
		public Action< SystemInfoData > delegateOnReceiveSystemInfo { get; set; }
		public Action< ProfileInfoData > delegateOnReceiveProfileInfo { get; set; }
		public Action< NetworkEventType > delegateOnNetwokrEvent { get; set; }
		
		internal Action< LogData > delegateOnSendLog { get; set; }

		public SConsoleNetwork( SConsoleType consoleType_ ) {
			_consoleType = consoleType_;
			consoleNetworkType = SConsoleNetworkType.LOCAL;
		}
		
		/// <summary>
		/// SendSystemInfo sets this and the next Update consumes it, so the packet is built on the
		/// thread that runs Update; each Start method clears any request not yet sent.
		/// </summary>
		private Boolean _requestSendSystemInfo = false;

		public void StartLocal() {
			_requestSendSystemInfo = false;
			_DelegateOnNetworkEvent( NetworkEventType.PLAY_LOCAL );
			consoleNetworkType = SConsoleNetworkType.LOCAL;
		}

		public void StartHost( int _connectPort = SConsoleNetworkUtil.DEFAULT_PORT, int _maxConnection = SConsoleNetworkUtil.DEFAULT_MAX_CONNECTION ) {
			_requestSendSystemInfo = false;
			consoleNetworkType = SConsoleNetworkType.REMOTE;

			// An existing server is shut down and replaced rather than restarted, and any client
			// is dropped, so only the new server remains.
			if ( _socketServer != null ) {
				_socketServer.ShoutDown();
			}
			_socketServer = new AsyncSocketServer();
			_socketServer.delegateOnReceive			= _DelegateOnReceive;
			_socketServer.delegateOnSystemLog		= _DelegateOnSystemLog;
			_socketServer.delegateOnNetworkEvent	= _DelegateOnNetworkEvent;
			_socketServer.StartServer( _connectPort, _maxConnection );
			
			if ( _socketClient != null ) {
				_socketClient.ShoutDown();
				_socketClient = null;
			}
			
			sendCommandCount = 0;
		}
		
		public void StartClient( String _ipAdress, Int32 _port = SConsoleNetworkUtil.DEFAULT_PORT ) {
			_requestSendSystemInfo = false;
			consoleNetworkType = SConsoleNetworkType.REMOTE;

			// The client object is kept across calls; only its delegates and target are set again.
			if ( _socketClient == null ) {
				_socketClient = new AsyncSocketClient();
			}
			_socketClient.delegateOnReceive			= _DelegateOnReceive;
			_socketClient.delegateOnSystemLog		= _DelegateOnSystemLog;
			_socketClient.delegateOnNetworkEvent	= _DelegateOnNetworkEvent;
			_socketClient.ConnectServer( _ipAdress, _port );
			
			if ( _socketServer != null ) {
				_socketServer.ShoutDown();
				_socketServer = null;
			}
					
			sendCommandCount = 0;
		}
		
		public void End() {
			if ( _socketClient != null ) {
				_socketClient.ShoutDown();
			}
			if ( _socketServer != null ) {
				_socketServer.ShoutDown();
			}
		}

		/// <summary>
		/// When both objects exist the client answers first, and with neither the console reports
		/// shut down.
		/// </summary>
		public Boolean IsShoutDown() {
			if ( _socketClient != null ) {
				return _socketClient.IsShoutDown();
			}
			else if (_socketServer != null) {
				return _socketServer.IsShoutDown();
			}
			return true;
		}

		private void _DelegateOnReceive( Byte[] _receiveByteArray ) {
			if ( _receiveByteArray != null ) {
				// The first four bytes hold the packet type as an Int32, which picks the packet
				// class from PacketFactory.
				AbstractPacket.Type packetType = ( AbstractPacket.Type )BitConverter.ToInt32( _receiveByteArray, 0 );
				
				AbstractPacket packet = PacketFactory.Instance( packetType );
				packet.CopyFrom( _receiveByteArray );
			
				// Receive Pause Flag
				if ( AbstractPacket.Type.PAUSE == packet.type ) {
					// A pause packet is applied here on the receiving thread. While paused, Update
					// sits in its wait loop and never reaches the dispatch of queued packets, so a
					// queued unpause or step would never be seen.
					_ProcessPacket( packet );
				}
				else {
					lock( _receivePacketList ) {
						_receivePacketList.Add( packet );
					}
				}
			}
		}
		
		private void _ProcessPacket( AbstractPacket packet_ ) {
			if ( packet_ != null ) {
				// Read decodes the packet's fields from its byte buffer before the cases below use
				// them.
				packet_.Read();
				switch ( packet_.type ) {
					case AbstractPacket.Type.LOG	:{
						LogPacket logPacket = packet_ as LogPacket;
						if ( logPacket != null ) {
							if ( delegateOnReceiveLog != null ) {
								delegateOnReceiveLog( logPacket.data );
							}
						}
						break;
					}
						
					case AbstractPacket.Type.SYSTEM_LOG	:{
						SystemLogPacket systemLogPacket = packet_ as SystemLogPacket;
						if ( systemLogPacket != null ) {
							if ( delegateOnReceiveSystemMessage != null ) {
								delegateOnReceiveSystemMessage( systemLogPacket.stateDescription );
							}
						}
						break;
					}

					case AbstractPacket.Type.COMMAND	:{
						CommandPacket commandPacket = packet_ as CommandPacket;
						if ( delegateOnReceiveCommand != null ) {
							delegateOnReceiveCommand( commandPacket.command );
						}
						break;
					}

					case AbstractPacket.Type.REGIST_COMMAND	:{
						RegistCommandPacket registCommandPacket = packet_ as RegistCommandPacket;
						if ( delegateOnReceiveRegistCommand != null ) {
							delegateOnReceiveRegistCommand( registCommandPacket.command );
						}
						break;
					}
						
					case AbstractPacket.Type.SYSTEM_INFO:{
						SystemInfoPacket systemInfoPacket = packet_ as SystemInfoPacket;
						// Packets marked as requests stop here; only those with isRequest false
						// reach delegateOnReceiveSystemInfo.
						if ( systemInfoPacket.isRequest == true ) {
							break;
						}
						if ( systemInfoPacket != null ) {
							if ( delegateOnReceiveSystemInfo != null ) {
								delegateOnReceiveSystemInfo( systemInfoPacket.data );
							}
						}
						break;
					}
						
					case AbstractPacket.Type.PROFILE_INFO:{
						ProfileInfoPacket profileInfoPacket = packet_ as ProfileInfoPacket;
						if ( profileInfoPacket != null ) {
							if ( delegateOnReceiveProfileInfo != null ) {
								delegateOnReceiveProfileInfo( profileInfoPacket.data );
							}
						}
						break;
					}
						
					case AbstractPacket.Type.PREFERENCES:{
						PreferencesPacket preferencesPacket = packet_ as PreferencesPacket;
						if ( preferencesPacket != null ) {
							// Preferences from the peer update this object's own settings rather
							// than going to a delegate.
							profileRefreshIntervalTimeS = preferencesPacket.data.profileRefreshIntervalTimeS;
							skipStackFrameCount = preferencesPacket.data.skipStackFrameCount;
						}
						break;
					}
						
					case AbstractPacket.Type.PAUSE	:{
						PausePacket pausePacket = packet_ as PausePacket;
						if ( pausePacket != null ) {
							_isPause = pausePacket.data.isPause;
							_canStep = pausePacket.data.canStep;
							_errorPause = pausePacket.data.errorPause;
						}
						break;
					}
				}
			}
		}

		public void SendLog ( LogType logType_, String logMessage_, String callbackStack_, Int32 skipFrameCount_, UnityEngine.Object context_ ) {
			LogPacket logPacket = new LogPacket();
			
			// Exception -> Error
			// Assert    -> Error
			logPacket.data.logType		= ( ((logType_ == LogType.Exception) || (logType_ == LogType.Assert)) ? LogType.Error : logType_ );
			logPacket.data.logContent	= logMessage_;

			logPacket.data.timeS		= Time.realtimeSinceStartup;
			logPacket.data.frameCount	= Time.frameCount;

			skipFrameCount_ += ( Int32 )skipStackFrameCount;
			if ( null != context_ ) {
				logPacket.data.objectName = context_.name;
			}
			// No source location or real stack trace is sent: path, line and column are blank or
			// zero, and the trace is fixed text.
			logPacket.data.filePath		= String.Empty;
			logPacket.data.lineNumber	= 0;
			logPacket.data.columnNumber	= 0;

			logPacket.data.logStackTrace = "LimitOnFreeVersion StackTrace";

			_SendPacket( logPacket );
			
			// Pause
			if ( (consoleNetworkType == SConsoleNetworkType.REMOTE) && ( !Application.isEditor ) ) {
				// Exception and Assert logs also match here because they were mapped to Error
				// above; the pause takes effect in the next Update.
				if ( ( logPacket.data.logType == LogType.Error ) || ( LogType.Exception == logPacket.data.logType ) ) {
					if ( _errorPause ) {
						_isPause = true;
					}
				}
			}
			
			// The listener sees the same data that was sent, including the mapped log type.
			if ( delegateOnSendLog != null ) {
				delegateOnSendLog( logPacket.data );
			}
		}

		public void SendCommand( String command_ ) {
			// The count rises before the check. With SEND_COMMAND_MAX of 2, the first two calls
			// send, and the third sees 3 > 2 and is dropped, as is every later call until a Start
			// method resets the count.
			sendCommandCount++;
			if ( sendCommandCount > SVersionDefine.SEND_COMMAND_MAX ) {
				return;
			}
			CommandPacket commandPacket = new CommandPacket();
			commandPacket.command = command_;
			_SendPacket( commandPacket );
		}

		public void SendRegistCommand( String command_ ) {
			RegistCommandPacket registCommandPacket = new RegistCommandPacket();
			registCommandPacket.command = command_;
			_SendPacket( registCommandPacket );
		}

		// パッケージデータを送信待機リストに積む
		// @param	packet_	送信するデータ
		private void _SendPacket( AbstractPacket packet_ ) {
			if ( packet_ != null ) {
				packet_.Write();

				// Local mode bypasses the sockets: the application side writes to the application
				// list and the editor side to the editor list, and each side's Update reads the
				// other side's list.
				if ( SConsoleNetworkType.LOCAL == consoleNetworkType ) {
					switch ( _consoleType ) {
						case SConsoleType.APPLICATION:{
							LocalPacketMgr.Instance.AddApplicationPacket( packet_._byteArrayBuffer );
							break;
						}
						
						case SConsoleType.EDITOR:{
							LocalPacketMgr.Instance.AddEditorPacket( packet_._byteArrayBuffer );
							break;
						}
					}
					return;
				}
				
				// A new packet of the same type is built from the written bytes and read back, and
				// that new object, not the caller's, is queued.
				AbstractPacket _clonePacket = PacketFactory.Instance( packet_.type );
				_clonePacket.CopyFrom( packet_._byteArrayBuffer );

				_clonePacket.Read();
				
				lock( _sendPacketQueue ) {
					_sendPacketQueue.Enqueue( _clonePacket );
				}
			}
		}

		// 送信キューをチェックして送る
		private void _UpdateCheckSendQueue() {
			// At most one packet leaves per Update call, so a burst of N queued packets takes N
			// calls to send.
			if ( _sendPacketQueue.Count > 0 ) {
				AbstractPacket nextSendPacket = null;
				lock( _sendPacketQueue ) {
					nextSendPacket = _sendPacketQueue.Dequeue();
				}
				if ( nextSendPacket != null ) {
					_lastSendTimeS = Time.realtimeSinceStartup;
					nextSendPacket.Write();

					// If both sockets are set, the server path wins; the Start methods normally
					// leave only one.
					if ( _socketServer != null ) {
						_socketServer.SendToAllClients( nextSendPacket._byteArrayBuffer, nextSendPacket.packetSize );
					}
					else if ( _socketClient != null ) {
						_socketClient.SendToServer( nextSendPacket._byteArrayBuffer, nextSendPacket.packetSize );
					}
				}
			}
		}
		
		/// <summary>
		/// Outgoing work runs first, then the pause wait, then incoming local bytes, and last the
		/// packets collected from sockets, which are dispatched to the delegates on this thread.
		/// </summary>
		public void Update() {
			_UpdateCheckSendSystemInfo();
			_UpdateCheckSendQueue();
		
			// Pause
			if ( _isPause ) {
				if ( ( consoleNetworkType == SConsoleNetworkType.REMOTE ) && ( !Application.isEditor ) ) {
					// This blocks the calling thread, polling every millisecond, until a PAUSE
					// packet or a disconnect event clears _isPause or a step is granted; a step
					// lets only this one Update through.
					while ( _isPause ) {
						if ( _canStep ) {
							_canStep = false;
							break;
						}
						System.Threading.Thread.Sleep( 1 );
					}
				}
			}
		
			// Local
			switch ( _consoleType ) {
				case SConsoleType.APPLICATION:{
					// Local bytes go through _DelegateOnReceive like socket data, so except for
					// pause packets they are dispatched by the final loop in this same call.
					lock( LocalPacketMgr.Instance.editorByteArrayList ) {
						foreach( Byte[] byteArray in LocalPacketMgr.Instance.editorByteArrayList ) {
							_DelegateOnReceive( byteArray );
						}
						LocalPacketMgr.Instance.ClearEditorPacket();
					}
					break;
				}
				
				case SConsoleType.EDITOR:{
					lock( LocalPacketMgr.Instance.applicationByteArrayList ) {
						foreach( Byte[] byteArray in LocalPacketMgr.Instance.applicationByteArrayList ) {
							_DelegateOnReceive( byteArray );
						}
						LocalPacketMgr.Instance.ClearApplicationPacket();
					}
					break;
				}
			}
		
			// The delegates run while the lock is held, so socket threads adding packets wait
			// until dispatch ends.
			lock( _receivePacketList ) {
				foreach ( AbstractPacket packet in _receivePacketList ) {
					_ProcessPacket( packet );
				}
				_receivePacketList.Clear();
			}
		}
		
		// System情報送信
		public void SendSystemInfo() {
			_requestSendSystemInfo = true;
		}
		
		private void _UpdateCheckSendSystemInfo() {
			if ( _requestSendSystemInfo == true ) {
				SystemInfoPacket packet = new SystemInfoPacket();
				
				packet.isRequest = false;
				packet.data.operatingSystem		= SystemInfo.operatingSystem;
				packet.data.deviceModel			= SystemInfo.deviceModel;
				packet.data.systemMemorySize	= SystemInfo.systemMemorySize;
				packet.data.processorCount		= SystemInfo.processorCount;
				packet.data.graphicsDeviceName	= SystemInfo.graphicsDeviceName;
				packet.data.graphicsMemorySize	= SystemInfo.graphicsMemorySize;
				packet.data.maxTextureSize		= SystemInfo.maxTextureSize;
				packet.data.isDevelopmentBuild	= Debug.isDebugBuild;
				
				_SendPacket( packet );
				
				_requestSendSystemInfo = false;
			}
		}

		// プロファイル情報を送信
		public void SendProfileInfo( ProfileInfoData profileData_ ) {
			ProfileInfoPacket packet = new ProfileInfoPacket();
			packet.data = profileData_;
			_SendPacket( packet );
		}

		// プレファレンス情報を送信
		public void SendPreference( PreferencesData preferencesData_ ) {
			PreferencesPacket packet = new PreferencesPacket();
			packet.data = preferencesData_;
			_SendPacket( packet );
		}
		
		// Pause情報を送信
		public void SendPause( PauseData pauseData_ ) {
			// Pause state is only sent in remote mode; in local mode this call does nothing.
			if ( SConsoleNetworkType.REMOTE == consoleNetworkType ) {
				PausePacket packet = new PausePacket();
				packet.data = pauseData_;
				_SendPacket( packet );
			}
		}
		
		private void _DelegateOnSystemLog( String _state ) {
			SystemLogPacket systemLogPacket = new SystemLogPacket();
			systemLogPacket.stateDescription = _state;

			systemLogPacket.Write();
			// Status text from the socket layer is wrapped in a system log packet and fed into the
			// receive path, so it appears locally as a system message at the next dispatch.
			_DelegateOnReceive( systemLogPacket._byteArrayBuffer );
		}
		
		private void _DelegateOnNetworkEvent( NetworkEventType _eventType ) {
			// Losing the peer clears the pause so a blocked Update loop can return; this may run
			// on a socket thread.
			if ( ( NetworkEventType.DISCONNECT_CLIENT == _eventType ) || ( NetworkEventType.DISCONNECT_SERVER == _eventType ) ) {
				_isPause = false;
			}
			
			if ( delegateOnNetwokrEvent != null ) {
				delegateOnNetwokrEvent( _eventType );
			}
		}
	}
}
