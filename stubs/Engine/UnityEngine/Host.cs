// Stand-in for the Unity player loop. Host is what the player program (stubs/Player) and the tests drive: it
// registers scene builders and Resources assets, runs frames in Unity's order (Start, Update, coroutines,
// Animators, LateUpdate, end of frame, deferred Destroy, scene loads) and feeds input. Not Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class Host
	{
		public const float FrameTime = 1f / 60f;

		/// <summary>While true, new GameObjects are prefab assets: outside every scene, never awake.</summary>
		public static bool BuildingAssets;
		/// <summary>Exceptions caught in game code (logged as Unity does) since the last Reset.</summary>
		public static int ErrorCount;

		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();

		/// <summary>Destroys every object (with OnDisable/OnDestroy) and clears all engine state.</summary>
		public static void Reset(int seed = 0, string persistentDataPath = null)
		{
			foreach (SceneData s in new List<SceneData>(SceneData.s_Loaded))
				foreach (GameObject go in new List<GameObject>(s.m_Roots)) DestroyNow(go);
			if (SceneData.s_DontDestroy != null)
				foreach (GameObject go in new List<GameObject>(SceneData.s_DontDestroy.m_Roots)) DestroyNow(go);
			s_Behaviours.Clear();
			s_DestroyQueue.Clear();
			s_Coroutines.Clear();
			Animator.s_Animators.Clear();
			Camera.s_Cameras.Clear();
			SceneData.ResetAll();
			s_Resources.Clear();
			Time.ResetTime();
			Input.ResetInput();
			Random.InitState(seed);
			PlayerPrefs.ResetPrefs();
			Application.s_PersistentDataPath = persistentDataPath;
			ErrorCount = 0;
			BuildingAssets = false;
			Facebook.Unity.FB.ResetService();
			com.shephertz.app42.paas.sdk.csharp.App42API.ResetService();
		}

		// ---------------------------------------------------------------- object placement and life cycle

		internal static void Place(GameObject go)
		{
			if (BuildingAssets) { go.m_IsAsset = true; return; }
			SceneData s = SceneData.s_Building ?? SceneData.ActiveOrDefault();
			go.m_Scene = s;
			s.m_Roots.Add(go);
		}

		static GameObject Root(GameObject go)
		{
			return go.transform.root.gameObject;
		}

		/// <summary>True when life-cycle calls may run: live object, not in a scene that is still being built.</summary>
		static bool Live(GameObject go)
		{
			GameObject root = Root(go);
			return !root.m_IsAsset && !root.m_Destroyed && root.m_Scene != null && root.m_Scene != SceneData.s_Building;
		}

		internal static void Refresh(Component c) { Refresh(c.m_GameObject, false); }
		internal static void Refresh(GameObject go) { Refresh(go, true); }

		/// <summary>Brings Awake/OnEnable/OnDisable up to date with the active state of go (and its children).</summary>
		internal static void Refresh(GameObject go, bool children)
		{
			if (go.m_Destroyed || !Live(go)) return;
			bool active = go.activeInHierarchy;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed || go.m_Destroyed) continue;
				if (active && !c.m_Awoken)
				{
					c.m_Awoken = true;
					if (c is MonoBehaviour) { s_Behaviours.Add((MonoBehaviour)c); Call(c, "Awake"); }
				}
				Behaviour b = c as Behaviour;
				bool on = c.m_Awoken && active && (b == null || b.enabled) && !c.m_Destroyed;
				if (b != null)
				{
					if (on == b.m_EnabledActive) continue;
					b.m_EnabledActive = on;
					c.EngineEnabled(on);
					// Disabling a MonoBehaviour (enabled = false) stops its coroutines here,
					// unlike Unity, where they keep running until the object is deactivated or the
					// behaviour destroyed.
					if (!on && c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
					Call(c, on ? "OnEnable" : "OnDisable");
				}
			}
			if (children)
				foreach (Transform t in go.transform.m_Children.ToArray()) Refresh(t.m_GameObject, true);
		}

		internal static void Reparent(Transform t, Transform p)
		{
			GameObject go = t.m_GameObject, oldRoot = Root(go);
			SceneData scene = oldRoot.m_Scene;
			bool asset = oldRoot.m_IsAsset;
			if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
			else if (go.m_Scene != null) go.m_Scene.m_Roots.Remove(go);
			go.m_Scene = null;
			t.m_Parent = p;
			if (p != null) p.m_Children.Add(t);
			else if (asset) go.m_IsAsset = true;
			else { go.m_Scene = scene ?? SceneData.ActiveOrDefault(); go.m_Scene.m_Roots.Add(go); }
			Refresh(go);
		}

		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (s_Methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			s_Methods[key] = m;
			return m;
		}

		/// <summary>Calls a message method by name, as Unity does; an exception is logged and counted.</summary>
		internal static object Call(Object target, string method)
		{
			if (!(target is MonoBehaviour)) return null;
			MethodInfo m = FindMethod(target.GetType(), method);
			if (m == null) return null;
			try { return m.Invoke(target, null); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); return null; }
		}

		public static void LogException(Exception e)
		{
			ErrorCount++;
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// ---------------------------------------------------------------- instantiate

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (src == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(src, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			clone.name = src.name + "(Clone)";
			clone.transform.m_LocalPosition = position ?? src.transform.position;
			clone.transform.m_LocalRotation = rotation ?? src.transform.rotation;
			if (parent != null)
			{
				clone.transform.m_Parent = parent;
				parent.m_Children.Add(clone.transform);
				if (position == null) clone.transform.m_LocalPosition = src.transform.m_LocalPosition;
				else clone.transform.position = position.Value;
			}
			else Place(clone);
			Refresh(clone);
			return original is Component ? map[original] : clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, src.transform is RectTransform);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform, s = src.transform;
			t.m_LocalPosition = s.m_LocalPosition;
			t.m_LocalRotation = s.m_LocalRotation;
			t.m_LocalScale = s.m_LocalScale;
			if (s is RectTransform) ((RectTransform)t).sizeDelta = ((RectTransform)s).sizeDelta;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = go;
				go.m_Components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in s.m_Children)
			{
				if (child.m_Destroyed) continue;
				GameObject cc = CloneTree(child.m_GameObject, map);
				cc.transform.m_Parent = t;
				t.m_Children.Add(cc.transform);
			}
			return go;
		}

		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		/// <summary>The fields Unity serializes: public or [SerializeField], not static, not [NonSerialized].</summary>
		static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> list;
			if (s_Fields.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
						list.Add(f);
			s_Fields[type] = list;
			return list;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
			{
				object v = f.GetValue(from);
				bool copy;
				object n = CopyValue(v, map, depth, out copy);
				if (copy) f.SetValue(to, n);
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth, out bool copy)
		{
			copy = true;
			if (v == null) return null;
			if (v is Object)
			{
				Object o = (Object)v, mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type vt = v.GetType();
			// Structs are returned as they are, so a reference inside a struct field (a list, or
			// an Object in the cloned tree) still points at the original's, unlike Unity, which
			// copies serializable structs field by field and remaps such references.
			if (vt.IsValueType || v is string) return v;
			if (vt.IsArray)
			{
				Array a = (Array)v;
				Array r = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { bool c; r.SetValue(CopyValue(a.GetValue(i), map, depth, out c), i); }
				return r;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)v, r = (IList)Activator.CreateInstance(vt);
				foreach (object e in l) { bool c; r.Add(CopyValue(e, map, depth, out c)); }
				return r;
			}
			if (vt.IsDefined(typeof(SerializableAttribute), false) && !(vt.Namespace ?? "").StartsWith("System", StringComparison.Ordinal) && depth < 7 && !typeof(Delegate).IsAssignableFrom(vt))
			{
				object r = Activator.CreateInstance(vt, true);
				CopyFields(v, r, map, depth + 1);
				return r;
			}
			copy = false;
			return null;
		}

		// ---------------------------------------------------------------- destroy

		internal static void Destroy(Object obj, float t)
		{
			if (!obj) return;
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			// Destroying a Transform destroys its whole GameObject here, unlike Unity, which
			// refuses with an error and destroys nothing.
			if (comp is Transform) go = comp.gameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.m_GameObject);
				foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
				go.m_Destroyed = true;
				Transform tr = go.transform;
				if (tr.m_Parent != null) tr.m_Parent.m_Children.Remove(tr);
				else if (go.m_Scene != null) go.m_Scene.m_Roots.Remove(go);
			}
			else if (comp != null)
			{
				DestroyComponent(comp);
				comp.m_GameObject.m_Components.Remove(comp);
			}
			else obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			Behaviour b = c as Behaviour;
			if (b != null && b.m_EnabledActive)
			{
				b.m_EnabledActive = false;
				c.EngineEnabled(false);
				Call(c, "OnDisable");
			}
			if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
			if (c.m_Awoken) Call(c, "OnDestroy");
			c.m_Destroyed = true;
		}

		static void ProcessDestroys()
		{
			for (int i = 0; i < s_DestroyQueue.Count; i++)
			{
				if (s_DestroyQueue[i].Value > Time.time + 1e-4f) continue;
				Object o = s_DestroyQueue[i].Key;
				s_DestroyQueue.RemoveAt(i--);
				DestroyNow(o);
			}
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			// A child object is passed over with no message, unlike Unity, which warns that
			// DontDestroyOnLoad only works for root objects.
			if (go == null || go.transform.m_Parent != null || go.m_Scene == null) return;
			go.m_Scene.m_Roots.Remove(go);
			go.m_Scene = SceneData.DontDestroy();
			go.m_Scene.m_Roots.Add(go);
		}

		/// <summary>Every live root object: the loaded scenes in load order, then the DontDestroyOnLoad ones.</summary>
		public static IEnumerable<GameObject> Roots()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (SceneData s in SceneData.s_Loaded) all.AddRange(s.m_Roots);
			if (SceneData.s_DontDestroy != null) all.AddRange(SceneData.s_DontDestroy.m_Roots);
			return all.FindAll(g => !g.m_Destroyed);
		}

		internal static Object FindObjectOfType(Type type)
		{
			foreach (GameObject root in Roots())
			{
				Object found = FindIn(root, type);
				if (found) return found;
			}
			return null;
		}

		static Object FindIn(GameObject go, Type type)
		{
			if (!go.activeInHierarchy) return null;
			Component c = go.GetComponent(type);
			if (c) return c;
			foreach (Transform t in go.transform.m_Children)
			{
				Object o = FindIn(t.m_GameObject, type);
				if (o) return o;
			}
			return null;
		}

		// ---------------------------------------------------------------- frames

		/// <summary>Runs one frame in Unity's order.</summary>
		public static void Frame()
		{
			// No FixedUpdate, physics or rendering step runs in a frame, unlike Unity's player
			// loop, so FixedUpdate methods are never called.
			Time.Advance();
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (b.m_Started || b.m_Destroyed || !b.m_EnabledActive) continue;
				b.m_Started = true;
				IEnumerator e = Call(b, "Start") as IEnumerator;
				if (e != null) StartCoroutine(b, e);
			}
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_Started && !b.m_Destroyed && b.m_EnabledActive) Call(b, "Update");
			RunCoroutines(false);
			SceneData.AdvanceAsync();
			foreach (Animator a in Animator.s_Animators.ToArray()) a.Advance(Time.deltaTime);
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_Started && !b.m_Destroyed && b.m_EnabledActive) Call(b, "LateUpdate");
			RunCoroutines(true);
			ProcessDestroys();
			SceneData.ProcessLoads();
			Input.EndFrame();
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		/// <summary>Runs frames until the given game time has passed.</summary>
		public static void Wait(float seconds)
		{
			float end = Time.time + seconds - 1e-4f;
			do Frame(); while (Time.time < end);
		}

		/// <summary>Registers what Resources.Load(path) returns (prefabs, materials...).</summary>
		public static void RegisterResource(string path, Object asset) { s_Resources[path] = asset; }
		internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();

		/// <summary>Registers the builder that SceneManager calls to load the scene of that name.</summary>
		public static void RegisterScene(string name, Action build) { SceneData.s_Builders[name] = build; }

		/// <summary>Loads a scene at once (as the player does with the first scene) and runs Awake in it.</summary>
		public static void LoadFirstScene(string name)
		{
			SceneManager.LoadScene(name);
			SceneData.ProcessLoads();
		}

		/// <summary>Saves PlayerPrefs, as Unity does when the player quits.</summary>
		public static void Quit() { PlayerPrefs.Save(); }
	}
}
