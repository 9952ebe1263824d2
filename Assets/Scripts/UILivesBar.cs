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
		// Polled every frame; each label is written only when its string changes, and the add
		// button shows unless the timer text is exactly "FULL".
		string s = GameManager.Instance.GetCurrentLives();
		string t = GameManager.Instance.GetTimeToNextLive();
		if (s != m_UITextLives.text) {
		  m_UITextLives.text = s;
		}

		if (t != m_UITextTimer.text) {
		  m_UITextTimer.text = t;
		}

		if (string.Compare(t, "FULL") == 0) {
		   m_ButtonAdd.gameObject.SetActive(false);
		} else {
			m_ButtonAdd.gameObject.SetActive(true);
		}
	}
}
