// Engine stand-in (UnityEngine): the frame loop on a virtual clock. The host and the tests call
// EngineLoop.Frame or EngineLoop.Run; nothing sleeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float fixedTime { get { return time; } }
		public static float realtimeSinceStartup { get; internal set; }
		public static float unscaledTime { get { return realtimeSinceStartup; } }
		public static float timeSinceLevelLoad { get { return time - EngineLoop.levelLoadTime; } }
		public static int frameCount { get; internal set; }
		public static int captureFramerate;
	}

	public static class EngineLoop
	{
		public const float FrameSeconds = 1f / 30f;

		internal class Invocation { public MonoBehaviour target; public string method; public float due, repeat; }

		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<KeyValuePair<float, Object>> delayedDestroys = new List<KeyValuePair<float, Object>>();
		internal static readonly List<WWW> requests = new List<WWW>();
		internal static int buildingAsset;
		internal static float levelLoadTime;
		internal static string pendingLevel;
		internal static AsyncOperation pendingLevelOperation;
		static string nextLevel;
		static AsyncOperation nextLevelOperation;
		static bool inFrame;
		static float fixedLag;

		static readonly Dictionary<string, Action> levelBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<string> levelNames = new List<string>();

		/// <summary>Registers the builder that makes a level's objects when Application.LoadLevel loads it.</summary>
		public static void RegisterLevel(string name, Action build)
		{
			levelBuilders[name] = build;
			if (!levelNames.Contains(name)) levelNames.Add(name);
		}

		/// <summary>Registers the builder of the prefab that Resources.Load finds at this path.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; }

		/// <summary>Registers the builder of a data asset (a ScriptableObject, ...) that Resources.Load finds at this path.</summary>
		public static void RegisterAsset(string path, Func<Object> build) { assetBuilders[path] = build; }
		static readonly Dictionary<string, Func<Object>> assetBuilders = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);

		internal static Object BuildAsset(string path, Type type)
		{
			Func<Object> build;
			if (!assetBuilders.TryGetValue(path, out build)) return null;
			Object asset = build();
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		internal static GameObject BuildPrefab(string path)
		{
			Func<GameObject> build;
			if (!prefabBuilders.TryGetValue(path, out build)) return null;
			buildingAsset++;
			try { return build(); }
			finally { buildingAsset--; }
		}

		/// <summary>Runs one frame: Start, FixedUpdate, Update, invokes, coroutines, LateUpdate, end of frame.</summary>
		public static void Frame()
		{
			foreach (var w in requests.ToArray()) w.Wait();
			requests.Clear();
			inFrame = true;
			Time.unscaledDeltaTime = FrameSeconds;
			Time.deltaTime = FrameSeconds * Time.timeScale;
			Time.realtimeSinceStartup += FrameSeconds;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			Input.BeginFrame();

			foreach (var mb in Live()) if (!mb.started) { mb.started = true; mb.Call("Start"); }
			// Fixed steps of Time.fixedDeltaTime catch up with the clock, a few at most a frame.
			fixedLag += Time.deltaTime;
			for (int step = 0; step < 8 && Time.fixedDeltaTime > 0 && fixedLag >= Time.fixedDeltaTime; step++)
			{
				fixedLag -= Time.fixedDeltaTime;
				foreach (var mb in Live()) mb.Call("FixedUpdate");
				ResumeCoroutines(w => w is WaitForFixedUpdate);
			}
			if (fixedLag > Time.fixedDeltaTime) fixedLag = 0;
			foreach (var mb in Live()) if (mb.started) mb.Call("Update");
			foreach (var inv in invokes.ToArray())
			{
				if (inv.due > Time.time || !invokes.Contains(inv)) continue;
				if (inv.repeat < 0) invokes.Remove(inv); else inv.due += Math.Max(inv.repeat, 0.0001f);
				if (!inv.target.destroyed && inv.target.gameObject.activeInHierarchy) inv.target.Call(inv.method);
			}
			ResumeCoroutines(w => !(w is WaitForFixedUpdate) && !(w is WaitForEndOfFrame));
			foreach (var mb in Live()) if (mb.started) mb.Call("LateUpdate");
			ResumeCoroutines(w => w is WaitForEndOfFrame);
			EndOfFrame();
			inFrame = false;
		}

		/// <summary>Runs frames for this many seconds of the virtual clock.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameSeconds - 1e-4));
			for (int i = 0; i < frames; i++) Frame();
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (var mb in behaviours.ToArray())
				if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) yield return mb;
		}

		static void EndOfFrame()
		{
			foreach (var d in delayedDestroys.ToArray())
				if (d.Key <= Time.time) { delayedDestroys.Remove(d); destroyQueue.Add(d.Value); }
			foreach (var o in destroyQueue.ToArray()) o.DestroyNow();
			destroyQueue.Clear();
			behaviours.RemoveAll(b => b.destroyed);
			if (pendingLevel != null) LoadLevelNow();
		}

		internal static void RequestLevel(string name, AsyncOperation op)
		{
			// An async load asked while a level is pending starts once that one has loaded.
			if (op != null && pendingLevel != null && pendingLevelOperation == null) { nextLevel = name; nextLevelOperation = op; return; }
			pendingLevel = name;
			pendingLevelOperation = op;
			if (!inFrame) LoadLevelNow();
		}

		static void LoadLevelNow()
		{
			string name = pendingLevel;
			var op = pendingLevelOperation;
			pendingLevel = null;
			pendingLevelOperation = null;
			foreach (var go in GameObject.sceneObjects.ToArray())
				if (go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
			Application.loadedLevelName = name;
			Application.loadedLevel = levelNames.IndexOf(name);
			levelLoadTime = Time.time;
			Action build;
			if (levelBuilders.TryGetValue(name, out build)) build();
			else Debug.LogWarning("Level '" + name + "' has no builder: it loads empty.");
			foreach (var mb in behaviours.ToArray())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) mb.Call("OnLevelWasLoaded", Application.loadedLevel);
			if (op != null) op.finished = true;
			if (nextLevel == null) return;
			pendingLevel = nextLevel;
			pendingLevelOperation = nextLevelOperation;
			nextLevel = null;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { owner = owner, methodName = methodName };
			if (routine == null) { c.done = true; return c; }
			c.routines.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.ToArray())
				if (c.owner == owner && (which == null || which(c))) { c.done = true; coroutines.Remove(c); }
		}

		static void ResumeCoroutines(Func<object, bool> phase)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done || !phase(c.waitingOn) || !Ready(c.waitingOn)) continue;
				if (c.lastFrame == Time.frameCount && !(c.waitingOn is WaitForEndOfFrame)) continue;
				Step(c);
			}
		}

		static bool Ready(object w)
		{
			if (w is WaitForSeconds) return Time.time >= ((WaitForSeconds)w).seconds;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).done;
			return true;
		}

		// Runs the coroutine up to its next yield.
		static void Step(Coroutine c)
		{
			c.lastFrame = Time.frameCount;
			while (!c.done)
			{
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); return; }
				var top = c.routines.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (c.done) return;
				if (!more)
				{
					c.routines.Pop();
					if (c.routines.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { c.routines.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) y = new WaitForSeconds(Time.time + ((WaitForSeconds)y).seconds);
				c.waitingOn = y;
				return;
			}
		}

		static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

		internal static Type FindType(string name)
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = a.GetType(name, false);
				if (t != null) return t;
			}
			return null;
		}

		// As the inspector leaves them: serialized strings, arrays, lists and serializable classes
		// that a new script leaves null start empty.
		internal static void Serialize(object c)
		{
			if (!(c is MonoBehaviour)) return;
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (f.GetValue(c) != null || f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(c, string.Empty);
					else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.IsSerializable && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
						f.SetValue(c, Activator.CreateInstance(ft));
				}
			}
		}

		// Points the fields of a cloned component (or of a serializable class it holds) at the clones
		// of the objects they referred to.
		internal static void Remap(object c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					// The engine's own links of a component and a transform (a script's "children" is remapped).
					if ((f.Name == "owner" || f.Name == "parentTransform" || f.Name == "children") && f.DeclaringType.Namespace == "UnityEngine") continue;
					object v = f.GetValue(c);
					Type ft = f.FieldType;
					// A serialized field of a serializable class gets its own copy, as the inspector's.
					if (v != null && (f.IsPublic || f.GetCustomAttributes(typeof(SerializeField), true).Length > 0) && ft.IsClass && ft != typeof(string) && !typeof(IEnumerable).IsAssignableFrom(ft)
						&& !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.IsSerializable)
					{
						object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(v, null);
						Remap(copy, map);
						f.SetValue(c, copy);
					}
					else if (v is Object)
					{
						Object mapped;
						if (map.TryGetValue((Object)v, out mapped)) f.SetValue(c, mapped);
					}
					else if (v is Array && typeof(Object).IsAssignableFrom(v.GetType().GetElementType()))
					{
						var arr = (Array)((Array)v).Clone();
						for (int i = 0; i < arr.Length; i++)
						{
							Object mapped, o = arr.GetValue(i) as Object;
							if ((object)o != null && map.TryGetValue(o, out mapped)) arr.SetValue(mapped, i);
						}
						f.SetValue(c, arr);
					}
					// Each clone has its own list.
					else if (v is IList && v.GetType().IsGenericType)
					{
						var list = (IList)Activator.CreateInstance(v.GetType());
						foreach (object o in (IList)v)
						{
							Object mapped;
							list.Add(o is Object && map.TryGetValue((Object)o, out mapped) ? mapped : o);
						}
						f.SetValue(c, list);
					}
					else if (v != null && OwnSerializable(v.GetType()))
						f.SetValue(c, CopySerializable(v, map));
					else if (v is Array && OwnSerializable(v.GetType().GetElementType()))
					{
						var arr = (Array)((Array)v).Clone();
						for (int i = 0; i < arr.Length; i++)
							if (arr.GetValue(i) != null) arr.SetValue(CopySerializable(arr.GetValue(i), map), i);
						f.SetValue(c, arr);
					}
				}
			}
		}

		// A serializable class of the game's own (an inspector entry): each copy of a component gets
		// its own, whose references point at the clones.
		static bool OwnSerializable(Type t)
		{
			return t.IsClass && !t.IsArray && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		static object CopySerializable(object v, Dictionary<Object, Object> map)
		{
			object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(v, null);
			foreach (var f in v.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				Object o = f.GetValue(copy) as Object, mapped;
				if ((object)o != null && map.TryGetValue(o, out mapped)) f.SetValue(copy, mapped);
			}
			return copy;
		}

		/// <summary>Ends the run as Unity quits: OnApplicationQuit to every script, the live objects destroyed (OnDisable, OnDestroy), then PlayerPrefs saved.</summary>
		public static void Quit()
		{
			foreach (var mb in Live()) mb.Call("OnApplicationQuit");
			foreach (var go in GameObject.sceneObjects.ToArray()) if (go.transform.parent == null && !go.destroyed) go.DestroyNow();
			PlayerPrefs.Save();
		}

		/// <summary>Ends the world: every object, pending call and coroutine is gone, the clock is at zero.</summary>
		public static void Reset()
		{
			// An object made while the others go (by an OnDestroy) goes too.
			for (int pass = 0; pass < 8 && GameObject.sceneObjects.Count > 0; pass++)
				foreach (var go in GameObject.sceneObjects.ToArray()) if (go.transform.parent == null) go.DestroyNow();
			GameObject.sceneObjects.Clear();
			behaviours.Clear(); invokes.Clear(); coroutines.Clear(); destroyQueue.Clear(); delayedDestroys.Clear(); requests.Clear();
			levelBuilders.Clear(); prefabBuilders.Clear(); assetBuilders.Clear(); levelNames.Clear();
			// Assets loaded before are gone, as in a new run: what the game kept of them reads as null.
			foreach (var asset in Resources.cache.Values) if ((object)asset != null) asset.destroyed = true;
			Resources.cache.Clear();
			pendingLevel = nextLevel = null;
			Time.time = Time.realtimeSinceStartup = 0; fixedLag = 0; Time.fixedDeltaTime = 0.02f; Time.frameCount = 0; Time.timeScale = 1; levelLoadTime = 0;
			Application.loadedLevelName = string.Empty;
			Application.quitRequested = false;
			Input.Clear();
			Physics.hits.Clear();
			PlayerPrefs.Reload();
		}
	}
}
