// The start program: it does Unity's part and no more. It starts the backend stand-in, maps the
// hosts that the game names to it, gives the game its own PlayerPrefs folder, builds the non-visual
// root objects of the first scene ("GeneratedMenu") that the code finds by name, as a scene load
// would, and runs the player loop for a bounded time; the game's log goes to standard output. The
// canvases and screens are art and layout that the scenes hold and are not built: where the code
// reaches for them, Find returns null and the exception is logged, as in Unity.
//
//   dotnet run --project host -- [--seconds N] [--port P] [--prefs DIR] [--quiet]
//   --seconds  game time to run (default 5)
//   --port     the backend's port (else env BACKEND_PORT; default 0, a free port)
//   --prefs    the PlayerPrefs folder, reused between runs (else env UNITY_PLAYERPREFS_DIR; default
//              <temp>/matchday-host-prefs). The backend keeps its state there too (backend-state.json),
//              so a second run finds the session it gave, as a real server would.
//   --quiet    leaves the game's debug log (Util.DebugLog) off, as in a release build
// The exit code is 0 only when the club data was loaded into GameManager.gameData.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Backend;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
	// AjaxRequest.cs, PushNotifications.cs and GhostLogin.cs; the image hosts come from the backend's data.
	static readonly string[] CodeHosts = { "api.matchday.example", "game.example", "fixes.game-backend.example" };

	public static int Main(string[] args)
	{
		float seconds = float.Parse(Option(args, "--seconds", null, "5"), CultureInfo.InvariantCulture);
		int port = int.Parse(Option(args, "--port", "BACKEND_PORT", "0"), CultureInfo.InvariantCulture);
		string prefs = Path.GetFullPath(Option(args, "--prefs", "UNITY_PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "matchday-host-prefs")));
		Util.debugLog = Array.IndexOf(args, "--quiet") < 0;

		Directory.CreateDirectory(prefs);
		string statePath = Path.Combine(prefs, "backend-state.json");
		BackendServer server = BackendServer.Start(port, File.Exists(statePath) ? statePath : null);
		MapHosts(server);
		PlayerPrefs.Folder = prefs;
		Console.WriteLine("host: backend on http://127.0.0.1:" + server.Port + "/, PlayerPrefs in " + prefs + ", running " + seconds.ToString(CultureInfo.InvariantCulture) + " s");

		LoadMenuScene();
		PlayerLoop.Run(seconds, 1f / 30f);

		lock (server.SyncRoot)
		{
			File.WriteAllText(statePath, server.State.ToJsonString());
		}
		server.Stop();

		GameData data = GameManager.instance == null ? null : GameManager.instance.gameData;
		if (data == null || data.clubData == null)
		{
			Console.WriteLine("host: the club data was not loaded (GameManager.gameData is empty)");
			return 1;
		}
		Console.WriteLine("host: club data loaded: " + data.clubData.clubName + ", cash " + data.clubData.cash + ", credits " + data.clubData.credits + ", players " + data.playerData.Length);
		return 0;
	}

	/// <summary>Maps the hosts that the code and the backend's data name to the backend.</summary>
	public static void MapHosts(BackendServer server)
	{
		string address = "http://127.0.0.1:" + server.Port;
		foreach (string host in CodeHosts)
		{
			WWW.HostMap[host] = address;
		}
		lock (server.SyncRoot)
		{
			foreach (Match url in Regex.Matches(server.State.ToJsonString(), "https?://([^/\"]+)"))
			{
				WWW.HostMap[url.Groups[1].Value] = address;
			}
		}
	}

	/// <summary>Loads the first scene, "GeneratedMenu", at the end of the next frame; it and any
	/// reload of it get the scene's non-visual roots.</summary>
	public static void LoadMenuScene()
	{
		PlayerLoop.SceneBuilder = scene => {
			if (scene == "GeneratedMenu")
			{
				BuildMenuRoots();
			}
		};
		SceneManager.LoadScene("GeneratedMenu");
	}

	// Each root is built inactive and switched on at the end, so that every Awake sees its
	// siblings, as after a scene load.
	static void BuildMenuRoots()
	{
		// The scene makes the GameManager only when none is kept from an earlier load.
		if (GameObject.Find("GameManager") == null)
		{
			GameObject gameManager = Inactive("GameManager", null);
			gameManager.AddComponent<GameManager>();
			gameManager.AddComponent<Tactics>();
			GameObject clan = Inactive("Clan", gameManager);
			clan.AddComponent<Clan>();
			clan.AddComponent<AjaxRequest>();
			Inactive("NotificationManager", gameManager).AddComponent<PushNotifications>();
			GameObject audio = Inactive("AudioPlayer", gameManager);
			audio.AddComponent<AudioSource>();
			audio.AddComponent<AudioSource>();
			audio.AddComponent<AudioSource>();
			audio.AddComponent<MatchAudioController>();
			GameObject globals = Inactive("MenuGlobals", gameManager);
			globals.AddComponent<ClanImageController>();
			globals.AddComponent<CountryFlagImageController>();
			globals.AddComponent<PlayerCardImageController>();
			globals.AddComponent<PlayerDropDownController>();
			globals.AddComponent<PowerCardDropDownController>();
			globals.AddComponent<PowerCardImageController>();
			globals.AddComponent<PlayerAbilityImageController>();
			Inactive("TouchInput", gameManager).AddComponent<MobileInput>();
			gameManager.SetActive(true);
		}
		GameObject startup = Inactive("Startup", null);
		startup.AddComponent<Translation>();
		startup.SetActive(true);
		// Kept across loads by its own Awake, which destroys a later copy.
		GameObject multiplayer = Inactive("Multiplayer", null);
		multiplayer.AddComponent<PlayerIOMultiplayer>();
		multiplayer.SetActive(true);
	}

	// A root, made inactive, or a child of one.
	static GameObject Inactive(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if (parent == null)
		{
			go.SetActive(false);
		}
		else
		{
			go.transform.SetParent(parent.transform);
		}
		return go;
	}

	static string Option(string[] args, string name, string envName, string fallback)
	{
		int i = Array.IndexOf(args, name);
		if (i >= 0 && i + 1 < args.Length)
		{
			return args[i + 1];
		}
		string env = envName == null ? null : Environment.GetEnvironmentVariable(envName);
		return string.IsNullOrEmpty(env) ? fallback : env;
	}
}
