// Stand-in for the Player.IO multiplayer client and the game's match server: a plain in-process
// server, not the real service. Authenticating succeeds; rooms are held in memory; in each room the
// user's club meets a bot that never acts, and the match ends after a short game time as a goalless
// draw in which nothing is won. No match is played (no StateUpdate is sent) and nothing leaves the
// process. A test may build a Connection or hand a message in with DeliverForTest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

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
		/// <summary>Always succeeds: the stand-in's game server is in this process.</summary>
		public static void Authenticate(string gameId, string connectionId, Dictionary<string, string> authenticationArguments, string[] playerInsightSegments, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
		{
			successCallback(new Client());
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

	/// <summary>
	/// The game server's rooms, held in memory for the whole process (they outlive a client's
	/// restart). Every answer is given at once, on the caller's thread.
	/// </summary>
	public class Multiplayer
	{
		internal static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
		static int lastRoomId;

		/// <summary>The visible rooms of the type whose room data holds every criterion's value.</summary>
		public void ListRooms(string roomType, Dictionary<string, string> searchCriteria, int resultLimit, int resultOffset, Callback<RoomInfo[]> successCallback, Callback<PlayerIOError> errorCallback)
		{
			string value;
			successCallback(rooms.Values
				.Where(r => r.Visible && r.Type == roomType && (searchCriteria == null || searchCriteria.All(c => r.Data.TryGetValue(c.Key, out value) && value == c.Value)))
				.Skip(resultOffset).Take(resultLimit)
				.Select(r => new RoomInfo { Id = r.Id, RoomData = new Dictionary<string, string>(r.Data) })
				.ToArray());
		}

		/// <summary>Makes a room; the server picks its id when none is given.</summary>
		public void CreateRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData, Callback<string> successCallback, Callback<PlayerIOError> errorCallback)
		{
			string id = roomId ?? "ArenaRoom" + (++lastRoomId).ToString(CultureInfo.InvariantCulture);
			rooms[id] = new Room(id, roomType, visible, roomData);
			successCallback(id);
		}

		/// <summary>Joins a room that the server holds, else answers an "UnknownRoom" error.</summary>
		public void JoinRoom(string roomId, Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
		{
			Room room;
			if (roomId == null || !rooms.TryGetValue(roomId, out room)) {
				errorCallback(new PlayerIOError("UnknownRoom: there is no room with the id '" + roomId + "'"));
				return;
			}
			Connection connection = new Connection(room.Receive);
			connection.dispatcher = Dispatcher.Current;
			successCallback(connection);
			room.Join(connection, joinData);
		}
	}

	/// <summary>
	/// A room of the game server: the user's club plays a bot that never acts, so no state is sent
	/// and no goal is scored. The first player's join finds the opponent at once (OpponentFound,
	/// then MatchDataReady with the fixture id); a later player's join is a rejoin (ScoreSync, then
	/// RejoinedMatch); a spectator gets SpectatorReady. After SetupComplete the match runs for
	/// MatchSeconds of game time, or until CancelGame, and ends: the room is gone.
	/// </summary>
	internal class Room
	{
		const float MatchSeconds = 3f;
		// MatchResult.Draw in the game's numbering (Loss 0, Draw 1, Win 2).
		const int Draw = 1;
		static uint lastFixtureId;

		public readonly string Id;
		public readonly string Type;
		public readonly bool Visible;
		public readonly Dictionary<string, string> Data;
		readonly uint fixtureId = ++lastFixtureId;
		readonly List<Connection> spectators = new List<Connection>();
		Connection player;
		float clock = -1f;

		public Room(string id, string type, bool visible, Dictionary<string, string> data)
		{
			Id = id;
			Type = type;
			Visible = visible;
			Data = new Dictionary<string, string>(data ?? new Dictionary<string, string>());
		}

		public void Join(Connection connection, Dictionary<string, string> joinData)
		{
			string spectator;
			if (joinData != null && joinData.TryGetValue("IsSpectator", out spectator) && spectator == "1") {
				spectators.Add(connection);
				connection.Post(Message.Create("SpectatorReady", fixtureId));
			} else if (player == null) {
				player = connection;
				connection.Post(Message.Create("OpponentFound"));
				connection.Post(Message.Create("MatchDataReady", fixtureId));
			} else {
				player = connection;
				connection.Post(Message.Create("ScoreSync", 0, 0));
				connection.Post(Message.Create("RejoinedMatch", fixtureId));
			}
		}

		/// <summary>What a client sends: SetupComplete starts the clock, CancelGame ends the match;
		/// the rest (actions, taunts) the bot lets pass.</summary>
		public void Receive(Message message)
		{
			if (message.Type == "SetupComplete" && clock < 0f) {
				clock = 0f;
			} else if (message.Type == "CancelGame") {
				End();
			}
		}

		/// <summary>One frame of the match clock.</summary>
		public void Tick(float deltaTime)
		{
			if (clock >= 0f) {
				clock += deltaTime;
				if (clock >= MatchSeconds) {
					End();
				}
			}
		}

		// A goalless draw: result, game points, pack level, pack slot, cash, home and away
		// score, challenge result; nothing is won.
		void End()
		{
			if (!Multiplayer.rooms.Remove(Id)) {
				return;
			}
			if (player != null) {
				player.Post(Message.Create("MatchEnd", Draw, 0, 0, 0, 0, 0, 0, 0));
			}
			foreach (Connection spectator in spectators) {
				spectator.Post(Message.Create("MatchEndSpectator", 0, 0));
			}
		}
	}

	/// <summary>
	/// The client's side of the player loop: once a frame it runs the rooms' clocks and hands one
	/// message to its connection's OnMessage, on the player loop's thread, as the game's handlers
	/// load scenes and touch objects. One lives in each run of the player loop; connections made in
	/// an earlier run belong to a client that is gone, and get nothing more.
	/// </summary>
	internal class Dispatcher : MonoBehaviour
	{
		static Dispatcher current;
		internal readonly Queue<KeyValuePair<Connection, Message>> queue = new Queue<KeyValuePair<Connection, Message>>();

		public static Dispatcher Current
		{
			get
			{
				if (current == null) {
					GameObject go = new GameObject("PlayerIO connections");
					DontDestroyOnLoad(go);
					current = go.AddComponent<Dispatcher>();
				}
				return current;
			}
		}

		void Update()
		{
			foreach (Room room in Multiplayer.rooms.Values.ToArray()) {
				room.Tick(Time.deltaTime);
			}
			// One message a frame: one that throws is logged by the player loop and the next still
			// comes.
			if (queue.Count > 0) {
				KeyValuePair<Connection, Message> next = queue.Dequeue();
				next.Key.DeliverForTest(next.Value);
			}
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
	/// A connection to a room. What the game sends goes to the handler given when it was made; what
	/// the room sends waits for the player loop (Post). Disconnect raises OnDisconnect once.
	/// </summary>
	public class Connection
	{
		private readonly Action<Message> sent;
		private bool connected = true;
		internal Dispatcher dispatcher;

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

		// A message from the room, handed on in a later frame while its client runs.
		internal void Post(Message message)
		{
			if (dispatcher != null) {
				dispatcher.queue.Enqueue(new KeyValuePair<Connection, Message>(this, message));
			}
		}

		/// <summary>Hands the game a message at once, as the server's messages are handed on (a
		/// test may call it too).</summary>
		public void DeliverForTest(Message message)
		{
			if (connected && OnMessage != null) {
				OnMessage(this, message);
			}
		}
	}
}
