using System.Collections;
using UnityEngine;

/// <summary>
/// Ice-cube crack effect. It goes back to its pool by itself one second after it is spawned.
/// </summary>
public class FxIceBreak : MonoBehaviour {
	public int m_From;
	public int m_To;

	void OnEnable() {
		StartCoroutine(ReturnToPool());
	}

	public void Play(int from, int to) {
		m_From = from;
		m_To = to;
	}

	private IEnumerator ReturnToPool() {
		yield return Yielders.Get(1f);
		SimplePool.Despawn(gameObject);
	}
}
