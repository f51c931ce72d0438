// Stand-in for the game's backend server, which is not rebuilt here. It answers the client's URLs
// (api.matchday.example/endpoint.php, game.example/game-ajax.php, .../sma-glog.php and the image
// URLs its data names) once the host maps their hosts to http://127.0.0.1:PORT/. It holds one club
// in memory, seeded from seed.json; write actions apply their plain effect to that state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace Backend
{
	public sealed partial class BackendServer
	{
		// A 1x1 grey PNG, the placeholder for every image URL.
		static readonly byte[] PlaceholderPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNoaGgAAAMEAYFL09IQAAAAAElFTkSuQmCC");

		HttpListener listener;
		Thread thread;
		Random random;

		public int Port { get; private set; }

		/// <summary>The whole in-memory state: the seed's sections plus "customers" and "sessions" (session id -> CustomerID). Lock SyncRoot while touching it.</summary>
		public JsonObject State { get; private set; }

		public object SyncRoot { get; } = new object();

		public JsonObject Club => (JsonObject)State["gameData"]["clubData"];

		/// <summary>The postaction of every form post answered, in order (the server's access log). Lock SyncRoot while reading it.</summary>
		public List<string> Actions { get; } = new List<string>();

		JsonObject Game => (JsonObject)State["gameData"];
		JsonObject Config => (JsonObject)State["configData"];
		JsonObject Rules => (JsonObject)State["rules"];
		JsonArray Squad => (JsonArray)Game["playerData"];
		JsonObject Sessions => (JsonObject)State["sessions"];

		/// <summary>Starts serving on http://127.0.0.1:port/ (port 0 picks a free one). seedPath defaults to the seed.json next to this assembly.</summary>
		public static BackendServer Start(int port, string seedPath = null)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			BackendServer server = new BackendServer();
			server.Load(seedPath ?? Path.Combine(Path.GetDirectoryName(typeof(BackendServer).Assembly.Location), "seed.json"));
			server.Port = port;
			server.listener = new HttpListener();
			server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server.listener.Start();
			server.thread = new Thread(server.Serve) { IsBackground = true, Name = "BackendServer" };
			server.thread.Start();
			return server;
		}

		public void Stop()
		{
			listener.Close();
			thread.Join(2000);
		}

		void Load(string seedPath)
		{
			State = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
			// Squad and opponent entries name a pool player and only the fields that differ from it.
			foreach (JsonArray list in new[] { Squad, (JsonArray)State["opponent"]["playerData"] })
			{
				for (int i = 0; i < list.Count; i++)
				{
					JsonObject full = PoolPlayer(I(list[i]["playerDataID"])).DeepClone().AsObject();
					foreach (KeyValuePair<string, JsonNode> field in list[i].AsObject())
					{
						full[field.Key] = field.Value?.DeepClone();
					}
					list[i] = full;
				}
			}
			Club["numPlayers"] = Squad.Count;
			// Clan message ids keep counting up, so a removed message's id is never given again (a saved state keeps its counter).
			State["nextClanMessageID"] = Math.Max(I(State["nextClanMessageID"]), 1 + ((JsonArray)State["clans"]).SelectMany(c => (JsonArray)c["clanMessages"]).Select(m => I(m["clanMessageID"])).DefaultIfEmpty(0).Max());
			// The config token names this config's version (a saved state's old token left out).
			Config.Remove("configTok");
			Config["configTok"] = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Config.ToJsonString()))).Substring(0, 16).ToLowerInvariant();
			random = new Random(I(Rules["randomSeed"]));
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception) when (!listener.IsListening)
				{
					return;
				}
				catch (HttpListenerException)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ =>
				{
					try
					{
						Handle(context);
					}
					catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException)
					{
						// The server was stopped or the client went away while answering.
					}
				});
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			byte[] body = new byte[0];
			string path = request.Url.AbsolutePath;
			try
			{
				if (path.EndsWith("/endpoint.php"))
				{
					Dictionary<string, string> form = ReadForm(request);
					JsonObject answer;
					lock (SyncRoot)
					{
						answer = Ajax(form);
						Actions.Add(Get(form, "postaction"));
					}
					body = Encoding.UTF8.GetBytes(answer.ToJsonString());
					response.ContentType = "application/json; charset=utf-8";
				}
				else if (path.EndsWith("/game-ajax.php"))
				{
					// Push registration: remembered per device, answered with an empty body.
					Dictionary<string, string> form = ReadForm(request);
					lock (SyncRoot)
					{
						if (State["pushRegistrations"] == null)
						{
							State["pushRegistrations"] = new JsonObject();
						}
						State["pushRegistrations"][Get(form, "pushdeviceid")] = new JsonObject { ["provider"] = Get(form, "pushprovidername"), ["registrationId"] = Get(form, "pushregistrationid") };
					}
				}
				else if (path.EndsWith("/sma-glog.php"))
				{
					// Ghost login: an empty answer, which the client treats as no account to switch to.
				}
				else if (request.HttpMethod == "GET")
				{
					body = PlaceholderPng;
					response.ContentType = "image/png";
				}
				else
				{
					response.StatusCode = 404;
				}
			}
			catch (Exception e)
			{
				response.StatusCode = 500;
				body = Encoding.UTF8.GetBytes(e.Message);
			}
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		/// <summary>Reads a form post, url-encoded or multipart, as WWWForm sends it.</summary>
		static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			string type = request.ContentType ?? string.Empty;
			int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (b >= 0)
			{
				string boundary = "--" + type.Substring(b + 9).Split(';')[0].Trim('"');
				foreach (string part in body.Split(boundary))
				{
					int head = part.IndexOf("\r\n\r\n");
					int name = part.IndexOf("name=");
					if (head < 0 || name < 0 || name > head)
					{
						continue;
					}
					string key = part.Substring(name + 5, head - name - 5).Split(';', '\r')[0].Trim('"');
					string value = part.Substring(head + 4);
					form[key] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
				}
			}
			else
			{
				foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
			}
			return form;
		}

		/// <summary>
		/// While the state names "MaintenanceMode", or a "RequiredVersion" other than the posted
		/// version, every post is answered with that field alone and its action is not applied.
		/// Sign-in actions open a session; every other action needs a known session id. The answer
		/// carries SessionID, except for an unknown session, whose answer lacks it so that the client
		/// drops its stored session and signs in again.
		/// </summary>
		JsonObject Ajax(Dictionary<string, string> form)
		{
			string action = Get(form, "postaction");
			if (State["MaintenanceMode"] != null)
			{
				return new JsonObject { ["MaintenanceMode"] = State["MaintenanceMode"].DeepClone() };
			}
			if (State["RequiredVersion"] != null && Get(form, "version") != (string)State["RequiredVersion"])
			{
				return new JsonObject { ["RequiredVersion"] = State["RequiredVersion"].DeepClone() };
			}
			string sessionId;
			JsonObject customer;
			if (action == "getguest" || action == "getuser")
			{
				customer = SignIn(form, action == "getuser");
				sessionId = Guid.NewGuid().ToString("N");
				Sessions[sessionId] = I(customer["CustomerID"]);
			}
			else
			{
				sessionId = Get(form, "sessionid");
				customer = Sessions[sessionId] == null ? null : Customer(I(Sessions[sessionId]));
				if (customer == null)
				{
					return new JsonObject { ["success"] = 0 };
				}
			}
			JsonObject answer = Answer(action, form, customer) ?? new JsonObject { ["success"] = 0 };
			answer["SessionID"] = sessionId;
			return answer;
		}

		JsonObject SignIn(Dictionary<string, string> form, bool platformAccount)
		{
			string platformId = Get(form, "platformid");
			JsonObject customer = ((JsonArray)State["customers"]).Select(c => c.AsObject()).FirstOrDefault(c => (string)c["PlatformUserID"] == platformId);
			if (customer == null)
			{
				customer = new JsonObject
				{
					["CustomerID"] = I(State["nextCustomerID"]),
					["PlatformUserID"] = platformId,
					["PlatformUserName"] = "Guest",
					["Language"] = Get(form, "lang"),
					["Registered"] = 0,
				};
				State["nextCustomerID"] = I(State["nextCustomerID"]) + 1;
				((JsonArray)State["customers"]).Add(customer);
			}
			if (platformAccount)
			{
				customer["PlatformUserName"] = Get(form, "platformuser");
				customer["Registered"] = 1;
			}
			return customer;
		}

		JsonObject Customer(int customerId)
		{
			return ((JsonArray)State["customers"]).Select(c => c.AsObject()).FirstOrDefault(c => I(c["CustomerID"]) == customerId);
		}

		// --- small helpers over the JSON state ---

		static int I(JsonNode node)
		{
			return node == null ? 0 : node.GetValue<int>();
		}

		static string Get(Dictionary<string, string> form, string key)
		{
			string value;
			return form.TryGetValue(key, out value) ? value : string.Empty;
		}

		static int GetInt(Dictionary<string, string> form, string key)
		{
			int value;
			return int.TryParse(Get(form, key), out value) ? value : 0;
		}

		static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		JsonObject PoolPlayer(int id)
		{
			return ((JsonArray)State["playerPool"]).Select(p => p.AsObject()).FirstOrDefault(p => I(p["playerDataID"]) == id);
		}

		JsonObject SquadPlayer(int id)
		{
			return Squad.Select(p => p.AsObject()).FirstOrDefault(p => I(p["playerDataID"]) == id);
		}

		JsonArray SquadIds()
		{
			return new JsonArray(Squad.Select(p => (JsonNode)I(p["playerDataID"])).ToArray());
		}

		/// <summary>Card type from the config's two rating boundaries: 0 good, 1 superb, 2 elite.</summary>
		int Tier(JsonNode player)
		{
			JsonNode bounds = Config["configCardBoundaries"];
			int rating = I(player["rating"]);
			return rating < I(bounds[0]) ? 0 : rating < I(bounds[1]) ? 1 : 2;
		}

		JsonObject Upgrades(JsonNode player)
		{
			return (JsonObject)Config["configPlayerUpgrades"][Tier(player)];
		}

		/// <summary>The arena reached with the club's trophies (at least 1), by the config's arena points.</summary>
		int Arena()
		{
			JsonArray points = (JsonArray)Config["configPackData"][0]["arenaData"];
			int gamePoints = I(Club["gamePoints"]);
			return Math.Max(1, Math.Min(8, points.Take(8).Count(p => gamePoints >= I(p))));
		}

		int PackValue(int packLevel, string key, int arena)
		{
			return I(Config["configPackData"][packLevel - 1][key][arena - 1]);
		}

		void Add(JsonObject target, string key, int amount)
		{
			target[key] = I(target[key]) + amount;
		}

		JsonObject NewSquadPlayer(int id, int cards)
		{
			JsonObject player = PoolPlayer(id).DeepClone().AsObject();
			player["level"] = 1;
			player["levelProgress"] = cards - 1;
			player["levelRating"] = I(player["rating"]) - 2 * (((JsonArray)Upgrades(player)["requiredCards"]).Count - 1);
			player["newPlayer"] = 1;
			Squad.Add(player);
			Club["numPlayers"] = Squad.Count;
			return player;
		}

		JsonObject SlotData()
		{
			JsonObject slots = new JsonObject();
			foreach (string key in new[] { "playerRequestTime", "freePackDate", "goalPackDate", "goalPackLevel" })
			{
				slots[key] = Club[key].DeepClone();
			}
			for (int slot = 1; slot <= 4; slot++)
			{
				foreach (string field in new[] { "Date", "Level", "Arena" })
				{
					slots["slot" + slot + "Pack" + field] = Club["slot" + slot + "Pack" + field].DeepClone();
				}
			}
			return slots;
		}

		/// <summary>The transfer list of the current period: one pool player of each card type, rotating each period.</summary>
		JsonArray TransferList()
		{
			int period = I(Rules["transferPeriod"]);
			int index = Now / period;
			JsonArray list = new JsonArray();
			for (int tier = 0; tier < 3; tier++)
			{
				List<JsonNode> candidates = ((JsonArray)State["playerPool"]).Where(p => Tier(p) == tier).ToList();
				if (candidates.Count > 0)
				{
					JsonObject entry = candidates[index % candidates.Count].DeepClone().AsObject();
					entry["TransferTime"] = (index + 1) * period;
					list.Add(entry);
				}
			}
			return list;
		}

		/// <summary>GameData as the client keeps it: the stored club state plus the lists worked out from it.</summary>
		JsonObject FullGameData(JsonObject customer)
		{
			JsonObject game = Game.DeepClone().AsObject();
			JsonObject pack = DataPack(I(Game["dataPackID"]));
			game["playerDataIDs"] = SquadIds();
			game["transferData"] = TransferList();
			game["clanData"] = ClanView(I(Club["clanID"]));
			game["bestSuitedClans"] = BestSuitedClans();
			game["dataPackData"] = pack["pack"].DeepClone();
			game["dataPackName"] = pack["Name"].DeepClone();
			game["dataPackVote"] = PackVote(pack, customer);
			game["dataPackRating"] = PackRating(pack);
			game["serverTime"] = Now;
			return game;
		}

		/// <summary>Manager points past the config's next-level XP move the club up a level.</summary>
		void SettleManagerLevel()
		{
			JsonArray xpNext = (JsonArray)Config["configManagerLevel"]["xpNextLevel"];
			int level = I(Club["level"]);
			while (level < xpNext.Count && I(xpNext[level]) > 0 && I(Club["managerPoints"]) >= I(xpNext[level]))
			{
				Add(Club, "managerPoints", -I(xpNext[level]));
				level++;
				Club["level"] = level;
			}
		}
	}
}
