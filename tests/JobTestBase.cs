using System;
using System.Collections;
using System.Linq;
using System.Text.Json.Nodes;
using Backend;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A job's test: the start program's scene against the backend stand-in, run until the club data
/// is loaded, as after a launch on a new device.
/// </summary>
public abstract class JobTestBase : UnityTestBase
{
	protected readonly BackendServer server = BackendServer.Start(0);
	protected readonly GameManager gm;

	protected JobTestBase()
	{
		Host.MapHosts(server);
		Host.LoadMenuScene();
		Assert.True(StepUntil(() => GameManager.instance != null && GameManager.instance.gameData != null && GameManager.instance.gameData.clubData != null));
		gm = GameManager.instance;
		// Sound off, and the audio controller that the menu drawing (scene art) would hand on.
		PlayerPrefs.SetInt("Sfx", 0);
		gm.mac = GameObject.Find("AudioPlayer").GetComponent<MatchAudioController>();
		// The start chain's own posts (challenges, achievements...) come in before the job's.
		StepFor(0.5f);
	}

	public override void Dispose()
	{
		server.Stop();
		base.Dispose();
	}

	protected GameData data { get { return gm.gameData; } }

	/// <summary>The club's player.</summary>
	protected PlayerData Player(int id)
	{
		return data.playerData.First(p => p.playerDataID == id);
	}

	/// <summary>A value read from the backend's state under its lock.</summary>
	protected T Backend<T>(Func<BackendServer, T> read)
	{
		lock (server.SyncRoot)
		{
			return read(server);
		}
	}

	/// <summary>How many times the backend has answered this postaction.</summary>
	protected int Posts(string action)
	{
		return Backend(s => s.Actions.Count(a => a == action));
	}

	/// <summary>Runs the job, then the player loop until the condition holds.</summary>
	protected void Run(Action job, Func<bool> done)
	{
		job();
		Assert.True(StepUntil(done));
	}

	/// <summary>Runs the job and the player loop a while: it posted nothing.</summary>
	protected void PostsNothing(Action job)
	{
		int before = Backend(s => s.Actions.Count);
		job();
		StepFor(0.5f);
		Assert.Equal(before, Backend(s => s.Actions.Count));
	}

	/// <summary>Runs frames for about this much real time.</summary>
	protected static void StepFor(float seconds)
	{
		var watch = System.Diagnostics.Stopwatch.StartNew();
		StepUntil(() => watch.Elapsed.TotalSeconds > seconds, seconds + 1f);
	}

	/// <summary>A plain scene object standing in for art that the code finds by name, with whichever
	/// widget the code looks up on it: Image, Text, Button, InputField, Animator, CanvasGroup, ParticleSystem.</summary>
	protected static GameObject Ui(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
		}
		go.AddComponent<Image>();
		go.AddComponent<Text>();
		go.AddComponent<Button>();
		go.AddComponent<InputField>();
		go.AddComponent<Animator>();
		go.AddComponent<CanvasGroup>();
		go.AddComponent<ParticleSystem>();
		return go;
	}

	/// <summary>Makes the objects at the paths ("a/b/c") under root where missing, each as Ui makes it; root.</summary>
	protected static GameObject Art(GameObject root, params string[] paths)
	{
		foreach (string path in paths)
		{
			Transform at = root.transform;
			foreach (string name in path.Split('/'))
			{
				at = at.Find(name) ?? Ui(name, at.gameObject).transform;
			}
		}
		return root;
	}

	/// <summary>A template outside the scene (as a prefab, Instantiate's original) holding the paths.</summary>
	protected static GameObject Prefab(string name, params string[] paths)
	{
		GameObject prefab = PlayerLoop.CreatePrefab(name);
		prefab.AddComponent<Button>();
		return Art(prefab, paths);
	}

	/// <summary>The component T of the object at the path under root (both made where missing).</summary>
	protected static T Add<T>(GameObject root, string path) where T : Component
	{
		GameObject at = Art(root, path).transform.Find(path).gameObject;
		return at.GetComponent<T>() ?? at.AddComponent<T>();
	}

	/// <summary>The component T of the object at the path under root.</summary>
	protected static T Get<T>(GameObject root, string path)
	{
		return root.transform.Find(path).GetComponent<T>();
	}

	protected static void Click(GameObject root, string path)
	{
		root.transform.Find(path).GetComponent<Button>().onClick.Invoke();
	}

	/// <summary>Runs a tap's handler as the event system does: an exception from art missing
	/// further on is logged.</summary>
	protected void Tap(Action handler)
	{
		gm.StartCoroutine(Once(handler));
	}

	static IEnumerator Once(Action handler)
	{
		handler();
		yield break;
	}

	/// <summary>The modals' canvas, with the no-credits modal's template.</summary>
	protected static ModalController Modals()
	{
		ModalController modals = Ui("ModalCanvas").AddComponent<ModalController>();
		modals.noCreditsModal = Prefab("NoCreditsModal", "TopPanel/ModalTopPanel/TitleText", "MessageText", "ShopButton");
		return modals;
	}

	/// <summary>A modal's template: the paths and the top panel with its title and close button.</summary>
	protected static GameObject Modal(params string[] paths)
	{
		return Art(Prefab("Modal", paths), "TopPanel/ModalTopPanel/TitleText", "TopPanel/ModalTopPanel/CloseButton");
	}

	/// <summary>The newest open modal.</summary>
	protected static GameObject Top(ModalController modals)
	{
		return modals.transform.GetChild(modals.transform.childCount - 1).gameObject;
	}

	/// <summary>The toast that GameManager.ShowToast clones.</summary>
	protected static void Toasts()
	{
		Add<Toast>(new GameObject("GeneralCanvas"), "ToastText");
	}
}
