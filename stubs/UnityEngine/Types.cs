// Stand-in for the Unity engine (UnityEngine): value types, assets, Resources, PlayerPrefs,
// Application, Time, Random, Debug, AudioSource, WWW and JsonUtility, as the game's scripts call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }
		/// <summary>
		/// Stores the angles as the x, y and z parts with w set to 1, not as a unit rotation; Unity
		/// converts the degrees into a real quaternion.
		/// </summary>
		public static Quaternion Euler(float x, float y, float z) { return new Quaternion { x = x, y = y, z = z, w = 1 }; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public override bool Equals(object o) { return o is Color c && c.r == r && c.g == g && c.b == b && c.a == a; }
		public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
		public static bool operator ==(Color x, Color y) { return x.Equals(y); }
		public static bool operator !=(Color x, Color y) { return !x.Equals(y); }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float Clamp01(float t) { return t < 0 ? 0 : t > 1 ? 1 : t; }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so every run draws the same sequence until InitState is called; Unity
		/// seeds its generator differently on each launch.
		/// </summary>
		private static System.Random random = new System.Random(0);
		public static void InitState(int seed) { random = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static int frameCount;
		public static float timeScale = 1f;
		/// <summary>
		/// Returns the game clock; Unity's value is real time, unaffected by timeScale.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { EngineHost.Log(message?.ToString()); }
		public static void LogError(object message) { EngineHost.Log("ERROR " + message); }
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		/// <summary>
		/// Every key reads as not held, unlike Unity, which reads the keyboard.
		/// </summary>
		public static bool GetKey(KeyCode key) { return false; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }
	public static class Screen { public static int sleepTimeout; }

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "device-" + Environment.MachineName; } }
		public static string deviceModel { get { return "console"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public static class Application
	{
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
		public static void LoadLevel(string name) { Engine.pendingScene = name; }
		public static void OpenURL(string url) { Debug.Log("open url " + url); }
	}

	/// <summary>Kept in memory; a null key holds nothing.</summary>
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static bool HasKey(string key) { return key != null && values.ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return key != null && values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return key != null && values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { if (key != null) values[key] = value; }
		public static void SetString(string key, string value) { if (key != null) values[key] = value; }
		public static void DeleteKey(string key) { if (key != null) values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		public static void Save() { }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public enum TextureFormat { ARGB32 }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>Lays the textures side by side; one rect per texture.</summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			// maximumAtlasSize is ignored, so the atlas width grows with the textures; Unity keeps
			// the atlas within that size.
			width = Math.Max(1, textures.Sum(t => t.width + padding));
			height = Math.Max(1, textures.Select(t => t.height).DefaultIfEmpty(1).Max());
			Rect[] rects = new Rect[textures.Length];
			float x = 0;
			for (int i = 0; i < textures.Length; i++) {
				rects[i] = new Rect(x / width, 0, (float)textures[i].width / width, (float)textures[i].height / height);
				x += textures[i].width + padding;
			}
			return rects;
		}
	}

	public class Shader : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
		public int renderQueue;
		/// <summary>
		/// The shader argument is ignored here; Unity builds the material from it.
		/// </summary>
		public Material(Shader shader) { }
	}

	public class Renderer : Component { public Material material = new Material(null); }
	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider { }
	public class TextMesh : Component { }

	public class Camera : Behaviour
	{
		public float aspect = 16f / 9f;
		public Rect rect;
		public void ResetAspect() { }
	}

	public class AudioClip : Object { public float length = 1f; }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		private float playingUntil = -1f;
		public bool isPlaying { get { return Time.time < playingUntil; } }
		public void Play() { playingUntil = Time.time + (clip != null ? clip.length : EngineHost.DefaultClipLength); }
		public void Stop() { playingUntil = -1f; }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		/// <summary>Text from the Resources folder, prefabs the host registered, and a blank texture for art.</summary>
		public static Object Load(string path, Type type)
		{
			// Any texture request gives a new blank 2 by 2 texture, even for a path that holds no
			// asset; Unity returns null in that case.
			if (typeof(Texture).IsAssignableFrom(type)) return new Texture2D(2, 2) { name = path };
			if (EngineHost.Prefabs.TryGetValue(path, out GameObject prefab)) {
				if (type == typeof(Object) || type == typeof(GameObject)) return prefab;
				return prefab.GetComponent(type);
			}
			if (type != typeof(Object) && type != typeof(TextAsset)) return null;
			string dir = Path.GetDirectoryName(Path.Combine(EngineHost.ResourcesPath, path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file != null) return new TextAsset { name = path, text = File.ReadAllText(file) };
			return type == typeof(Object) ? new Texture2D(2, 2) { name = path } : null;
		}
	}

	/// <summary>Reads file:// URLs at once; every other address answers with an error, as with no network.</summary>
	public class WWW : System.IDisposable
	{
		public readonly string url;
		public bool isDone = true;
		public string error;
		public byte[] bytes = new byte[0];

		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : null;
			if (path != null && File.Exists(path)) bytes = File.ReadAllBytes(path);
			else error = "Could not load " + url;
		}

		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public int size { get { return bytes.Length; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public Texture2D texture { get { return error == null ? new Texture2D(2, 2) { name = url } : null; } }
		/// <summary>
		/// Does nothing, so the texture keeps its size; Unity fills it with the downloaded image.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D tex) { }
		public void Dispose() { }
	}

	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene { public string name; }

	public static class SceneManager
	{
		public static void LoadScene(string name) { Engine.pendingScene = name; }
		public static Scene GetActiveScene() { return new Scene { name = EngineHost.ActiveScene }; }
	}
}

namespace UnityEngine.UI { }
