// Stand-in for the Unity engine's player loop: lifecycle messages, messages sent by name,
// coroutines on a simulated clock, deferred Destroy, Instantiate and scene loads. EngineHost is
// the stand-in's own host side (run frames, register scenes and prefabs); Unity has no such names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour host;
		internal bool done;
		internal object waitFor;
		internal float waitUntil;
		internal int yieldFrame;
	}

	/// <summary>The host side of the stand-in: what the console program or a test does in Unity's place.</summary>
	public static class EngineHost
	{
		public static float DeltaTime = 0.1f;
		public static float DefaultClipLength = 1f;
		public static string ActiveScene = "";
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
		public static Action<string> Log = message => { };
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-persistent-data");

		/// <summary>A root object that is kept out of the scene, as a prefab asset is.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isPrefabRoot = true;
			return go;
		}

		/// <summary>A prefab registered under a Resources path (Resources.Load finds it there).</summary>
		public static GameObject Prefab(string name, string resourcePath)
		{
			GameObject go = Prefab(name);
			Prefabs[resourcePath] = go;
			return go;
		}

		public static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		public static void RunFrame() { Engine.Frame(); }

		public static void RunFrames(int count) { for (int i = 0; i < count; i++) Engine.Frame(); }

		/// <summary>Runs frames until the condition holds or the simulated seconds run out; tells which.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds)
		{
			float end = Time.time + seconds;
			while (!condition()) {
				if (Time.time >= end) return false;
				Engine.Frame();
			}
			return true;
		}

		public static void LoadScene(string name) { Engine.pendingScene = name; Engine.LoadPendingScene(); }

		/// <summary>Destroys every object, forgets scenes, prefabs and preferences, and rewinds the clock.</summary>
		public static void Reset()
		{
			foreach (GameObject g in Engine.objects.ToList()) g.destroyed = true;
			Engine.objects.Clear();
			Engine.timedDestroys.Clear();
			Engine.pendingDestroys.Clear();
			Engine.invokes.Clear();
			Engine.posted.Clear();
			Engine.pendingScene = null;
			Scenes.Clear();
			Prefabs.Clear();
			ActiveScene = "";
			PlayerPrefs.DeleteAll();
			Time.time = 0f;
			Time.frameCount = 0;
		}
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<KeyValuePair<float, Object>> timedDestroys = new List<KeyValuePair<float, Object>>();
		internal static readonly List<Object> pendingDestroys = new List<Object>();
		internal static readonly List<Tuple<float, MonoBehaviour, string>> invokes = new List<Tuple<float, MonoBehaviour, string>>();
		internal static string pendingScene;
		/// <summary>While a scene is being built, Awake and OnEnable wait until all its objects are wired, as in a scene file.</summary>
		internal static bool loading;
		internal static readonly List<Action> posted = new List<Action>();
		private static readonly Dictionary<Tuple<Type, string, bool>, MethodInfo> methods = new Dictionary<Tuple<Type, string, bool>, MethodInfo>();

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => g.IsLive).ToList(); }

		internal static IEnumerable<GameObject> Subtree(GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transform.children.ToList())
				foreach (GameObject g in Subtree(child.gameObject)) yield return g;
		}

		internal static List<MonoBehaviour> Behaviours(GameObject root, bool includeInactive)
		{
			return Subtree(root).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.owner = go;
			go.components.Add(c);
		}

		// ---- messages by name ----

		internal static MethodInfo Find(Type type, string name, bool withArgument)
		{
			var key = Tuple.Create(type, name, withArgument);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethod && m.GetParameters().Length <= 1).ToArray();
				if (candidates.Length == 0) continue;
				found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArgument ? 1 : 0)) ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
				if (found != null) break;
			}
			methods[key] = found;
			return found;
		}

		internal static object Call(MonoBehaviour b, string name, object argument)
		{
			MethodInfo m = Find(b.GetType(), name, argument != null) ?? Find(b.GetType(), name, true);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 1 ? new[] { argument } : new object[0];
			try {
				return m.Invoke(b, args);
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		/// <summary>Calls the named method on every behaviour of an active object; an iterator starts as a coroutine.</summary>
		internal static bool Send(GameObject go, string name, object argument)
		{
			bool received = false;
			if (!go.activeInHierarchy) return false;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) {
				if (Find(b.GetType(), name, argument != null) == null && Find(b.GetType(), name, true) == null) continue;
				received = true;
				object result = Call(b, name, argument);
				if (result is IEnumerator routine) StartCoroutine(b, routine);
			}
			return received;
		}

		private static void Message(MonoBehaviour b, string name)
		{
			if (Find(b.GetType(), name, false) == null) return;
			object result = Call(b, name, null);
			if (result is IEnumerator routine) StartCoroutine(b, routine);
		}

		internal static void Enable(MonoBehaviour b)
		{
			if (loading) return;
			if (!b.awoken) { b.awoken = true; Message(b, "Awake"); }
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Message(b, "OnEnable");
		}

		internal static void Disable(MonoBehaviour b, bool stopCoroutines = true)
		{
			if (stopCoroutines) b.coroutines.Clear();
			if (b.awoken && b.enabled) Message(b, "OnDisable");
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour host, IEnumerator routine)
		{
			Coroutine co = new Coroutine { host = host };
			if (routine == null) { co.done = true; return co; }
			co.stack.Push(routine);
			Step(co);
			if (!co.done) host.coroutines.Add(co);
			return co;
		}

		private static void Step(Coroutine co)
		{
			co.waitFor = null;
			while (co.stack.Count > 0) {
				IEnumerator top = co.stack.Peek();
				if (!top.MoveNext()) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waitFor = y;
				co.yieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
				return;
			}
			co.done = true;
		}

		private static bool Ready(Coroutine co)
		{
			switch (co.waitFor) {
				case WaitForSeconds _: return Time.time >= co.waitUntil;
				case Coroutine other: return other.done;
				case WWW www: return www.isDone;
				default: return Time.frameCount > co.yieldFrame;
			}
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float t)
		{
			if (obj is null || obj.destroyed) return;
			if (t > 0f) timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
			else if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject go) {
				List<MonoBehaviour> behaviours = go.IsLive ? Behaviours(go, true) : new List<MonoBehaviour>();
				foreach (MonoBehaviour b in behaviours)
					if (b.gameObject.activeInHierarchy) Disable(b);
				foreach (MonoBehaviour b in behaviours)
					if (b.awoken) Message(b, "OnDestroy");
				foreach (GameObject g in Subtree(go).ToList()) {
					g.destroyed = true;
					foreach (Component c in g.components) c.destroyed = true;
					objects.Remove(g);
				}
				go.transform.parent = null;
			} else if (obj is Component c) {
				if (c is MonoBehaviour b) {
					if (c.gameObject.activeInHierarchy) Disable(b);
					if (b.awoken) Message(b, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			} else {
				obj.destroyed = true;
			}
		}

		// ---- instantiate ----

		internal static Object Instantiate(Object original, Transform parent)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, map);
			if (parent != null) copy.transform.SetParent(parent, false);
			foreach (var pair in map) {
				if (pair.Value is Component c && !(c is Transform)) CopyFields(pair.Key, c, map);
				if (pair.Value is Transform t) {
					Transform s = (Transform)pair.Key;
					t.localPosition = s.localPosition; t.localScale = s.localScale; t.rotation = s.rotation;
				}
			}
			if (copy.IsLive && copy.activeInHierarchy)
				foreach (MonoBehaviour b in Behaviours(copy, false)) Enable(b);
			return original is GameObject ? (Object)copy : (Object)map[original];
		}

		private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.SetActive(source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
				Attach(copy, clone);
				map[c] = clone;
			}
			foreach (Transform child in source.transform.children) {
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		private static void CopyFields(Object source, Component target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(target, Remap(f.GetValue(source), map));
				}
			}
		}

		/// <summary>
		/// A field holding an instance of a plain class is copied by reference here, so the
		/// original and the clone share it, whereas Unity's Instantiate gives the clone its own
		/// copy of a serializable class field.
		/// </summary>
		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array) {
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		// ---- the frame ----

		internal static void Invoke(MonoBehaviour b, string name, float t) { invokes.Add(Tuple.Create(Time.time + t, b, name)); }

		/// <summary>
		/// Only Start, Update, Invoke, coroutines, OnGUI, destroys and scene loads are run here;
		/// unlike Unity's player loop, this frame never sends FixedUpdate or LateUpdate.
		/// </summary>
		internal static void Frame()
		{
			// Each frame advances the clock by the fixed EngineHost.DeltaTime, for example 0.1
			// seconds, so ten frames make one simulated second; in Unity, deltaTime is the
			// measured length of the last frame scaled by Time.timeScale.
			Time.deltaTime = EngineHost.DeltaTime;
			Time.time += Time.deltaTime;
			Time.frameCount++;

			List<Action> answers = posted.ToList();
			posted.Clear();
			foreach (Action answer in answers) answer();

			for (int pass = 0; pass < 10; pass++) {
				List<MonoBehaviour> unstarted = Active().Where(b => !b.started).ToList();
				if (unstarted.Count == 0) break;
				foreach (MonoBehaviour b in unstarted) {
					if (b.started || b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
					b.started = true;
					Message(b, "Start");
				}
			}

			foreach (MonoBehaviour b in Active())
				if (b.started && b.enabled && b.gameObject.activeInHierarchy) Message(b, "Update");

			foreach (var inv in invokes.Where(i => i.Item1 <= Time.time).ToList()) {
				invokes.Remove(inv);
				if (inv.Item2) Call(inv.Item2, inv.Item3, null);
			}

			foreach (GameObject g in LiveObjects()) {
				if (!g.activeInHierarchy) continue;
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) {
					foreach (Coroutine co in b.coroutines.ToList()) {
						if (!b.coroutines.Contains(co) || b.destroyed || !b.gameObject.activeInHierarchy) continue;
						if (!Ready(co)) continue;
						Step(co);
						if (co.done) b.coroutines.Remove(co);
					}
				}
			}

			// OnGUI is called once per frame here, whereas Unity calls it at least twice per
			// frame, once for layout and once for repaint, plus once for each input event.
			foreach (MonoBehaviour b in Active())
				if (b.started && b.enabled && b.gameObject.activeInHierarchy) Message(b, "OnGUI");

			foreach (var pair in timedDestroys.Where(p => p.Key <= Time.time).ToList()) {
				timedDestroys.Remove(pair);
				pendingDestroys.Add(pair.Value);
			}
			foreach (Object o in pendingDestroys.ToList()) DestroyNow(o);
			pendingDestroys.Clear();

			LoadPendingScene();
		}

		private static List<MonoBehaviour> Active()
		{
			return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		internal static void LoadPendingScene()
		{
			if (pendingScene == null) return;
			string scene = pendingScene;
			pendingScene = null;
			foreach (GameObject g in objects.Where(o => o.IsLive && o.transform.parent == null && !o.persistent).ToList()) DestroyNow(g);
			EngineHost.ActiveScene = scene;
			if (!EngineHost.Scenes.TryGetValue(scene, out Action build)) return;
			loading = true;
			try {
				build();
			} finally {
				loading = false;
			}
			foreach (MonoBehaviour b in LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
				if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Enable(b);
		}
	}
}
