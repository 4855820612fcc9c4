/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Application ]
 * SRemoteConsole는 Editor와 Application간의 소통을 담당하는 객체입니다.
 * Application 구동시 LOCAL 또는 REMOTE 통신방식을 결정할 수 있으며,
 * Default로 LOCAL 통신방식을 사용합니다.
 * 
 */

using UnityEngine;
using System;
using System.Collections.Generic;


namespace RalneRia
{    
    /// <summary>
	/// RalneRia.RemoteConsole는 Editor와 Player(Device) 간의 소통을 담당하는 최상단 객체입니다. 
    /// </summary>
    public static class SRemoteConsole
    {
        // ===================================
        // • Const / Readonly
        // ===================================
        private const int DEFAULT_SKIP_STACK_FRAME_COUNT = 2;
        /// <summary>
        /// Passed to SendLog for logs that arrive through _DelegateLogCallback. The Log, LogWarning
        /// and LogError methods pass DEFAULT_SKIP_STACK_FRAME_COUNT, which is 2, instead.
        /// </summary>
        private const int DEFAULT_SKIP_STACK_FRAME_COUNT_ON_CALLBACK = 1;

        // ===================================
        // • Value
        // ===================================
        public static Action<string> delegateOnReceiveSystemMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Invoked by _DelegateOnReceiveCommand with each command string that SConsoleNetwork
        /// reports, only when a handler is set.
        /// </summary>
        public static Action<string> delegateOnReceiveCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Invoked by _DelegateOnSendLog with each LogData that SConsoleNetwork reports through its
        /// own delegateOnSendLog.
        /// </summary>
        public static Action<LogData> delegateOnSendLog
        {
            get;
            set;
        }
        /// <summary>
        /// The realtimeSinceStartup value of the last profile send. It starts at 0, so the first
        /// send waits until the clock passes one interval.
        /// </summary>
        private static float _lastSendProfileTimeS
        {
            get;
            set;
        }

        /// <summary>
        /// Each Start method assigns a new network here. While it is null, the log methods,
        /// RegistCommand, SkipStackFrameCount, ShoutDown and Update do nothing, and IsShotDown
        /// returns true.
        /// </summary>
        private static SConsoleNetwork _consoleNetwork = null;

        /// <summary>
        /// This total and _accumulateTimeS are not reset by any Start method, so the averaged frame
        /// rate carries over when the network is restarted.
        /// </summary>
        private static int _frameCount = 0;
        private static float _accumulateTimeS = 0;

        /// <summary>
        /// Set to LOCAL by StartLocal and to REMOTE by StartHost and StartClient; before any Start
        /// call it holds LOCAL.
        /// </summary>
        public static SConsoleNetworkType consoleNetworkType = SConsoleNetworkType.LOCAL;

		/// <summary>
		/// Every command registered while a network existed. _DelegateOnNetworkEvent resends the
		/// whole list on each connect event, so a peer that connects later still receives all of
		/// them.
		/// </summary>
		private static List<string> _commandList = new List<string>();

		/// <summary>
		/// Cached holder of the component whose Update calls SRemoteConsole.Update each frame.
		/// </summary>
		private static GameObject _remoteConsoleGameObject = null;


        // ===================================
        // • Initialized
        // ===================================
        /// <summary>
        /// Local로 Editor와 통신이 필요할 경우 해당 메소드를 통해 구동시킵니다.
        /// </summary>
        public static void StartLocal()
        {
            // The component must exist, because received data is processed only in
            // SRemoteConsole.Update, and only that component's Update calls it.
            _CheckRalneRiaRemoteConsoleGameObject();

            consoleNetworkType = SConsoleNetworkType.LOCAL;

            // The delegates are wired before StartLocal is called, so events the network raises
            // once it starts reach these handlers.
            _consoleNetwork = new SConsoleNetwork(SConsoleType.APPLICATION);
            _consoleNetwork.delegateOnReceiveSystemMessage = _DelegateOnReceiveSystemMessage;
            _consoleNetwork.delegateOnReceiveCommand = _DelegateOnReceiveCommand;
            _consoleNetwork.delegateOnNetwokrEvent = _DelegateOnNetworkEvent;
            _consoleNetwork.delegateOnSendLog = _DelegateOnSendLog;
            _consoleNetwork.StartLocal();
        }

        /// <summary>
        /// Remote로 통신하고자 할 경우 설정할 포트를 사용하여 호스트를 구동시킵니다.
        /// </summary>
        public static void StartHost(int connectPort_ = SConsoleNetworkUtil.DEFAULT_PORT)
        {
            _CheckRalneRiaRemoteConsoleGameObject();

            consoleNetworkType = SConsoleNetworkType.REMOTE;

            _consoleNetwork = new SConsoleNetwork(SConsoleType.APPLICATION);
            _consoleNetwork.delegateOnReceiveSystemMessage = _DelegateOnReceiveSystemMessage;
            _consoleNetwork.delegateOnReceiveCommand = _DelegateOnReceiveCommand;
            _consoleNetwork.delegateOnNetwokrEvent = _DelegateOnNetworkEvent;
            _consoleNetwork.delegateOnSendLog = _DelegateOnSendLog;
            // Besides the port (27889 by default), the host receives DEFAULT_MAX_CONNECTION, which
            // is 10.
            _consoleNetwork.StartHost(connectPort_, SConsoleNetworkUtil.DEFAULT_MAX_CONNECTION);

        }

