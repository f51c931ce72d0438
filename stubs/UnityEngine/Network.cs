// Stand-in for Unity's legacy Network class: the host engine is not on this machine; only what the game calls.
// No connection is ever made.

namespace UnityEngine
{
	public enum NetworkConnectionError
	{
		NoError = 0,
		ConnectionFailed = 15,
	}

	public struct NetworkPlayer
	{
		/// <summary>Empty: there is no connection to learn an address from.</summary>
		public string externalIP { get { return ""; } }
	}

	public static class Network
	{
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }

		public static NetworkConnectionError Connect(string GUID) { return NetworkConnectionError.ConnectionFailed; }

		public static void Disconnect() { }
	}
}
