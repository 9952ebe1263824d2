using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bar on the level popup: the player's best score on that level.
/// </summary>
public class UIPlayerBar : MonoBehaviour {
	public Text m_ScoreText;

	public void SetLevel(int level) {
		m_ScoreText.text = GameManager.Instance.GetLevelScore(level).ToString();
	}
}
