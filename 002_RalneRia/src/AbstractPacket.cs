/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * 
 * - 모든 Packet의 기반 클래스
 * - [Int32 Type][Int32 packetSize][Body] 순서로 기록합니다.
 * 
 */

using System;
using System.IO;
using System.Text;


namespace RalneRia
{
    /// <summary>
    /// 모든 PacketModel의 기반 클래스
    /// </summary>
    internal abstract class AbstractPacket
    {
        /// <summary>
        /// Packet 종류. 수신측은 BitConverter.ToInt32(bytes, 0)으로 읽습니다.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// The members' order sets the numbers written on the wire, because Write stores
            /// (int)type: LOG is 0, SYSTEM_LOG 1, up to PAUSE at 7. Inserting or reordering a
            /// member changes the number that every receiver reads.
            /// </summary>
            LOG,
            SYSTEM_LOG,
            COMMAND,
            SYSTEM_INFO,
            REGIST_COMMAND,
            PROFILE_INFO,
            PREFERENCES,
            PAUSE,
        }

        /// <summary>
        /// Type과 packetSize, 두 Int32
        /// </summary>
        private const int HEADER_SIZE = 8;

        /// <summary>
        /// These exist only while Write runs and are set back to null after it, so the _Write
        /// helpers work only when called from OnWrite.
        /// </summary>
        private MemoryStream _writeStream;
        private BinaryWriter _writer;
        /// <summary>
        /// Cursor into _byteArrayBuffer: Read sets it to HEADER_SIZE and each _Read helper moves it
        /// past the value it reads.
        /// </summary>
        private int _readPosition;

        /// <summary>
        /// 기록된 Packet 전체 (Header 포함)
        /// </summary>
        public byte[] _byteArrayBuffer
        {
            get;
            private set;
        }

        /// <summary>
        /// _byteArrayBuffer 중 이 Packet의 byte 수
        /// </summary>
        public int packetSize
        {
            get;
            private set;
        }

        public abstract Type type
        {
            get;
        }

        protected abstract void OnWrite();

        protected abstract void OnRead();

        /// <summary>
        /// Header와 Body를 새 버퍼에 기록합니다.
        /// </summary>
        public void Write()
        {
            _writeStream = new MemoryStream();
            _writer = new BinaryWriter(_writeStream, Encoding.UTF8);
            _writer.Write((int)type);
            // Writes 0 in place of packetSize, because the size is known only once OnWrite has
            // added the body.
            _writer.Write(0);
            OnWrite();
            // Flush so the stream holds every byte before ToArray copies it.
            _writer.Flush();

            _byteArrayBuffer = _writeStream.ToArray();
            packetSize = _byteArrayBuffer.Length;
            // Overwrites bytes 4 to 7 with the total length, header included; a body of one Int32
            // gives 8 + 4 = 12.
            BitConverter.GetBytes(packetSize).CopyTo(_byteArrayBuffer, 4);

            _writer = null;
            _writeStream = null;
        }

        /// <summary>
        /// Body의 처음부터 필드를 읽습니다.
        /// </summary>
        public void Read()
        {
            // The body starts right after the 8-byte header. Read needs _byteArrayBuffer filled
            // first by CopyFrom or Write.
            _readPosition = HEADER_SIZE;
            OnRead();
        }

        /// <summary>
        /// 받은 byte 배열에서 Header가 기록한 크기만큼 복사합니다.
        /// </summary>
        public void CopyFrom(byte[] byteArray_)
        {
            // Trusts the size in the header: byteArray_ must hold at least that many bytes, and
            // any bytes after them are left out.
            packetSize = BitConverter.ToInt32(byteArray_, 4);
            _byteArrayBuffer = new byte[packetSize];
            Array.Copy(byteArray_, _byteArrayBuffer, packetSize);
        }

