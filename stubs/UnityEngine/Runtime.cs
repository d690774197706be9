// Engine stand-in (UnityEngine): application, levels, player prefs, resources, input, screen,
// logging and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, MetroPlayerARM, MetroPlayerX86, MetroPlayerX64, WP8Player }
	public enum SystemLanguage { Arabic, Chinese, English, French, German, Italian, Japanese, Portuguese, Russian, Spanish, Turkish, Unknown }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get; internal set; }
		/// <summary>
		/// Always true here, and isEditor always false; in Unity, isPlaying is false in the editor
		/// outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isLoadingLevel { get { return EngineLoop.pendingLevel != null; } }
		public static bool runInBackground;
		public static int targetFrameRate = -1;
		public static string version = "1.0";
		public static string unityVersion = "4.6.0";

		/// <summary>The folder of saved data: the GAME_DATA_DIR setting, else a folder under the user's data.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cargame");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static string temporaryCachePath { get { return persistentDataPath; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		public static void LoadLevel(string name) { EngineLoop.RequestLevel(name, null); }
		public static void LoadLevel(int index) { LoadLevel(EngineLoop.levelNames[index]); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			EngineLoop.RequestLevel(name, op);
			return op;
		}
		public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(EngineLoop.levelNames[index]); }
		/// <summary>
		/// Only logs the address in this stub, unlike Unity, which opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		// The run ends after this frame: the host then calls EngineLoop.Quit.
		public static void Quit() { quitRequested = true; }
		public static bool quitRequested;
	}

	/// <summary>A real store of keys, saved to PlayerPrefs.txt under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Store
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char n = s[++i];
				sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			return sb.ToString();
		}

		internal static void Reload() { values = null; }

		public static void SetString(string key, string value) { Store[key] = "s" + value; }
		public static void SetInt(string key, int value) { Store[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Store[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture); }

		public static string GetString(string key, string defaultValue)
		{
			string v;
			return Store.TryGetValue(key, out v) && v[0] == 's' ? v.Substring(1) : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static int GetInt(string key, int defaultValue)
		{
			string v;
			return Store.TryGetValue(key, out v) && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
		}
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v;
			return Store.TryGetValue(key, out v) && v[0] == 'f' ? float.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static bool HasKey(string key) { return Store.ContainsKey(key); }
		public static void DeleteKey(string key) { Store.Remove(key); }
		public static void DeleteAll() { Store.Clear(); }

		/// <summary>
		/// Nothing reaches disk until Save is called here, whereas Unity also writes preferences
		/// when the application quits.
		/// </summary>
		public static void Save()
		{
			File.WriteAllLines(FilePath, Store.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
		}
	}

	/// <summary>Loads what a registered prefab builder makes, else a blank placeholder of the asked type.</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		/// <summary>
		/// Where Unity returns null for a missing path, this stub falls back to a built prefab, a
		/// built asset or a blank placeholder.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object o;
			if (cache.TryGetValue(key, out o) && o != null) return o;
			var prefab = typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object)
				? EngineLoop.BuildPrefab(path) : null;
			if (prefab != null) o = typeof(Component).IsAssignableFrom(type) ? (Object)prefab.GetComponent(type) : prefab;
			else o = EngineLoop.BuildAsset(path, type) ?? Placeholder(path, type);
			if (o != null) o.name = Path.GetFileName(path);
			cache[key] = o;
			return o;
		}

		static Object Placeholder(string path, Type type)
		{
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				EngineLoop.buildingAsset++;
				try
				{
					var go = new GameObject(Path.GetFileName(path));
					return typeof(Component).IsAssignableFrom(type) ? (type == typeof(Transform) ? go.transform : (Object)go.AddComponent(type)) : go;
				}
				finally { EngineLoop.buildingAsset--; }
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
			if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(1, 1);
			return type.IsAbstract ? null : (Object)Activator.CreateInstance(type, true);
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// Finishes at once with a synchronous load, unlike Unity, which loads in the background.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type), finished = true }; }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { finished = true }; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Debug
	{
		public static bool isDebugBuild = true;
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
		/// <summary>
		/// The draw methods and Break have empty bodies here; Unity draws lines in the Scene view,
		/// and Break pauses the editor.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c, float duration) { }
		public static void DrawRay(Vector3 a, Vector3 d) { }
		public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
		public static void DrawRay(Vector3 a, Vector3 d, Color c, float duration) { }
		public static void Break() { }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 in this stub; Unity reports the real screen or window size.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 160;
		public static int sleepTimeout;
		public static bool fullScreen;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Menu,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		Mouse0, Mouse1, Mouse2,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	/// <summary>Input fed by the host or a test: nothing is pressed unless they say so.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pressNext = new HashSet<KeyCode>(), releaseNext = new HashSet<KeyCode>();
		static readonly HashSet<string> buttonsHeld = new HashSet<string>();
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 acceleration;
		public static Vector3 mousePosition;
		public static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static bool multiTouchEnabled;
		public static Touch GetTouch(int i) { return touches[i]; }

		/// <summary>Presses a key: down on the next frame, held until Release.</summary>
		public static void Press(KeyCode key) { pressNext.Add(key); }
		/// <summary>Releases a key on the next frame.</summary>
		public static void Release(KeyCode key) { releaseNext.Add(key); }
		public static void SetButton(string name, bool pressed) { if (pressed) buttonsHeld.Add(name); else buttonsHeld.Remove(name); }

		internal static void BeginFrame()
		{
			down.Clear(); up.Clear();
			foreach (var k in pressNext) if (held.Add(k)) down.Add(k);
			foreach (var k in releaseNext) if (held.Remove(k)) up.Add(k);
			pressNext.Clear(); releaseNext.Clear();
		}

		internal static void Clear()
		{
			held.Clear(); down.Clear(); up.Clear(); pressNext.Clear(); releaseNext.Clear(); buttonsHeld.Clear(); axes.Clear();
			acceleration = Vector3.zero; mousePosition = Vector3.zero; touches = new Touch[0];
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(Parse(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
		/// <summary>
		/// An unknown key name gives KeyCode.None and so false, unlike Unity, which throws an
		/// ArgumentException.
		/// </summary>
		static KeyCode Parse(string name) { KeyCode k; return Enum.TryParse(name.Replace(" ", ""), true, out k) ? k : KeyCode.None; }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static bool GetButton(string name) { return buttonsHeld.Contains(name); }
		/// <summary>
		/// Reports the held state in this stub, so it stays true on every frame the button is held;
		/// Unity's is true only on the frame of the press.
		/// </summary>
		public static bool GetButtonDown(string name) { return buttonsHeld.Contains(name); }
		public static bool GetMouseButton(int b) { return GetKey(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonUp(int b) { return GetKeyUp(KeyCode.Mouse0 + b); }
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		/// <summary>
		/// Same as GetAxis here; in Unity, GetAxisRaw skips the smoothing that GetAxis applies.
		/// </summary>
		public static float GetAxisRaw(string name) { return GetAxis(name); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	/// <summary>
	/// Header, Range and Tooltip ignore their constructor arguments here; Unity keeps them in
	/// public fields that the inspector reads.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tip) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;
		public RequireComponent(Type t) { m_Type0 = t; }
		public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
	}
}
