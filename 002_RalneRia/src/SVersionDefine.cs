/*
 * Constants for free-version limits: the command send cap and a profile refresh interval in
 * seconds.
 */
using System;

namespace RalneRia {
	public class SVersionDefine {
		public const String DESC_LIMIT_FREEVERSION		= "LimitOnFreeVersion";
		public const Int32 SEND_COMMAND_MAX				= 2;

		public const Single PROFILE_REFRESH_INTERVAL_TIME_S	= 10.0f;
	}
}
