using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GameObject pools by key. Spawn reuses an inactive object of the key or makes a new one from
/// the key's prefab; a key never preloaded takes its prefab from Resources "Prefab/&lt;key&gt;".
/// Despawn puts an object back in its pool; an object that came from no pool is destroyed.
/// </summary>
public static class SimplePool {
	private static Dictionary<string, GameObject> m_Prefabs = new Dictionary<string, GameObject>();
	private static Dictionary<string, Stack<GameObject>> m_Pools = new Dictionary<string, Stack<GameObject>>();
	private static Dictionary<GameObject, string> m_Keys = new Dictionary<GameObject, string>();

	public static void Preload(GameObject prefab, int qty, string key) {
		m_Prefabs[key] = prefab;
		while (GetPool(key).Count < qty) {
			Despawn(Create(key, Vector3.zero, Quaternion.identity));
		}
	}

	public static GameObject Spawn(string key, Vector3 pos, Quaternion rot) {
		Stack<GameObject> pool = GetPool(key);
		GameObject obj = null;
		// Objects destroyed while pooled (for example with their scene) are skipped.
		while (obj == null && pool.Count > 0) {
			obj = pool.Pop();
		}
		if (obj == null) {
			return Create(key, pos, rot);
		}
		obj.transform.position = pos;
		obj.transform.rotation = rot;
		obj.SetActive(true);
		// A reused tile drops the route, flags, scale, mask and animation of its last life.
		Tile tile = obj.GetComponent<Tile>();
		if (tile != null) tile.Reset();
		return obj;
	}

	public static void Despawn(GameObject obj) {
		string key;
		if (!m_Keys.TryGetValue(obj, out key)) {
			Object.Destroy(obj);
			return;
		}
		// Already back in its pool.
		if (!obj.activeSelf) return;
		obj.SetActive(false);
		GetPool(key).Push(obj);
	}

	public static void Release() {
		m_Prefabs.Clear();
		m_Pools.Clear();
		m_Keys.Clear();
	}

	private static Stack<GameObject> GetPool(string key) {
		Stack<GameObject> pool;
		if (!m_Pools.TryGetValue(key, out pool)) {
			pool = new Stack<GameObject>();
			m_Pools[key] = pool;
		}
		return pool;
	}

	private static GameObject Create(string key, Vector3 pos, Quaternion rot) {
		GameObject prefab;
		if (!m_Prefabs.TryGetValue(key, out prefab)) {
			prefab = Resources.Load<GameObject>("Prefab/" + key);
			m_Prefabs[key] = prefab;
		}
		GameObject obj = (GameObject)Object.Instantiate(prefab, pos, rot);
		m_Keys[obj] = key;
		return obj;
	}
}
