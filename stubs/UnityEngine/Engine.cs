// Stand-in for Unity's player loop: the host (example/ or a test) calls Engine.Step once a frame.
// It calls Awake/OnEnable/Start/Update/LateUpdate and the application messages as Unity does,
// runs coroutines (yield null, WaitForSeconds, WaitForEndOfFrame, a nested IEnumerator, a
// Coroutine, a CustomYieldInstruction, an AsyncOperation), destroys objects at the end of the
// frame, clones objects for Instantiate, and loads the scenes that the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> liveObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Object> toDestroy = new List<Object>();
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static readonly Stopwatch clock = Stopwatch.StartNew();
		private static int loading;

		/// <summary>The scenes by build index; SceneManager.LoadScene(Async) builds them.</summary>
		public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		/// <summary>Set by Application.Quit.</summary>
		public static bool quitRequested;
		/// <summary>Fields (type, name) a scene leaves None: loading leaves them null, as Unity does.</summary>
		public static readonly HashSet<(Type, string)> leftNone = new HashSet<(Type, string)>();

		/// <summary>Runs one frame of deltaTime seconds (scaled by Time.timeScale).</summary>
		public static void Step(float deltaTime)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();

			foreach (MonoBehaviour mb in behaviours.ToList())
			{
				if (mb.started || !Runs(mb)) continue;
				mb.started = true;
				object r = Send(mb, "Start");
				if (r is IEnumerator e) StartCoroutine(mb, e, "Start");
			}
			// Only Start, Update and LateUpdate are sent each frame, and FixedUpdate is never
			// called, unlike Unity, which runs FixedUpdate and physics before Update.
			foreach (MonoBehaviour mb in behaviours.ToList()) if (mb.started && Runs(mb)) Send(mb, "Update");
			RunCoroutines(false);
			foreach (MonoBehaviour mb in behaviours.ToList()) if (mb.started && Runs(mb)) Send(mb, "LateUpdate");
			RunCoroutines(true);
			Input.EndFrame();
			foreach (Object o in toDestroy.ToList()) DestroyNow(o);
			toDestroy.Clear();
		}

		/// <summary>Steps frames for the given seconds of game time.</summary>
		public static void Run(float seconds, float frame = 0.02f)
		{
			for (float t = 0; t < seconds; t += frame) Step(frame);
		}

		public static void SendToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in behaviours.ToList()) if (Runs(mb)) Send(mb, message, args);
		}

		/// <summary>Destroys every object and coroutine: a fresh engine, for tests.</summary>
		public static void Reset()
		{
			// As an unloaded scene: OnDisable and OnDestroy, so nothing stays subscribed to statics.
			foreach (GameObject go in liveObjects.ToList())
			{
				foreach (Component c in go.components.ToList()) DestroyComponent(c);
				go.destroyed = true;
			}
			liveObjects.Clear(); behaviours.Clear(); coroutines.Clear(); toDestroy.Clear();
			Time.time = 0; Time.timeScale = 1; Time.frameCount = 0;
			quitRequested = false;
		}

		internal static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy; }

		internal static void Added(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				behaviours.Add(mb);
				if (loading == 0 && c.gameObject.activeInHierarchy) Wake(mb);
			}
		}

		private static void Wake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed) return;
			mb.awoken = true;
			Send(mb, "Awake");
			if (mb.enabled && !mb.destroyed) Send(mb, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (loading > 0) return;
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (!mb.gameObject.activeInHierarchy && active) continue;
				if (active && !mb.awoken) Wake(mb);
				else if (mb.awoken && mb.enabled) Send(mb, active ? "OnEnable" : "OnDisable");
				if (!active) coroutines.RemoveAll(c => c.owner == mb);
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			methods[(type, name)] = found;
			return found;
		}

		// Calls a message as Unity does: a missing method is skipped, an exception is logged and
		// the frame goes on.
		internal static object Send(MonoBehaviour mb, string message, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), message);
			if (m == null) return null;
			try
			{
				return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args.Length > 0 ? args : new object[] { null });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
		}

		internal static IEnumerator InvokeLater(MonoBehaviour owner, string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			Send(owner, methodName);
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done) continue;
				if (c.owner == null) { c.done = true; continue; }
				object w = c.waitingOn;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (w == null) ready = c.frame < Time.frameCount;
				else if (w is WaitForSeconds) ready = Time.time >= c.resumeAt;
				else if (w is Coroutine inner) ready = inner.done;
				else if (w is CustomYieldInstruction custom) ready = !custom.keepWaiting;
				else if (w is AsyncOperation op) ready = op.isDone;
				else ready = c.frame < Time.frameCount;
				if (ready) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		private static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
				c.waitingOn = y;
				c.frame = Time.frameCount;
				if (y is WaitForSeconds ws) c.resumeAt = Time.time + ws.seconds;
				return;
			}
		}

		// Destroying

		internal static void Destroy(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !toDestroy.Contains(obj)) toDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList()) DestroyComponent(c);
				go.transform.SetParent(null, false);
				go.destroyed = true;
				liveObjects.Remove(go);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component comp)
			{
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
			}
			else obj.destroyed = true;
		}

		private static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
				if (mb.awoken) Send(mb, "OnDestroy");
				behaviours.Remove(mb);
				coroutines.RemoveAll(co => co.owner == mb);
			}
			c.destroyed = true;
		}

		// Scenes

		internal static void LoadScene(int index)
		{
			// The old scene is destroyed and the new one is built inside this call, where Unity's
			// LoadScene finishes in the next frame, so the loaded objects already exist when the
			// call returns.
			foreach (GameObject go in liveObjects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(go);
			if (!scenes.TryGetValue(index, out Action build)) { Debug.LogError("Scene " + index + " is not in the build."); return; }
			var before = new HashSet<GameObject>(liveObjects);
			loading++;
			try { build(); }
			finally { loading--; }
			List<GameObject> loaded = liveObjects.Where(g => !before.Contains(g)).ToList();
			foreach (GameObject go in loaded) foreach (Component c in go.components) FillSceneReferences(c);
			foreach (GameObject go in loaded)
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
					if (go.activeInHierarchy) Wake(mb);
		}

		// What Unity's serializer does for a scene object: a public field of a [Serializable]
		// class is never null, and an engine reference the scene here does not hold is a blank
		// placeholder under the object (a GameObject inactive, a component active).
		internal static void FillSceneReferences(Component c)
		{
			if (c.GetType().Assembly == typeof(Engine).Assembly) return;
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.GetValue(c) != null || f.IsInitOnly || leftNone.Contains((c.GetType(), f.Name))) continue;
				Type t = f.FieldType;
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				if (t == typeof(GameObject)) f.SetValue(c, Placeholder(f.Name, c, false));
				else if (engineType && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) f.SetValue(c, Placeholder(f.Name, c, true).GetComponent(t));
				else if (engineType && typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(t));
				else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (t.IsClass && !t.IsAbstract && t.IsSerializable && t != typeof(string) && !t.IsArray && t.GetConstructor(Type.EmptyTypes) != null && t.Assembly != typeof(object).Assembly)
					f.SetValue(c, Activator.CreateInstance(t));
			}
		}

		private static GameObject Placeholder(string name, Component owner, bool active)
		{
			var go = new GameObject(name) { placeholder = true };
			go.SetActive(active);
			go.transform.SetParent(owner.transform, false);
			return go;
		}

		// A plugin's hidden object: made on first use, kept across scene loads, made again once
		// destroyed.
		internal static T Hidden<T>(ref T runner, string name) where T : MonoBehaviour
		{
			if (runner == null)
			{
				var go = new GameObject(name);
				Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<T>();
			}
			return runner;
		}

		/// <summary>Every live object, active or not, for the host.</summary>
		public static IEnumerable<GameObject> objects { get { return liveObjects; } }

		/// <summary>A scene object made a prefab: kept out of the scene; Instantiate's copies are active.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			go.asset = true;
			go.SetActive(false);
			return go;
		}

		// Instantiate: clones a GameObject with its children and components; references inside
		// the clone point at the clone.

		internal static Object Clone(Object original, Transform parent)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// Any Object that is neither a GameObject nor a component comes back as the same
			// instance, where Unity's Instantiate makes a copy of it.
			if (source == null) return original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			loading++;
			try
			{
				foreach (var pair in map.ToList())
					if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			}
			finally { loading--; }
			if (parent != null) copy.transform.SetParent(parent, false);
			copy.transform.localPosition = source.transform.localPosition;
			if (copy.activeInHierarchy)
				foreach (MonoBehaviour mb in copy.GetComponentsInChildren<MonoBehaviour>()) Wake(mb);
			return map[original];
		}

		private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name) { placeholder = source.placeholder };
			copy.SetActive(source.activeSelf || source.asset);
			map[source] = copy;
			map[source.transform] = copy.transform;
			CopyTransform(source.transform, copy.transform);
			loading++;
			try
			{
				foreach (Component c in source.components)
				{
					if (c is Transform) continue;
					Component made = copy.AddComponent(c.GetType());
					map[c] = made;
				}
			}
			finally { loading--; }
			foreach (Transform child in source.transform)
			{
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		private static void CopyTransform(Transform from, Transform to)
		{
			to.localPosition = from.localPosition; to.localScale = from.localScale; to.localRotation = from.localRotation;
			if (from is RectTransform rf && to is RectTransform rt)
			{
				rt.anchoredPosition = rf.anchoredPosition; rt.sizeDelta = rf.sizeDelta;
				rt.pivot = rf.pivot;
			}
		}

		// Copies what Unity serializes: public and [SerializeField] fields (every field of a
		// stand-in's own type), with engine references inside the tree mapped to their copies.
		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool stand = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!stand && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, MapValue(f.GetValue(from), map));
				}
			}
		}

		private static object MapValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			// An event is copied as Unity copies it: without the listeners added at run time.
			if (value is Events.UnityEvent) return Activator.CreateInstance(value.GetType());
			if (value is Array a)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(MapValue(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(MapValue(item, map));
				return copy;
			}
			// A reference that is not an engine Object, an array or a List is shared by the
			// original and the copy, unlike Unity, which gives the copy its own instance of a
			// [Serializable] class field.
			return value;
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal int frame;
		internal float resumeAt;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction
	{
		/// <summary>
		/// Unlike Unity's CustomYieldInstruction, this class does not implement IEnumerator, so it
		/// cannot be stepped with MoveNext or passed to StartCoroutine, and the coroutine loop only
		/// polls keepWaiting.
		/// </summary>
		public abstract bool keepWaiting { get; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation = true;
	}
}
