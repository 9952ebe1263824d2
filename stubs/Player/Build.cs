// Helpers the scene and prefab builders use to create objects, placeholder art and animator data.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static class Build
	{
		/// <summary>A GameObject with the given components, under parent (or a root of the scene being built).</summary>
		public static GameObject Go(string name, GameObject parent, params Type[] components)
		{
			GameObject go = new GameObject(name, components);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			return go;
		}

		/// <summary>A UI object: its transform is a RectTransform.</summary>
		public static GameObject Ui(string name, GameObject parent, params Type[] components)
		{
			Type[] all = new Type[components.Length + 1];
			all[0] = typeof(RectTransform);
			components.CopyTo(all, 1);
			return Go(name, parent, all);
		}

		public static T Get<T>(this GameObject go) where T : Component
		{
			T c = go.GetComponent<T>();
			return c != null ? c : go.AddComponent<T>();
		}

		public static GameObject At(this GameObject go, float x, float y, float z = 0f)
		{
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		public static GameObject Off(this GameObject go)
		{
			go.SetActive(false);
			return go;
		}

		static readonly Dictionary<string, Sprite> s_Sprites = new Dictionary<string, Sprite>();

		/// <summary>A blank placeholder sprite: the art is not part of the source.</summary>
		public static Sprite Sprite(string name)
		{
			Sprite s;
			if (!s_Sprites.TryGetValue(name, out s)) s_Sprites[name] = s = new Sprite(name);
			return s;
		}

		public static Sprite[] Sprites(string prefix, int count)
		{
			Sprite[] list = new Sprite[count];
			for (int i = 0; i < count; i++) list[i] = Sprite(prefix + i);
			return list;
		}

		/// <summary>Builds a prefab: an asset outside every scene, never awake; Instantiate makes live copies.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build, string resourcePath = null)
		{
			bool was = Host.BuildingAssets;
			Host.BuildingAssets = true;
			try
			{
				GameObject go = new GameObject(name);
				build(go);
				if (resourcePath != null) Host.RegisterResource(resourcePath, go);
				return go;
			}
			finally { Host.BuildingAssets = was; }
		}

		/// <summary>An Animator on go with the given controller data.</summary>
		public static Animator Anim(this GameObject go, RuntimeAnimatorController controller)
		{
			Animator a = go.Get<Animator>();
			a.runtimeAnimatorController = controller;
			return a;
		}
	}
}
