/*
 * Holds per-connection state: an ID from a static counter that resets to zero at Int32.MaxValue, a
 * 4096-byte receive buffer, and leftover bytes that start empty.
 */
using System;
using System.Net.Sockets;

namespace RalneRia {
	internal class ClientInfoData {
		private static Int32 _instanceCount = 0;
		
		public Int32 clinetID { get; private set; }
		public Socket socket { get; set; }
		public Byte[] byteArray { get; private set; }
		public Byte[] pendingByteArray { get; set; }
		
		public ClientInfoData() : base() {
			clinetID = _instanceCount++;
			byteArray = new Byte[4096];
			pendingByteArray = new Byte[0];
			
			if ( _instanceCount >= Int32.MaxValue ) {
				_instanceCount = 0;
			}
		}
	}
}
