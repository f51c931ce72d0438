using System;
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
		// The start chain's own posts (challenges, achievements...) come in before the job's.
		StepFor(0.5f);
	}

	public override void Dispose()
	{
		server.Stop();
		base.Dispose();
	}

	protected GameData data { get { return gm.gameData; } }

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

	/// <summary>A plain scene object standing in for art that the code finds by name (an Image and a Text on it).</summary>
	protected static GameObject Ui(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
		}
		go.AddComponent<Image>();
		go.AddComponent<Text>();
		return go;
	}
}
