// Stand-in for Unity's scene management. A scene is loaded by calling the builder the host registered under
// its name; the objects it creates get Awake once the whole scene is built. LoadScene takes effect at the end
// of the frame; LoadSceneAsync reports progress 0.9 until allowSceneActivation, then loads. Unloading the
// active scene makes another loaded scene active; unloading a scene that is not loaded is logged and ignored.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal float m_Progress;
		internal bool m_Done;
		internal int m_Frame = Time.frameCount;
		internal SceneData m_Scene;
		public bool allowSceneActivation { get; set; } = true;
		public float progress { get { return m_Progress; } }
		public bool isDone { get { return m_Done; } }
	}

	internal class SceneData
	{
		internal static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
		internal static SceneData s_Active, s_Building, s_DontDestroy;
		static readonly List<KeyValuePair<SceneData, LoadSceneMode>> s_Pending = new List<KeyValuePair<SceneData, LoadSceneMode>>();
		static readonly List<AsyncOperation> s_Async = new List<AsyncOperation>();

		internal readonly string m_Name;
		internal readonly List<GameObject> m_Roots = new List<GameObject>();
		internal bool m_Loaded;

		SceneData(string name) { m_Name = name; }

		internal static void ResetAll()
		{
			s_Loaded.Clear(); s_Pending.Clear(); s_Async.Clear(); s_Builders.Clear();
			s_Active = s_Building = s_DontDestroy = null;
		}

		internal static SceneData DontDestroy()
		{
			if (s_DontDestroy == null) s_DontDestroy = new SceneData("DontDestroyOnLoad") { m_Loaded = true };
			return s_DontDestroy;
		}

		internal static SceneData ActiveOrDefault()
		{
			if (s_Active == null)
			{
				s_Active = new SceneData("Untitled") { m_Loaded = true };
				s_Loaded.Add(s_Active);
			}
			return s_Active;
		}

		internal static SceneData Find(string name)
		{
			foreach (SceneData s in s_Loaded) if (s.m_Name == name) return s;
			foreach (KeyValuePair<SceneData, LoadSceneMode> p in s_Pending) if (p.Key.m_Name == name) return p.Key;
			foreach (AsyncOperation op in s_Async) if (op.m_Scene.m_Name == name) return op.m_Scene;
			return null;
		}

		internal static SceneData Request(string name, LoadSceneMode mode, bool async)
		{
			if (!s_Builders.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			SceneData s = new SceneData(name);
			if (!async) s_Pending.Add(new KeyValuePair<SceneData, LoadSceneMode>(s, mode));
			return s;
		}

		internal static AsyncOperation RequestAsync(string name, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			op.m_Scene = Request(name, mode, true);
			if (op.m_Scene != null) s_Async.Add(op);
			return op;
		}

		internal static void AdvanceAsync()
		{
			foreach (AsyncOperation op in s_Async)
				if (op.m_Frame < Time.frameCount) op.m_Progress = 0.9f;
		}

		/// <summary>End of frame: scene loads requested by LoadScene, and async loads allowed to activate.</summary>
		internal static void ProcessLoads()
		{
			foreach (AsyncOperation op in s_Async.ToArray())
			{
				if (op.m_Progress < 0.9f || !op.allowSceneActivation) continue;
				s_Async.Remove(op);
				Load(op.m_Scene, LoadSceneMode.Additive);
				op.m_Progress = 1f;
				op.m_Done = true;
			}
			while (s_Pending.Count > 0)
			{
				KeyValuePair<SceneData, LoadSceneMode> p = s_Pending[0];
				s_Pending.RemoveAt(0);
				Load(p.Key, p.Value);
			}
		}

		static void Load(SceneData s, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (SceneData old in s_Loaded.ToArray()) Unload(old, true);
			Debug.Log("Scene loaded: " + s.m_Name);
			s_Loaded.Add(s);
			s.m_Loaded = true;
			if (s_Active == null || mode == LoadSceneMode.Single) s_Active = s;
			s_Building = s;
			try { s_Builders[s.m_Name](); }
			catch (Exception e) { Host.LogException(e); }
			finally { s_Building = null; }
			foreach (GameObject go in s.m_Roots.ToArray()) Host.Refresh(go);
		}

		internal static bool Unload(SceneData s, bool now = false)
		{
			if (s == null || !s.m_Loaded || s == s_DontDestroy) return false;
			s.m_Loaded = false;
			s_Loaded.Remove(s);
			foreach (GameObject go in s.m_Roots.ToArray()) { if (now) Host.DestroyNow(go); else Object.Destroy(go); }
			if (s_Active == s) s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
			return true;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal SceneData m_Data;
		public string name { get { return m_Data != null ? m_Data.m_Name : null; } }
		public bool isLoaded { get { return m_Data != null && m_Data.m_Loaded; } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { m_Data = SceneData.s_Active }; }
		public static Scene GetSceneByName(string name) { return new Scene { m_Data = SceneData.Find(name) }; }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { SceneData.Request(sceneName, mode, false); }
		/// <summary>
		/// If the scene has no builder, the error is logged and an operation with no scene is
		/// returned. That operation is never added to the list, so it never completes. In the same
		/// case Unity returns null.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return SceneData.RequestAsync(sceneName, mode); }

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded) return false;
			SceneData.s_Active = scene.m_Data;
			return true;
		}

		public static bool UnloadScene(string sceneName)
		{
			SceneData s = SceneData.Find(sceneName);
			if (s == null || !s.m_Loaded)
			{
				Debug.Log("Scene to unload is invalid: " + sceneName);
				return false;
			}
			// The only loaded scene can be unloaded here, which leaves no active scene. Unity
			// refuses to unload the last loaded scene and returns false.
			return SceneData.Unload(s);
		}
	}
}
