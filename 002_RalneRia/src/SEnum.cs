/*
 * Enumerations for connection mode, console side, socket lifecycle events and connection state.
 */
namespace RalneRia {
	public enum SConsoleNetworkType {
		REMOTE,
		LOCAL,
	}
	
	public enum SConsoleType {
		APPLICATION,
		EDITOR,
	}
	
	public enum NetworkEventType {
		START_SERVER,
		COMPLETE_ACCEPT_CLIENT,
		DISCONNECT_CLIENT,
		SHOUT_DOWN_SERVER,
		
		START_CONNECT_SERVER,
		COMPLETE_CONNECT_SERVER,
		DISCONNECT_SERVER,
		
		PLAY_LOCAL,
	}
	
	public enum NetworkStateType {
		START,
		CONNECTED,
		END,
	}
}
