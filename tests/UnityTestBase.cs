using System;
using System.IO;
using UnityEngine;
using Xunit;

// The Unity stand-in keeps one scene, one player loop and one PlayerPrefs file: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test an empty scene, a fresh player loop and its own PlayerPrefs folder.
/// </summary>
public abstract class UnityTestBase : IDisposable
{
	protected readonly string prefsFolder;

	protected UnityTestBase()
	{
		PlayerLoop.Reset();
		prefsFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(prefsFolder);
		PlayerPrefs.Folder = prefsFolder;
	}

	/// <summary>Runs frames of 1/30 s until the condition holds or the real time runs out
	/// (a frame waits a little, so that answers from a local server come in).</summary>
	protected static bool StepUntil(Func<bool> condition, float seconds = 10f)
	{
		var watch = System.Diagnostics.Stopwatch.StartNew();
		while (!condition()) {
			if (watch.Elapsed.TotalSeconds > seconds) return false;
			PlayerLoop.Step(1f / 30f);
			System.Threading.Thread.Sleep(2);
		}
		return true;
	}

	public virtual void Dispose()
	{
		PlayerLoop.Reset();
		try { Directory.Delete(prefsFolder, true); } catch (IOException) { }
	}
}
