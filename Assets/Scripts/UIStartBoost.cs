/*
 * Drives a pre-level boost toggle. A click selects the boost only while GameManager reports uses
 * left; otherwise it opens the boost popup to get more. Refresh redraws either the check mark or
 * the remaining count.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIStartBoost : MonoBehaviour
{
	public Text m_TextLeft;
	public Image m_CheckImage;
	public int m_StartBoostID;
    
	private bool m_IsSelected = false;
	public bool IsSelected
	{
		get
		{
			return m_IsSelected;
		}
		set
		{
			m_IsSelected = value;
		}
	}

	public UIPopup m_ShopPopup;

	public UIPopup m_BoostPopup;

	// Use this for initialization
	void Start ()
	{
        Refresh(false);
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void OnClick ()
	{
		SoundManager.Instance.PlayButtonClick ();
		// Deselecting needs no count check.
		if (m_IsSelected) {
			m_IsSelected = false;
			Refresh ();
		} else {
			int left = GameManager.Instance.GetStartBoostLeft (m_StartBoostID);
			if (left > 0) {
				m_IsSelected = true;
				Refresh ();
			} else {
				// The panel is shown first, then told which boost to offer.
				m_BoostPopup.Show ();
				m_BoostPopup.GetComponent<UIPanelBooster> ().SetBoostID (1, m_StartBoostID);
			}
		}
	}
	
	/// <summary>
	/// Passing true drops any selection before drawing, so the count shows again.
	/// </summary>
	public void Refresh(bool forceNew = false)
	{
		if (forceNew) {
			m_IsSelected = false;
		}
		if (m_IsSelected) {
			m_CheckImage.gameObject.SetActive(true);
			m_TextLeft.gameObject.SetActive(false);
		} else {
			m_CheckImage.gameObject.SetActive(false);
			m_TextLeft.gameObject.SetActive(true);
		
			int left = GameManager.Instance.GetStartBoostLeft(m_StartBoostID);
			// A count of zero or below shows "+" instead of a number.
			if (left > 0) {
				m_TextLeft.text = left.ToString ();
			} else {
				m_TextLeft.text = "+";
			}
		}
	}
}
