using UnityEngine;
using UnityEngine.UI;

public class UIMessageBox: MonoBehaviour {

	public Text m_MessageText;

	// Use this for initialization
	void  Start ()
	{
	}
	
	// Update is called once per frame
	void  Update ()
	{
	
	}

	/// <summary>
	/// Sets the text before opening; the popup component must sit on this object.
	/// </summary>
	public void Show(string s)
	{
	    m_MessageText.text = s;
	    GetComponent<UIPopup>().Show();
	}

	public void Hide()
	{
		// The click sound plays before the popup closes.
		SoundManager.Instance.PlayButtonClick();
	    GetComponent<UIPopup>().Hide();
	}
}
