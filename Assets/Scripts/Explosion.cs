using UnityEngine;

/// <summary>
/// Tile explosion effect: one of three sub-effects plays in the colour of the tile (0 to 5).
/// The caller returns it to the pool afterwards.
/// </summary>
public class Explosion : MonoBehaviour {
	public GameObject m_Single;
	public GameObject m_Long;
	public GameObject m_Big;
	public int m_Color;

	public void PlaySingleExplosion(int color) {
		Play(m_Single, color);
	}

	public void PlayLongExplosion(int color) {
		Play(m_Long, color);
	}

	public void PlayBigExplosion() {
		Play(m_Big, m_Color);
	}

	private void Play(GameObject effect, int color) {
		m_Color = color;
		m_Single.SetActive(effect == m_Single);
		m_Long.SetActive(effect == m_Long);
		m_Big.SetActive(effect == m_Big);
	}
}
