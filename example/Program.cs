using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using ProgressBar;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part. Loads scene 0 (or a test scene), runs frames in real time
/// and reads one command a line from standard input:
///   click PATH | call OBJECT METHOD [ARGS] | key KEYCODE | wait SECONDS | pause SECONDS | show | quit
/// Options: --data DIR (persistentDataPath), --server URL (the analytics events server),
/// --scene MentorTest|MentorSimpleBatchTest|CurrencySpammer.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string scene = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data") Application.persistentDataPath = args[i + 1];
			else if (args[i] == "--server") SetServer(args[i + 1]);
			else if (args[i] == "--scene") scene = args[i + 1];
			else { Console.Error.WriteLine("Unknown option " + args[i]); return 2; }
		}

		Scenes.Register();
		if (scene != null) Scenes.BuildTestScene(scene);
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);

		var commands = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) commands.Add(line);
			commands.CompleteAdding();
		}) { IsBackground = true }.Start();

		var clock = Stopwatch.StartNew();
		double last = 0, waitUntil = 0;
		while (!Engine.quitRequested)
		{
			double now = clock.Elapsed.TotalSeconds;
			Engine.Step((float)(now - last));
			last = now;
			if (now >= waitUntil)
			{
				if (commands.IsCompleted) break;
				// A command's own time (a pause) is no frame's time.
				if (commands.TryTake(out string command)) { waitUntil = now + Run(command.Trim()); last = clock.Elapsed.TotalSeconds; }
			}
			Thread.Sleep(20);
		}
		Engine.SendToAll("OnApplicationQuit");
		// Events logged on quit (sessionEnd) reach the event cache file: the SDK saves at the end
		// of a frame on a worker thread, so a few last frames run before the process leaves.
		for (int i = 0; i < 25; i++) { Engine.Step(0); Thread.Sleep(20); }
		return 0;
	}

	/// <summary>Points the analytics at the events server at url (http://127.0.0.1:PORT).</summary>
	public static void SetServer(string url)
	{
		url = url.TrimEnd('/');
		SoltaVex.Mentor.MentorLogger.MENTOR_URL = url + "/api/events/";
		SoltaVex.ConnectionTester.connectionCheckUrl = url + "/";
	}

	/// <summary>Runs one typed command; returns the seconds to wait before the next.</summary>
	public static double Run(string command)
	{
		string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return 0;
		try
		{
			switch (words[0])
			{
				case "click":
					Button button = Find(words[1])?.GetComponent<Button>();
					if (button == null) Say("no button at " + words[1]);
					else if (!button.isActiveAndEnabled || !button.interactable) Say(words[1] + " is not clickable now");
					else button.Press();
					return 0;
				case "call":
					Call(words[1], words[2], words.Skip(3).ToArray());
					return 0;
				case "key":
					Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
					return 0;
				case "wait":
					return double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
				case "pause":
					// The player switches away and back: no frames run meanwhile.
					Engine.SendToAll("OnApplicationFocus", false);
					Engine.SendToAll("OnApplicationPause", true);
					Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)));
					Engine.SendToAll("OnApplicationPause", false);
					Engine.SendToAll("OnApplicationFocus", true);
					return 0;
				case "show":
					Show();
					return 0;
				case "quit":
					Engine.quitRequested = true;
					return 0;
			}
			Say("unknown command: " + command);
		}
		catch (Exception e)
		{
			Say(command + ": " + (e is TargetInvocationException ? e.InnerException : e));
		}
		return 0;
	}

	/// <summary>A GameObject by its path from the root (A/B/C; NAME[n] is the n-th of children
	/// sharing a name, NAME alone the first active one), or else by its name.</summary>
	public static GameObject Find(string path)
	{
		return Engine.objects.FirstOrDefault(g => PathOf(g) == path && g.activeInHierarchy)
			?? Engine.objects.FirstOrDefault(g => PathOf(g) == path)
			?? Engine.objects.FirstOrDefault(g => g.activeInHierarchy && System.Text.RegularExpressions.Regex.Replace(PathOf(g), @"\[\d+\]", "") == path)
			?? Engine.objects.FirstOrDefault(g => g.name == path && g.activeInHierarchy);
	}

	// Children cloned from one prefab share a name: each such one is NAME[n], n its place among them.
	private static string PathOf(GameObject go)
	{
		string path = null;
		for (Transform t = go.transform; t != null; t = t.parent) path = Segment(t) + (path == null ? "" : "/" + path);
		return path;
	}

	private static string Segment(Transform t)
	{
		if (t.parent == null) return t.gameObject.name;
		var same = t.parent.Cast<Transform>().Where(c => c.gameObject.name == t.gameObject.name).ToList();
		return same.Count == 1 ? t.gameObject.name : t.gameObject.name + "[" + same.IndexOf(t) + "]";
	}

	// As a button wired in the scene does: a public method of a component on the object.
	private static void Call(string objectPath, string method, string[] args)
	{
		GameObject go = Find(objectPath);
		if (go == null) { Say("no object " + objectPath); return; }
		foreach (Component c in go.GetComponents<Component>())
		{
			MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
			if (m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
			m.Invoke(c, values);
			return;
		}
		Say("no method " + method + " on " + objectPath);
	}

	private static object Convert(string text, Type type)
	{
		if (type.IsEnum) return Enum.Parse(type, text, true);
		return System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>The screen: every active Text that shows something, and the progress bars.</summary>
	public static void Show()
	{
		Say("--- screen");
		foreach (GameObject go in Engine.objects.Where(g => g.activeInHierarchy).ToList())
		{
			foreach (Text t in go.GetComponents<Text>())
				if (t.enabled && !string.IsNullOrEmpty(t.text)) Say(PathOf(go) + ": " + t.text.Replace("\n", " | "));
			foreach (ProgressBarBehaviour bar in go.GetComponents<ProgressBarBehaviour>())
				Say(PathOf(go) + ": [bar " + bar.Value.ToString("0") + "%]");
		}
		Say("---");
	}

	private static void Say(string line) { Console.WriteLine(line); }
}
