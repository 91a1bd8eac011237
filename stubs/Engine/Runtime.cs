// Stand-in for the game engine's runtime services: Application, PlayerPrefs, Resources, Time,
// Input, Debug, Random, SystemInfo and the device's Java bridge. Files go under the device's
// storage root (Cross.Android.UserData.ExternalStorageDirectory).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;

namespace UnityEngine {

	public enum RuntimePlatform { Android, IPhonePlayer }

	public enum SystemLanguage { English, Japanese, Unknown }

	public static class Application {
		public static string loadedLevelName = string.Empty;
		// What OpenURL and Quit were asked, for the host to read.
		public static readonly List<string> openedUrls = new List<string>();
		public static bool quitRequested;

		// The device's platform; the host may set it.
		public static RuntimePlatform platform = RuntimePlatform.Android;

		public static bool isPlaying {
			get { return true; }
		}

		public static string persistentDataPath {
			// The folder under Android/data is fixed as "app", where Unity on Android uses the
			// app's package name.
			get { return Path.Combine(Cross.Android.UserData.ExternalStorageDirectory, "Android", "data", "app", "files"); }
		}

		public static SystemLanguage systemLanguage {
			get {
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) {
				case "ja": return SystemLanguage.Japanese;
				case "en": return SystemLanguage.English;
				// Every other language reads as Unknown, where Unity names many more languages.
				default: return SystemLanguage.Unknown;
				}
			}
		}

		// Scenes are not written: loading one drops every object not kept and sets the name.
		public static void LoadLevel(string name) {
			foreach (GameObject go in Engine.objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keep)
					go.DestroyTree();
			loadedLevelName = name;
			Debug.Log("LoadLevel " + name);
		}

		public static void OpenURL(string url) {
			openedUrls.Add(url);
			Debug.Log("OpenURL " + url);
		}

		public static void Quit() {
			// The process keeps running after the flag is set, where Unity on a device ends the
			// app.
			quitRequested = true;
			Debug.Log("Quit");
			Engine.Broadcast("OnApplicationQuit", null);
		}

		// The renderer's stand-in: a blank PNG of the screen's size.
		public static void CaptureScreenshot(string path) {
			if (!Path.IsPathRooted(path))
				path = Path.GetFullPath(Path.Combine(persistentDataPath, path));
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// The image is always 640 by 1136 and all black, written at once, where Unity writes
			// the rendered screen at its real size.
			File.WriteAllBytes(path, BlankPng(640, 1136));
		}

		private static byte[] BlankPng(int width, int height) {
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = 0; y < height; y++)
					z.Write(new byte[1 + width * 3], 0, 1 + width * 3);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BigEndian(header, 0, width);
			BigEndian(header, 4, height);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void Chunk(MemoryStream png, string type, byte[] data) {
			byte[] buffer = new byte[12 + data.Length];
			BigEndian(buffer, 0, data.Length);
			for (int i = 0; i < 4; i++)
				buffer[4 + i] = (byte)type[i];
			Array.Copy(data, 0, buffer, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++) {
				crc ^= buffer[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			BigEndian(buffer, 8 + data.Length, (int)~crc);
			png.Write(buffer, 0, buffer.Length);
		}

		internal static void BigEndian(byte[] buffer, int at, int value) {
			for (int i = 0; i < 4; i++)
				buffer[at + i] = (byte)(value >> (24 - 8 * i));
		}
	}

	// Kept in a file under the storage root, so another root is another device.
	public static class PlayerPrefs {
		private static string loadedPath;
		private static Dictionary<string, string> values;

		private static Dictionary<string, string> Values {
			get {
				string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
				if (path != loadedPath) {
					loadedPath = path;
					values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) {
			string value;
			return Values.TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetInt(string key, int value) {
			Values[key] = value.ToString(CultureInfo.InvariantCulture);
			// Each setter writes the file at once, where Unity keeps changes in memory until Save
			// or quit.
			Save();
		}

		public static float GetFloat(string key, float defaultValue = 0) {
			string value;
			return Values.TryGetValue(key, out value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetFloat(string key, float value) {
			Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
			Save();
		}

		public static string GetString(string key, string defaultValue = "") {
			string value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value) {
			Values[key] = value;
			Save();
		}

		public static void Save() {
			Dictionary<string, string> v = Values;
			Directory.CreateDirectory(Path.GetDirectoryName(loadedPath));
			File.WriteAllText(loadedPath, JsonConvert.SerializeObject(v));
		}
	}

	public static class Resources {
		// A text asset from Resources/<name>.bytes|.txt|.json beside the game's assembly.
		public static Object Load(string name, Type type) {
			foreach (string ext in new[] { ".bytes", ".txt", ".json" }) {
				string path = Path.Combine(AppContext.BaseDirectory, "Resources", name + ext);
				if (File.Exists(path))
					return new TextAsset(File.ReadAllBytes(path)) { name = name };
			}
			return null;
		}
	}

	public static class Time {
		public static float time;
		public static int frameCount;

		public static float deltaTime {
			// Always a sixtieth of a second, where Unity measures each frame's real length.
			get { return 1f / 60f; }
		}

		public static float smoothDeltaTime {
			get { return 1f / 60f; }
		}
	}

	public enum KeyCode { None, Escape }

	public static class Input {
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) {
			return keys.Contains(key);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogError(object message) {
			Console.Error.WriteLine(message);
		}
	}

	public static class Random {
		private static readonly System.Random source = new System.Random();

		public static int Range(int min, int max) {
			return max <= min ? min : source.Next(min, max);
		}

		public static float Range(float min, float max) {
			return min + (float)source.NextDouble() * (max - min);
		}

		public static float value {
			get { return (float)source.NextDouble(); }
		}
	}

	public static class SystemInfo {
		public static string deviceModel {
			get { return Environment.MachineName; }
		}

		public static string operatingSystem {
			get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; }
		}
	}

	// The device's Java bridge: nothing is on the other side, so calls return empty values.
	public class AndroidJavaObject : IDisposable {
		public AndroidJavaObject() {
		}

		public T Call<T>(string method, params object[] args) {
			return Empty<T>();
		}

		public void Dispose() {
		}

		internal static T Empty<T>() {
			if (typeof(T) == typeof(string))
				return (T)(object)string.Empty;
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
				return (T)(object)new AndroidJavaObject();
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) {
		}

		public T GetStatic<T>(string field) {
			return Empty<T>();
		}

		public void CallStatic(string method, params object[] args) {
		}

		public T CallStatic<T>(string method, params object[] args) {
			return Empty<T>();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class WaitForEndOfFrame {
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {
	}
}
