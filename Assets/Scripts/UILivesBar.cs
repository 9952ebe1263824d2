/*
 * Each frame copies the lives and next-life timer strings from GameManager into two Text fields,
 * and hides the add button while the timer reads FULL.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILivesBar : MonoBehaviour {

	public Text m_UITextTimer;
	public Text m_UITextLives;
	public Button m_ButtonAdd;

	public UILivesBar ()
	{

	}
	
	void  Start ()
	{
}
	
	void  Update ()
	{
		string lives = GameManager.Instance.GetCurrentLives();
		string timer = GameManager.Instance.GetTimeToNextLive();
		// Assign only on change, to avoid rewriting unchanged text.
		if (lives != m_UITextLives.text) {
		  m_UITextLives.text = lives;
		}

		if (timer != m_UITextTimer.text) {
		  m_UITextTimer.text = timer;
		}

		if (string.Compare(timer, "FULL") == 0) {
		   m_ButtonAdd.gameObject.SetActive(false);
		} else {
			m_ButtonAdd.gameObject.SetActive(true);
		}
	}
}
