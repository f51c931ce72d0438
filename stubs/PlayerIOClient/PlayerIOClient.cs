// Stand-in for the Player.IO multiplayer client. No server is configured yet, so authenticating
// (and any room call) reports an error, as the real client does when the service can't be
// reached. Message and Connection can be built by a test (or a later server) to hand messages in.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PlayerIOClient
{
	public delegate void Callback<T>(T value);
	public delegate void MessageReceivedEventHandler(object sender, Message e);
	public delegate void DisconnectEventHandler(object sender, string message);

	public class PlayerIOError
	{
		public PlayerIOError(string message)
		{
			Message = message;
		}

		public string Message { get; private set; }

		public override string ToString()
		{
			return Message;
		}
	}

	public static class PlayerIO
	{
		internal const string NoServerMessage = "Unable to connect to the Player.IO service: no server is configured";

		public static void Authenticate(string gameId, string connectionId, Dictionary<string, string> authenticationArguments, string[] playerInsightSegments, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
		{
			Fail(errorCallback);
		}

		internal static void Fail(Callback<PlayerIOError> errorCallback)
		{
			if (errorCallback != null) {
				errorCallback(new PlayerIOError(NoServerMessage));
			}
		}
	}

	public class Client
	{
		public Client()
		{
			Multiplayer = new Multiplayer();
		}

		public Multiplayer Multiplayer { get; private set; }
	}

	public class Multiplayer
	{
		public void ListRooms(string roomType, Dictionary<string, string> searchCriteria, int resultLimit, int resultOffset, Callback<RoomInfo[]> successCallback, Callback<PlayerIOError> errorCallback)
		{
			PlayerIO.Fail(errorCallback);
		}

		public void CreateRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData, Callback<string> successCallback, Callback<PlayerIOError> errorCallback)
		{
			PlayerIO.Fail(errorCallback);
		}

		public void JoinRoom(string roomId, Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
		{
			PlayerIO.Fail(errorCallback);
		}
	}

	public class RoomInfo
	{
		public string Id { get; set; }
		public Dictionary<string, string> RoomData { get; set; }
	}

	/// <summary>
	/// A message: its type and its values in order. The getters read the value at an index,
	/// converted to the type asked for.
	/// </summary>
	public class Message
	{
		private readonly object[] values;

		private Message(string type, object[] values)
		{
			Type = type;
			this.values = values;
		}

		public static Message Create(string type, params object[] parameters)
		{
			return new Message(type, parameters ?? new object[0]);
		}

		public string Type { get; private set; }

		public int GetInt(uint index)
		{
			return Convert.ToInt32(values[index], CultureInfo.InvariantCulture);
		}

		public uint GetUnsignedInteger(uint index)
		{
			return Convert.ToUInt32(values[index], CultureInfo.InvariantCulture);
		}

		public bool GetBoolean(uint index)
		{
			return Convert.ToBoolean(values[index], CultureInfo.InvariantCulture);
		}

		public float GetFloat(uint index)
		{
			return Convert.ToSingle(values[index], CultureInfo.InvariantCulture);
		}

		public string GetString(uint index)
		{
			return Convert.ToString(values[index], CultureInfo.InvariantCulture);
		}

		public byte[] GetByteArray(uint index)
		{
			return (byte[])values[index];
		}
	}

	/// <summary>
	/// A connection to a room. What the game sends goes to the handler given when it was made; a
	/// test hands messages in with DeliverForTest. Disconnect raises OnDisconnect once.
	/// </summary>
	public class Connection
	{
		private readonly Action<Message> sent;
		private bool connected = true;

		public Connection(Action<Message> sent)
		{
			this.sent = sent;
		}

		public event MessageReceivedEventHandler OnMessage;
		public event DisconnectEventHandler OnDisconnect;

		public void Send(string type, params object[] parameters)
		{
			if (connected && sent != null) {
				sent(Message.Create(type, parameters));
			}
		}

		public void Disconnect()
		{
			if (!connected) {
				return;
			}
			connected = false;
			if (OnDisconnect != null) {
				OnDisconnect(this, "Disconnected by the client");
			}
		}

		/// <summary>Test only: hands the game a message as if the server had sent it.</summary>
		public void DeliverForTest(Message message)
		{
			if (connected && OnMessage != null) {
				OnMessage(this, message);
			}
		}
	}
}
