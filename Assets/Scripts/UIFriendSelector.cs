/*
 * One selectable friend row. SetInfo fills in the name and avatar, clicks or SetChecked set the
 * selection, and a caller reads GetFacebookID and IsSelected to collect the chosen friends.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFriendSelector : MonoBehaviour
{
	private string m_FacebookID; 
	private string m_Name;
	public FriendAvatar m_FriendAvatar; 
	public Text m_NameText; 
	public Image m_Icon; 
	/// <summary>
	/// Starts false, so a new row stays unchecked until it is clicked or SetChecked(true) is
	/// called.
	/// </summary>
	private bool m_Selected;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}

	public void SetInfo( string name, string id )
	{
		m_Name = name; 
		m_FacebookID = id;
		m_NameText.text = name;  
		m_FriendAvatar.SetFacebookID ( id ); 
	}//end SetInfo() 

	public void SetChecked ( bool check )
	{
		m_Selected = check;
		RefreshCheckIcon(); 
	}

	private void RefreshCheckIcon()
	{
		// The check icon is shown only while the row is selected.
		if ( m_Selected )
		{
			m_Icon.gameObject.SetActive ( true ); 
		}
		else 
		{
			m_Icon.gameObject.SetActive ( false ); 
		} 
	}//end RefreshCheckIcon(); 

	public void OnClick()
	{
		SoundManager.Instance.PlayButtonClick();
		m_Selected = !m_Selected;
		RefreshCheckIcon(); 
	}//end OnClick()

	public string GetFacebookID()
	{
		return m_FacebookID;
	}//end GetFacebookID() 
	
	public bool IsSelected()
	{
		return m_Selected; 
	}//end IsSelected(); 
}//end UIFriendSelector{}
