// Stand-in for Unity's Time, Input, Debug, Application, PlayerPrefs and the small settings classes:
// a fixed time step, input set by the host for one frame, logs on standard output, and PlayerPrefs kept in
// memory and saved as a file in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static float s_Time, s_DeltaTime, s_TimeScale = 1f;
		static int s_FrameCount;
		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
		public static int frameCount { get { return s_FrameCount; } }
		internal static void Advance() { s_FrameCount++; s_DeltaTime = Host.FrameTime * s_TimeScale; s_Time += s_DeltaTime; }
		internal static void ResetTime() { s_Time = 0; s_DeltaTime = 0; s_TimeScale = 1f; s_FrameCount = 0; }
	}

	public enum KeyCode { Space = 32 }

	public static class Input
	{
		static Vector3 s_MousePosition;
		static bool s_MouseDown, s_MouseUp;
		static int s_Button;
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		/// <summary>
		/// Only the button given in the last SetMouse counts, so two buttons can't be down in the
		/// same frame, unlike Unity, which tracks each button apart.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == s_Button && s_MouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == s_Button && s_MouseUp; }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }

		/// <summary>Host input: a button (0 left, 1 right, 2 middle) goes down (or up) at this screen position for the next frame.</summary>
		public static void SetMouse(Vector3 position, bool down, int button = 0)
		{
			s_MousePosition = position;
			s_Button = button;
			if (down) s_MouseDown = true;
			else s_MouseUp = true;
		}
		public static void MoveMouse(Vector3 position) { s_MousePosition = position; }
		/// <summary>Host input: a key is pressed this frame and released the next.</summary>
		public static void SetKey(KeyCode key, bool down) { (down ? s_KeysDown : s_KeysUp).Add(key); }

		internal static void EndFrame() { s_MouseDown = s_MouseUp = false; s_KeysDown.Clear(); s_KeysUp.Clear(); }
		internal static void ResetInput() { EndFrame(); s_MousePosition = Vector3.zero; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Host.LogException(e); }
	}

	public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		internal static string s_PersistentDataPath;
		/// <summary>
		/// Always LinuxPlayer, whatever the machine, unlike Unity, which reports the platform it
		/// runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>
		/// Setting it changes no frame timing here, unlike Unity, where it limits the frame rate.
		/// </summary>
		public static int targetFrameRate { get; set; }

		/// <summary>The environment variable PERSISTENT_DATA_PATH, else the folder PlayerData in the working directory.</summary>
		public static string persistentDataPath
		{
			get
			{
				string p = s_PersistentDataPath ?? Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>
		/// Only logs the URL, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return ((uint)Environment.MachineName.GetHashCode()).ToString("x8") + "-" + Environment.UserName; }
		}
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed portrait size, unlike Unity, which reports the actual screen or window size.
		/// </summary>
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_Prefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Prefs
		{
			get
			{
				if (s_Prefs == null)
					s_Prefs = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				return s_Prefs;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			JsonElement v;
			return Prefs.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			JsonElement v;
			return Prefs.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}
		public static void SetInt(string key, int value) { Prefs[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetString(string key, string value) { Prefs[key] = JsonSerializer.SerializeToElement(value); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs, new JsonSerializerOptions { WriteIndented = true })); }

		/// <summary>All keys and values, for the player's `prefs` command.</summary>
		public static IEnumerable<KeyValuePair<string, string>> All()
		{
			List<string> keys = new List<string>(Prefs.Keys);
			keys.Sort(StringComparer.Ordinal);
			foreach (string k in keys) yield return new KeyValuePair<string, string>(k, Prefs[k].ToString());
		}

		internal static void ResetPrefs() { s_Prefs = null; }
	}
}
