using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Out-of-lives popup: lives left, time to the next life and the price of a full refill.
/// </summary>
public class UIAskForLives : MonoBehaviour {
	public Text m_LivesText;
	public Text m_TimerText;
	public Text m_PriceText;

	public void Refresh() {
		m_LivesText.text = GameManager.Instance.GetCurrentLives();
		m_TimerText.text = GameManager.Instance.GetTimeToNextLive();
		m_PriceText.text = GlobalConfig.FULL_LIVE.ToString();
	}
}