        /// <summary>
        /// Remote로 통신하고자 할 경우 설정할 주소를 입력받아, 해당 주소로 접속클라이언트를 구동시킵니다.
        /// </summary>
        /// <param name="hostIP_">Host(Editor) IP Address</param>
        /// <param name="connectPort_">연결할 포트</param>
        public static void StartClient(string hostIP_, int connectPort_ = SConsoleNetworkUtil.DEFAULT_PORT)
        {
            _CheckRalneRiaRemoteConsoleGameObject();

            consoleNetworkType = SConsoleNetworkType.REMOTE;

            _consoleNetwork = new SConsoleNetwork(SConsoleType.APPLICATION);
            _consoleNetwork.delegateOnReceiveSystemMessage = _DelegateOnReceiveSystemMessage;
            _consoleNetwork.delegateOnReceiveCommand = _DelegateOnReceiveCommand;
            _consoleNetwork.delegateOnNetwokrEvent = _DelegateOnNetworkEvent;
            _consoleNetwork.delegateOnSendLog = _DelegateOnSendLog;
            _consoleNetwork.StartClient(hostIP_, connectPort_);
        }

        /// <summary>
        /// GameObject 싱글톤
        /// </summary>
        private static void _CheckRalneRiaRemoteConsoleGameObject()
        {
            // Unity's overloaded null comparison also treats a destroyed GameObject as null. After
            // OnApplicationQuit destroys the holder, the next Start call looks for a component
            // again or builds a new holder.
            if (null == _remoteConsoleGameObject)
            {
                // An existing component in the scene is reused, so a second holder is not created.
                RalneRiaRemoteConsoleComponent findActor = GameObject.FindObjectOfType(typeof(RalneRiaRemoteConsoleComponent)) as RalneRiaRemoteConsoleComponent;
                if (null != findActor)
                {
                    _remoteConsoleGameObject = findActor.gameObject;
                }

                if (null == _remoteConsoleGameObject)
                {
                    _remoteConsoleGameObject = new GameObject("RalneRiaRemoteConsole");
                    _remoteConsoleGameObject.AddComponent<RalneRiaRemoteConsoleComponent>();
                }

                // This runs whether the object was found or created, so the per-frame Update keeps
                // running across scene loads.
                GameObject.DontDestroyOnLoad(_remoteConsoleGameObject);
            }
        }

        /// <summary>
        /// Unity DebugLog Callback Add (Main Thread Only)
        /// </summary>
        public static void RegisterUnityDebugLogCallback()
        {
            Application.RegisterLogCallback(_DelegateLogCallback);
        }

        /// <summary>
        /// Unity DebugLog Callback Add (Thread)
        /// </summary>
        public static void RegisterUnityDebugLogCallbackThreaded()
        {
            // With this threaded variant, _DelegateLogCallback and therefore SendLog may run on
            // threads other than the main thread.
            Application.RegisterLogCallbackThreaded(_DelegateLogCallback);
        }

        /// <summary>
        /// 명령어 등록
        /// </summary>
        /// <param name="command_">명령어</param>
        public static void RegistCommand(string command_)
        {
            // A command is recorded only when a network exists. One registered before any Start
            // call is dropped and is never replayed.
            if (_consoleNetwork != null)
            {
                _consoleNetwork.SendRegistCommand(command_);
                _commandList.Add(command_);
            }
        }

        /// <summary>
        /// 해당 프레임만큼 스킵
        /// </summary>
        public static void SkipStackFrameCount(int skipFrameCount_)
        {
            if (_consoleNetwork != null)
            {
                // The cast wraps negative input; for example, -1 becomes 4294967295.
                _consoleNetwork.skipStackFrameCount = (uint)skipFrameCount_;
            }
        }

        private static void _DelegateLogCallback(string condition_, string stackTrace_, LogType type_)
        {
            if (_consoleNetwork == null)
            {
                return;
            }

            // Unity's own stack trace is forwarded with a skip count of 1 and no context object.
            _consoleNetwork.SendLog(type_, condition_, stackTrace_, DEFAULT_SKIP_STACK_FRAME_COUNT_ON_CALLBACK, null);
        }

        /// <summary>
        /// RalneRia.RemoteConsole의 모든 통신을 중지합니다.
        /// </summary>
        public static void ShoutDown()
        {
            if (_consoleNetwork != null)
            {
                // _consoleNetwork is left assigned, so IsShotDown afterwards depends on the
                // network's own IsShoutDown.
                _consoleNetwork.End();
            }
        }

        public static void Log(string logMessage_)
        {
            Log(logMessage_, null);
        }

        public static void LogWarning(string logMessage_)
        {
            LogWarning(logMessage_, null);
        }

        public static void LogError(string logMessage_)
        {
            LogError(logMessage_, null);
        }