        /// <summary>
        /// 앞서 남은 byte에 이번에 수신한 byte를 이어, 완성된 Packet마다 onPacket_을 부르고 남은 byte를 돌려줍니다.
        /// TCP는 Packet 경계를 지키지 않으므로, 한 번의 수신에 여러 Packet이나 Packet의 일부가 옵니다.
        /// </summary>
        public static byte[] SplitPackets(byte[] pendingByteArray_, byte[] receiveByteArray_, int receiveSize_, Action<byte[]> onPacket_)
        {
            byte[] byteArray = new byte[pendingByteArray_.Length + receiveSize_];
            Array.Copy(pendingByteArray_, byteArray, pendingByteArray_.Length);
            // Only the first receiveSize_ bytes of the receive buffer count; they follow the bytes
            // left over from earlier calls.
            Array.Copy(receiveByteArray_, 0, byteArray, pendingByteArray_.Length, receiveSize_);

            int offset = 0;
            while (byteArray.Length - offset >= HEADER_SIZE)
            {
                int size = BitConverter.ToInt32(byteArray, offset + 4);
                // A size below the header length stops the loop, since adding it to offset would
                // not pass the header. A packet not yet fully received waits for later bytes. For
                // example, 20 bytes holding a 12-byte packet and the first 8 bytes of a 16-byte
                // one: the 12 bytes go to onPacket_, then 16 > 8 stops the loop and 8 bytes are
                // returned.
                if (size < HEADER_SIZE || byteArray.Length - offset < size)
                {
                    break;
                }
                byte[] packetByteArray = new byte[size];
                // Each packet gets its own array, so onPacket_ may keep it.
                Array.Copy(byteArray, offset, packetByteArray, 0, size);
                onPacket_(packetByteArray);
                offset += size;
            }

            // The caller passes this back as pendingByteArray_ with the next receive. It is an
            // empty array when every byte was used.
            byte[] restByteArray = new byte[byteArray.Length - offset];
            Array.Copy(byteArray, offset, restByteArray, 0, restByteArray.Length);
            return restByteArray;
        }

        protected void _WriteInt32(int value_)
        {
            _writer.Write(value_);
        }

        protected int _ReadInt32()
        {
            // OnRead must read the fields in the same order and with the same types that OnWrite
            // wrote them.
            int value = BitConverter.ToInt32(_byteArrayBuffer, _readPosition);
            _readPosition += sizeof(int);
            return value;
        }

        protected void _WriteUInt32(uint value_)
        {
            _writer.Write(value_);
        }

        protected uint _ReadUInt32()
        {
            uint value = BitConverter.ToUInt32(_byteArrayBuffer, _readPosition);
            _readPosition += sizeof(uint);
            return value;
        }

        protected void _WriteFloat(float value_)
        {
            _writer.Write(value_);
        }

        protected float _ReadFloat()
        {
            float value = BitConverter.ToSingle(_byteArrayBuffer, _readPosition);
            _readPosition += sizeof(float);
            return value;
        }

        protected void _WriteBool(bool value_)
        {
            _writer.Write(value_);
        }

        protected bool _ReadBool()
        {
            // BinaryWriter writes a bool as one byte, matching sizeof(bool).
            bool value = BitConverter.ToBoolean(_byteArrayBuffer, _readPosition);
            _readPosition += sizeof(bool);
            return value;
        }

        /// <summary>
        /// Int32 byte 길이 + UTF8
        /// </summary>
        protected void _WriteString(string value_)
        {
            // A null string is written as an empty one, so it reads back as "". The prefix counts
            // bytes, not characters.
            byte[] bytes = Encoding.UTF8.GetBytes(value_ ?? string.Empty);
            _writer.Write(bytes.Length);
            _writer.Write(bytes);
        }

        protected string _ReadString()
        {
            int length = _ReadInt32();
            string value = Encoding.UTF8.GetString(_byteArrayBuffer, _readPosition, length);
            _readPosition += length;
            return value;
        }
    }
}
