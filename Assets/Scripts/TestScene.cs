/*
 * Spawns 1000 prefab copies at the origin per call, loading the prefab from Resources each time or
 * reusing the last loaded one, and can reload the scene.
 */
using UnityEngine;

public class TestScene : MonoBehaviour {

	GameObject m_GO;

	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {	
	}

	public void Load() {
		for (int i = 0; i < 1000; i++) {
			m_GO = Resources.Load<GameObject>("Prefab/FxCookie");
			GameObject.Instantiate(m_GO, Vector3.zero, Quaternion.identity);
		}
	}

	/// <summary>
	/// Uses the prefab that Load stored in m_GO, so Load must run first.
	/// </summary>
	public void Instantiate() {
		for (int i = 0; i < 1000; i++) {
			GameObject.Instantiate(m_GO, Vector3.zero, Quaternion.identity);
		}
	}

	public void ReloadScene() {
		UnityEngine.SceneManagement.SceneManager.LoadScene("TestScene");
	}
}
