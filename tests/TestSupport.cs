using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

// The engine stand-in and Mentor are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestSupport
{
	/// <summary>A fresh engine and a new empty data folder: a new device.</summary>
	public static string FreshEngine()
	{
		Engine.Reset();
		// The game-services plugin keeps its local user and the best scores for the whole process:
		// a new device begins signed out (on the first frame), so that a score counts only once
		// the game itself has signed in.
		if (NPBinding.GameServices.LocalUser.IsAuthenticated) NPBinding.GameServices.LocalUser.SignOut(null);
		string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Application.persistentDataPath = dir;
		return dir;
	}

	/// <summary>
	/// Collects what Debug.Log prints while the action runs and, given until, while frames are
	/// stepped after it until a line matches (or the seconds run out).
	/// </summary>
	public static List<string> CaptureLog(Action action, Predicate<string> until = null, float seconds = 5)
	{
		var lines = new List<string>();
		Action<string> add = l => { lock (lines) lines.Add(l); };
		Debug.logged += add;
		try
		{
			action();
			if (until != null) StepUntil(() => { lock (lines) return lines.Exists(until); }, seconds, 0.02f);
		}
		finally { Debug.logged -= add; }
		return lines;
	}

	/// <summary>Steps frames in real time until the condition holds or the seconds run out.</summary>
	public static bool StepUntil(Func<bool> condition, float seconds, float frame = 0.05f)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (DateTime.UtcNow < end)
		{
			if (condition()) return true;
			Engine.Step(frame);
			Thread.Sleep((int)(frame * 1000));
		}
		return condition();
	}
}

/// <summary>
/// A test class whose tests run with the invariant culture: the game formats numbers with the
/// current culture. The culture before is put back after each test.
/// </summary>
public abstract class InvariantCultureTests : IDisposable
{
	private readonly CultureInfo culture = CultureInfo.CurrentCulture;
	protected InvariantCultureTests() { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }
	public void Dispose() { CultureInfo.CurrentCulture = culture; }
}

public class TestUser : SoltaVex.Mentor.IMentorUserData
{
	public Hashtable stats = new Hashtable { { "id", "user-1" }, { "level", 3 } };
	public Hashtable GetUserStats() { return stats; }
}

public static class GameSupport
{
	/// <summary>
	/// Starts the game as example/ does (scene 0, then scene 1) on the given data folder and steps
	/// frames until GameController has loaded.
	/// </summary>
	public static GameController Start(string dataDir = null)
	{
		BeginStart(dataDir);
		GameController game = null;
		Assert.True(TestSupport.StepUntil(() => (game = UnityEngine.Object.FindObjectOfType<GameController>()) != null && game.loaded, 30, 0.02f), "the game did not load");
		return game;
	}

	/// <summary>Starts the game as example/ does: scene 0, which then loads scene 1.</summary>
	public static void BeginStart(string dataDir = null)
	{
		if (dataDir == null) TestSupport.FreshEngine();
		else { Engine.Reset(); Application.persistentDataPath = dataDir; }
		// A start is a new process: the game's static flags begin unset.
		GameController.started = GameController.MODE_GOT = GameController.SPECIAL_EVENT = false;
		Scenes.Register();
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
	}

	/// <summary>The text shown at path, or null when it is not on screen.</summary>
	public static string Screen(string path)
	{
		GameObject go = Program.Find(path);
		UnityEngine.UI.Text text = go == null ? null : go.GetComponent<UnityEngine.UI.Text>();
		return text != null && go.activeInHierarchy ? text.text : null;
	}

	/// <summary>A forced save (or the given save), then frames until PlayFab has stored it.</summary>
	public static void SaveToPlayFab(Action save = null)
	{
		Predicate<string> stored = l => l.StartsWith("Successfully updated user data");
		Assert.Contains(TestSupport.CaptureLog(save ?? (() => Program.Run("call System SaveState true")), stored), stored);
	}

	/// <summary>Quits as the host does: OnApplicationQuit to every behaviour.</summary>
	public static void Quit()
	{
		Engine.SendToAll("OnApplicationQuit");
	}
}
