using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a number: a score popup, a turn counter or an id label.
/// </summary>
public class ScoreText : MonoBehaviour {
	public int m_Score;

	public void SetScore(int score) {
		m_Score = score;
		Text text = GetComponent<Text>();
		if (text != null) text.text = score.ToString();
	}
}
