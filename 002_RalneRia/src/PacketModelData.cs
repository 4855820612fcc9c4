/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * 
 * - Log / SystemInfo / Command 데이터 모델들의 Packet을 정의 합니다.
 * 
 */

using UnityEngine;


namespace RalneRia
{
	/// <summary>
    /// Pause에 대한 데이터
    /// </summary>
    public class PauseData
    {
        /// <summary>
        /// 생성자
        /// </summary>
		public PauseData()
        {
            // A new PauseData asks for a pause, with no single-frame step and not caused by an
            // error. Callers that only want to resume must clear isPause themselves.
            isPause = true;
            canStep = false;
            errorPause = false;
        }
        /// <summary>
        /// Pause 기능 사용여부
        /// </summary>
        public bool isPause
        {
            get;
            set;
        }
        /// <summary>
        /// 한 프레임 진행하기
        /// </summary>
        public bool canStep
        {
            get;
            set;
        }
        /// <summary>
        /// erorr가 발생했을시 Pause했는지
        /// </summary>
        public bool errorPause
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Preferences PacketData
    /// </summary>
    public class PreferencesData
    {
        /// <summary>
        /// 생성자
        /// </summary>
		public PreferencesData()
        {
            // Both settings stay at zero until a preferences packet is read or a caller sets them.
            profileRefreshIntervalTimeS = 0;
            skipStackFrameCount = 0;
        }
        
        /// <summary>
        /// Profile Info Refresh Interval Time(s)
        /// </summary>
        public float profileRefreshIntervalTimeS
        {
            get;
            set;
        }

        /// <summary>
        /// since 2.1
        /// </summary>
        public uint skipStackFrameCount
        {
            get;
            set;
        }
    }

    /// <summary>
	/// Profile Info POD
    /// </summary>
    public class ProfileInfoData
    {
        /// <summary>
        /// 생성자
        /// </summary>
		public ProfileInfoData()
        {
            framePerSecond = 0;
            usedHeapSize = 0;
        }

        /// <summary>
        /// FPS 정보
        /// </summary>
        public float framePerSecond
        {
            get;
            set;
        }

        /// <summary>
        /// Memory 관련 정보
        /// </summary>
        public uint usedHeapSize
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Pause PacketModel
    /// </summary>
	internal class PausePacket : AbstractPacket
    {
        /// <summary>
        /// This is created in the constructor because OnRead assigns into its properties. Without
        /// it, the first read throws a NullReferenceException.
        /// </summary>
        public PauseData data;

        /// <summary>
        /// 생성자
        /// </summary>
		public PausePacket()
        {
            data = new PauseData();
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnWrite()
        {
            // The wire layout is three bools in this order: isPause, canStep, errorPause. OnRead
            // has no field tags and reads by position, so both methods must change together.
            _WriteBool(data.isPause);
            _WriteBool(data.canStep);
            _WriteBool(data.errorPause);
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnRead()
        {
            data.isPause = _ReadBool();
            data.canStep = _ReadBool();
            data.errorPause = _ReadBool();
        }

        /// <summary>
        /// Packet Type
        /// </summary>
        /// <value>The type.</value>
		public override AbstractPacket.Type type
        {
            get
            {
                // PacketFactory maps this value back to a packet class. Every subclass must return
                // its own Type and have a matching case there.
                return Type.PAUSE;
            }
        }
    }

    /// <summary>
    /// Preferences PacketModel
    /// </summary>
	internal class PreferencesPacket : AbstractPacket
    {
        public PreferencesData data;

        /// <summary>
        /// 생성자
        /// </summary>
		public PreferencesPacket()
        {
            data = new PreferencesData();
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnWrite()
        {
            // The wire layout is a float and then a uint32. OnRead must keep this order.
            _WriteFloat(data.profileRefreshIntervalTimeS);
            _WriteUInt32(data.skipStackFrameCount);
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnRead()
        {
            data.profileRefreshIntervalTimeS = _ReadFloat();
            data.skipStackFrameCount = _ReadUInt32();
        }

        /// <summary>
        /// Packet Type
        /// </summary>
        /// <value>The type.</value>
		public override AbstractPacket.Type type
        {
            get
            {
                return Type.PREFERENCES;
            }
        }
    }

    /// <summary>
    /// 명령어 등록 패킷
    /// </summary>
	internal class RegistCommandPacket : AbstractPacket
    {
        /// <summary>
        /// 생성자
        /// </summary>
		public RegistCommandPacket()
        {
            // The command starts empty, so a packet sent without setting it carries an empty
            // string instead of null.
            command = string.Empty;
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnWrite()
        {
            _WriteString(command);
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnRead()
        {
            command = _ReadString();
        }
        
        /// <summary>
        /// 명령어 문구
        /// </summary>
        /// <value>The command.</value>
        public string command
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
                return Type.REGIST_COMMAND;
            }
        }
    }

    /// <summary>
	/// ProfileInfo PacketModel
    /// </summary>
	internal class ProfileInfoPacket : AbstractPacket
    {
        /// <summary>
        /// 생성자
        /// </summary>
		public ProfileInfoPacket()
        {
            // data must exist before OnRead, which writes into its properties.
            data = new ProfileInfoData();
            data.framePerSecond = 0;
            data.usedHeapSize = 0;
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnWrite()
        {
            // The wire layout is a float and then a uint32, the same shape as PreferencesPacket.
            // Only the Type tells the two apart.
            _WriteFloat(data.framePerSecond);
            _WriteUInt32(data.usedHeapSize);
        }

        /// <summary>
        /// Protected
        /// </summary>
		protected override void OnRead()
        {
            data.framePerSecond = _ReadFloat();
            data.usedHeapSize = _ReadUInt32();
        }

        /// <summary>
        /// Packet POD
        /// </summary>
        /// <value>The data.</value>
        public ProfileInfoData data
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
                return Type.PROFILE_INFO;
            }
        }
    }
}
