// Stand-in for Unity's assets and audio (Sprite, TextAsset, AudioClip, AudioSource),
// Resources (the game's data files from a folder the host sets; missing art and sound are blank
// placeholders) and JsonUtility (public fields of [Serializable] types, through System.Text.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class Sprite : Object { }

	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; } = "";
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public void Play() { }
		public void PlayOneShot(AudioClip clip) { if (clip == null) Debug.LogWarning("PlayOneShot was called with a null AudioClip."); }
	}

	public static class Resources
	{
		/// <summary>The folder the data files (TextAssets) are read from; the host sets it.</summary>
		public static string root = "Resources";

		private static string FindFile(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(root, path));
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
		}

		public static Object Load(string path)
		{
			string file = FindFile(path);
			if (file != null) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
			// The only untyped loads are sounds: a missing one is a blank clip.
			return new AudioClip { name = path };
		}

		private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		// A prefab the project has not got: a blank placeholder that Instantiate copies.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance != typeof(GameObject)) return Load(path);
			if (!prefabs.TryGetValue(path, out GameObject prefab) || prefab == null)
			{
				prefab = new GameObject(path) { placeholder = true, asset = true };
				prefab.SetActive(false);
				Object.DontDestroyOnLoad(prefab);
				prefabs[path] = prefab;
			}
			return prefab;
		}

		public static T Load<T>(string path) where T : Object, new()
		{
			if (typeof(T) == typeof(TextAsset))
			{
				string file = FindFile(path);
				return file == null ? null : (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
			}
			return new T { name = path };
		}

		public static T[] LoadAll<T>(string path) where T : Object, new()
		{
			return new[] { new T { name = path + "/0" } };
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1 }; }
	}

	public static class JsonUtility
	{
		private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
	}
}