        public static void Log(string logMessage_, UnityEngine.Object context_)
        {
            if (_consoleNetwork != null)
            {
                // The direct log methods pass an empty stack trace and a skip count of 2, along
                // with the caller's context object, which may be null.
                _consoleNetwork.SendLog(LogType.Log, logMessage_, string.Empty, DEFAULT_SKIP_STACK_FRAME_COUNT, context_);
            }
        }

        public static void LogWarning(string logMessage_, UnityEngine.Object context_)
        {
            if (_consoleNetwork != null)
            {
                _consoleNetwork.SendLog(LogType.Warning, logMessage_, string.Empty, DEFAULT_SKIP_STACK_FRAME_COUNT, context_);
            }
        }

        public static void LogError(string logMessage_, UnityEngine.Object context_)
        {
            if (_consoleNetwork != null)
            {
                _consoleNetwork.SendLog(LogType.Error, logMessage_, string.Empty, DEFAULT_SKIP_STACK_FRAME_COUNT, context_);
            }
        }

        /// <summary>
        /// 유니티 Main Thread의 Update에서 처리해야 합니다.
        /// </summary>
        public static void Update()
        {
            // An exception from profiling or from the network update is logged below, and the rest
            // of this frame's work is skipped; the next frame tries again.
            try
            {
                if (_consoleNetwork != null)
                {
                    // accumulate frame per second
                    _accumulateTimeS += 1.0f / Time.unscaledDeltaTime;
                    // Each frame adds 1 / unscaledDeltaTime, which a time scale of 0 leaves
                    // defined. For example, 1 / 0.02 adds 50.
                    // Divided by _frameCount this gives an average frame rate. Neither total is
                    // ever reset, so the average covers every frame since the network was set.
                    _frameCount++;

                    float interval = _consoleNetwork.profileRefreshIntervalTimeS;
                    interval = 10.0f; // 테스는 10으로 대체함.
                    // With interval at 10, the first send happens once realtimeSinceStartup
                    // exceeds 10, and later sends come at least 10 seconds of real time apart.
                    if (_lastSendProfileTimeS + interval < Time.realtimeSinceStartup)
                    {
                        _lastSendProfileTimeS = Time.realtimeSinceStartup;

                        // send packet : game info
                        ProfileInfoData profileInfoData = new ProfileInfoData();
                        // _frameCount has already been incremented, so it is at least 1 here.
                        // Example: frames of 0.02 s and 0.04 s add 50 + 25 = 75, which divided by
                        // 2 gives 37.5.
                        profileInfoData.framePerSecond = _accumulateTimeS / _frameCount;
                        // Profiler.usedHeapSize is a uint byte count, matching the uint field of
                        // ProfileInfoData.
                        profileInfoData.usedHeapSize = Profiler.usedHeapSize;
                        _consoleNetwork.SendProfileInfo(profileInfoData);
                    }

                    // Network 수신 데이터 처리 (Main Thread 에서 실행해야 callback 되는 대상에서 API 호출 가능 함.
                    _consoleNetwork.Update();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// SConsoleNetwork에서 수신한 SystemLogPacket을 처리합니다.
        /// </summary>
        private static void _DelegateOnReceiveSystemMessage(string stateDescription_)
        {
            if (delegateOnReceiveSystemMessage != null)
                delegateOnReceiveSystemMessage(stateDescription_);
        }

        /// <summary>
        /// SConsoleNetwork에서 수신한 CommandPacket을 처리합니다.
        /// </summary>
        private static void _DelegateOnReceiveCommand(string command_)
        {
            if (delegateOnReceiveCommand != null)
                delegateOnReceiveCommand(command_);
        }

        /// <summary>
        /// SConsoleNetwork에서 발생한 네트워크 이벤트를 처리합니다.
        /// </summary>
        private static void _DelegateOnNetworkEvent(NetworkEventType eventType_)
        {
            // Accepting a client, connecting to a server and starting local play each resend the
            // system info and then every stored command, so each new peer gets the full set.
            // DISCONNECT_SERVER and every other event do nothing here.
            switch (eventType_)
            {
                case NetworkEventType.COMPLETE_ACCEPT_CLIENT:
                case NetworkEventType.COMPLETE_CONNECT_SERVER:
                case NetworkEventType.PLAY_LOCAL:
                    if (_consoleNetwork != null)
                    {
                        // send packet
                        _consoleNetwork.SendSystemInfo();

                        foreach (string command in _commandList)
                        {
                            _consoleNetwork.SendRegistCommand(command);
                        }
                    }

                    break;

                case NetworkEventType.DISCONNECT_SERVER:
                default:
                    break;
            }
        }

        private static void _DelegateOnSendLog(LogData logData_)
        {
            if (delegateOnSendLog != null)
            {
                delegateOnSendLog(logData_);
            }
        }

        /// <summary>
        /// 네트워크 연결상태 체크
        /// </summary>
        public static bool IsShotDown()
        {
            // Returns true when no network was ever started, or when the network reports that it
            // is shut down.
            if (_consoleNetwork == null ||
                true == _consoleNetwork.IsShoutDown())
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

}
