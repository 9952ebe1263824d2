/*
 * Panel that lists two sets of friends as selectable slots: friends already in the game, and
 * friends who can be invited, each in its own panel and root. Start builds both lists, shows the
 * invitable tab, and subscribes to "InvitableLoaded" and "IngameFriendLoaded", so each list is
 * rebuilt when ProfileManager reports new data. The tab buttons switch which panel and check mark
 * are visible and select every slot in that tab. OnAsk uses the visible tab to choose its action:
 * ids from the in-game tab go to AskLives, and ids from the invitable tab go to SendInvites.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPanelAsk : MonoBehaviour
{
	public GameObject m_FriendPrefab;

	public RectTransform m_IngameRoot;
	public RectTransform m_InviteAbleRoot;

    public GameObject m_PanelInviteAble;
    public GameObject m_PanelIngame;

    public Image m_CheckIngame;
    public Image m_CheckInviteAble;

    public StyleText m_Title;
    public StyleText m_ButtonText;

    List<UIFriendSelector> m_InviteAbleList = new List<UIFriendSelector>();
    List<UIFriendSelector> m_IngameList = new List<UIFriendSelector>();

	// Use this for initialization
	void Start ()
	{
		CreateInGameFriendList();
        CreateInviteAbleFriendList();

        // Opens on the invitable tab, which also plays the click sound even though no button was
        // pressed.
        OnAllFriends();

        EventManager.StartListening("InvitableLoaded", OnInvitableLoaded);
        EventManager.StartListening("IngameFriendLoaded", OnIngameFriendLoaded);
    }
	
	// Update is called once per frame
	void Update ()
	{

    }

    public void OnAsk()
    {
        SoundManager.Instance.PlayButtonClick();

        List<string> userList = new List<string>();

        // The visible panel decides the call, not the title set by ShowAsInvite or ShowAsAskLives.
        // With nothing selected, an empty list is still passed on.
        if (m_PanelIngame.activeInHierarchy)
        {
            int size = m_IngameList.Count;
            for (int i = 0; i < size; ++i)
            {
                if(m_IngameList[i].IsSelected())
                {
                    userList.Add(m_IngameList[i].GetFacebookID());
                }
            }

            ProfileManager.Instance.AskLives(userList);
        }
        else
        {
            int size = m_InviteAbleList.Count;
            for (int i = 0; i < size; ++i)
            {
                if (m_InviteAbleList[i].IsSelected())
                {
                    userList.Add(m_InviteAbleList[i].GetFacebookID());
                }
            }

            ProfileManager.Instance.SendInvites(userList);
        }
    }

    /// <summary>
    /// Switching to this tab marks every slot in it as selected, replacing any earlier choices in
    /// that tab.
    /// </summary>
    public void OnIngameFriends()
    {
        SoundManager.Instance.PlayButtonClick();

        m_PanelInviteAble.SetActive(false);
        m_PanelIngame.SetActive(true);
        
        m_CheckIngame.gameObject.SetActive(true);
        m_CheckInviteAble.gameObject.SetActive(false);

        int size = m_IngameList.Count;
        for(int i = 0; i < size; ++i)
        {
            m_IngameList[i].SetChecked(true);
        }
    }

    public void OnAllFriends()
    {
        SoundManager.Instance.PlayButtonClick();

        m_PanelInviteAble.SetActive(true);
        m_PanelIngame.SetActive(false);

        m_CheckIngame.gameObject.SetActive(false);
        m_CheckInviteAble.gameObject.SetActive(true);

        int size = m_InviteAbleList.Count;
        for (int i = 0; i < size; ++i)
        {
            m_InviteAbleList[i].SetChecked(true);
        }
    }

    public void OnInvitableLoaded()
    {
        CreateInviteAbleFriendList();
    }

    public void OnIngameFriendLoaded()
    {
        CreateInGameFriendList();
    }

    /// <summary>
    /// Old slots are destroyed first, so a repeated load event rebuilds the list instead of
    /// stacking duplicate slots.
    /// </summary>
    void CreateInGameFriendList()
    {
        // Clear all first.
        for (int i = 0; i < m_IngameList.Count; ++i)
        {
            GameObject.Destroy(m_IngameList[i].gameObject);
        }

        m_IngameList.Clear();

        int friendcount = ProfileManager.Instance.GetFriendCount();
        for(int i = 0; i < friendcount; ++i)        
        {
            Friend friend = ProfileManager.Instance.GetFriendByIndex(i);

            // Create Friend Slot.
            GameObject go = (GameObject)GameObject.Instantiate(m_FriendPrefab, Vector3.zero, Quaternion.identity);
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(m_IngameRoot);
            rt.localScale = new Vector3(1, 1, 1);

            int line = i / 2;
            if(i % 2 == 0)
            {
                rt.anchoredPosition = new Vector2(-185, -100 - line * 150);
            }
            else
            {
                rt.anchoredPosition = new Vector2(185, -100 - line * 150);
            }

            go.GetComponent<UIFriendSelector>().SetInfo(friend.name, friend.id);
            // The height follows the last row placed, so the scroll content grows row by row.
            m_IngameRoot.sizeDelta = new Vector2(m_IngameRoot.sizeDelta.x, 300 + line * 150);

            m_IngameList.Add(go.GetComponent<UIFriendSelector>());
        }
    }

    /// <summary>
    /// Same layout and rebuild as the in-game list, but filled from ProfileManager's invitable
    /// friends under m_InviteAbleRoot.
    /// </summary>
    void CreateInviteAbleFriendList()
    {
        // Clear all first.
        for (int i = 0; i < m_InviteAbleList.Count; ++i)
        {
            GameObject.Destroy(m_InviteAbleList[i].gameObject);
        }

        m_InviteAbleList.Clear();

        int friendcount = ProfileManager.Instance.GetInviteAbleFriendCount();
        for (int i = 0; i < friendcount; ++i)
        {
            InviteAbleFriend friend = ProfileManager.Instance.GetInviteAbleFriendByIndex(i);

            // Create Friend Slot.
            GameObject go = (GameObject)GameObject.Instantiate(m_FriendPrefab, Vector3.zero, Quaternion.identity);
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(m_InviteAbleRoot);
            rt.localScale = new Vector3(1, 1, 1);

            int line = i / 2;
            if (i % 2 == 0)
            {
                rt.anchoredPosition = new Vector2(-185, -100 - line * 150);
            }
            else
            {
                rt.anchoredPosition = new Vector2(185, -100 - line * 150);
            }

            go.GetComponent<UIFriendSelector>().SetInfo(friend.name, friend.id);
            m_InviteAbleRoot.sizeDelta = new Vector2(m_InviteAbleRoot.sizeDelta.x, 300 + line * 150);

            m_InviteAbleList.Add(go.GetComponent<UIFriendSelector>());
        }
    }

    public void Refresh()
    {
        OnAllFriends();
    }

    /// <summary>
    /// Both display modes reset to the invitable tab through Refresh and change only the title and
    /// the button label.
    /// </summary>
    public void ShowAsInvite()
    {
        Refresh(); 
        m_Title.SetText("Let's play together");
        m_ButtonText.SetText("Invite");
    }

    public void ShowAsAskLives()
    {
        Refresh(); 
        m_Title.SetText("Ask for lives");
        m_ButtonText.SetText("Ask");
    }

    public void PlayCloseSound()
    {
        SoundManager.Instance.PlayButtonClick();
    }
}
