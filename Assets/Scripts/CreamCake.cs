using UnityEngine;

/// <summary>
/// The cream cake drawn over a CREAMCAKE tile; the stage (1 to 3) goes up with each hit.
/// </summary>
public class CreamCake : MonoBehaviour {
	public int m_Stage;

	public void SetCake(int stage) {
		m_Stage = stage;
	}

	public void Play12() {
		m_Stage = 2;
	}

	public void Play23() {
		m_Stage = 3;
	}
}
