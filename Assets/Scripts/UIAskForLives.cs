/*
 * Keeps the out-of-lives popup current and sells a full refill. Update redraws the labels every
 * frame so the countdown ticks. OnBuy either spends coins and refills, or opens the shop.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Out-of-lives popup: lives left, time to the next life and the price of a full refill.
/// </summary>
public class UIAskForLives : MonoBehaviour {
	public Text m_LivesText;
	public Text m_TimerText;
	public Text m_PriceText;

	public UIPopup m_ShopPopup;

	void Update() {
		Refresh();
	}

	public void Refresh() {
		m_LivesText.text = GameManager.Instance.GetCurrentLives();
		m_TimerText.text = GameManager.Instance.GetTimeToNextLive();
		m_PriceText.text = GlobalConfig.FULL_LIVE.ToString();
	}

	public void OnBuy() {
		SoundManager.Instance.PlayButtonClick();
		if (GameManager.Instance.GetCoin() >= GlobalConfig.FULL_LIVE) {
			GameManager.Instance.UseCoin(GlobalConfig.FULL_LIVE);
			// Adds lives one at a time up to the maximum, so 2 of 5 lives takes three AddLives
			// calls for one price.
			while (GameManager.Instance.GetLives() < GameManager.Instance.m_MaxLIves) {
				GameManager.Instance.AddLives();
			}
			EventTracker.Instance.BuyLive(GameManager.Instance.GetCurrentLevel());
			GetComponent<UIPopup>().Hide();
		} else {
			m_ShopPopup.Show();
		}
	}
}
