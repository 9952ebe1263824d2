using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// End-of-level panel. A win on the highest unlocked level unlocks the next one; its button opens
/// the level popup for the next level after a win, or the same level after a loss.
/// </summary>
public class UIPanelResult : MonoBehaviour {
	public Text m_TitleText;
	public Text m_ScoreText;
	public UIStarBar m_StarBar;
	public UILevelInfo m_LevelInfo;

	private int m_NextLevel;

	public void SetResult (int mode, bool win, int score, int star) {
		int level = GameManager.Instance.BoardInstance.CurrentLevel;
		m_TitleText.text = "Level " + level + (win ? " complete!" : " failed");
		m_ScoreText.text = score.ToString();
		m_NextLevel = level;

		if (win) {
			m_StarBar.PlayEffect(star);
			if (level < GlobalConfig.MAX_LEVEL) {
				if (level == GameManager.Instance.GetCurrentLevel()) {
					GameManager.Instance.SetCurrentLevel(level + 1);
					Refrigerator.Instance.HaveNewLevel = true;
				}
				m_NextLevel = level + 1;
			}
		}
		else {
			m_StarBar.ShowStar(0);
		}
	}

	public void OnContinue () {
		SoundManager.Instance.PlayButtonClick();
		GetComponent<UIPopup>().Hide();
		// Shown first: the popup's Awake, which finds its star bar, runs when it is first activated.
		m_LevelInfo.GetComponent<UIPopup>().Show();
		m_LevelInfo.SetLevelInfo(m_NextLevel);
	}
}
