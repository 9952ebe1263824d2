/*
 * Fills a level-details popup from a level number and starts that level. SetLevelInfo stores the
 * level and shows its number, target-type sprite and description, player bar, world mini-map,
 * earned stars and start-boost buttons. OnPlay hands the level, the current scene name and the
 * chosen start boosts to the Refrigerator singleton and adds the loading scene, or opens the
 * buy-lives popup when no lives remain. Inviting without a Facebook login first starts the login
 * and sets a flag, so that the "DataSyncComplete" event opens the invite popup; Awake subscribes
 * to that event and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class UILevelInfo : MonoBehaviour
{
	private int m_Level;

	public StyleText m_LevelText;

	public Sprite[] m_ModeSprite;
	public Image m_ModeImage;
	public Text m_ModeDesText;

	public RectTransform m_Root;

	public GameObject m_FriendSlotPrefab;

	public UIPlayerBar m_PlayerBar;
	public Image m_MiniMap;

	public string[] m_MiniMapSpritePath;

	private UIStarBar m_StarBar;

	public UIStartBoost[] m_StartBoosts;

	public UIPopup m_BuyLifePopup;
	public UIPopup m_InvitePopup;

	private bool m_WaitToInvite = false;

	// Use this for initialization
	void Awake ()
	{
		// The star bar is looked up by the child name "StarBar", so renaming that child leaves the
		// lookup without a result and this line fails.
		m_StarBar = transform.FindChild("StarBar").GetComponent<UIStarBar>();
		EventManager.StartListening("DataSyncComplete", OnFBLogined);
	}

	void OnDestroy ()
	{
		EventManager.StopListening("DataSyncComplete", OnFBLogined);
	}

	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void OnClose()
	{
		SoundManager.Instance.PlayButtonClick();
		GetComponent<UIPopup>().Hide();
	}

	public void OnPlay()
	{
		SoundManager.Instance.PlayButtonClick();

		// With zero lives nothing is stored and no scene loads; the buy-life popup is shown and
		// refreshed instead.
		if(GameManager.Instance.GetLives() > 0)
		{
			Refrigerator.Instance.LevelToPlay = m_Level;

			Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
			Refrigerator.Instance.NextScene = "PlayScene";

			// The loading scene is added on top of this one, and it later unloads
			// Refrigerator.PreviousScene, the scene recorded just above.
			SceneManager.LoadScene("LoadingScene", LoadSceneMode.Additive);

			// Slot i of PreboostSelect mirrors m_StartBoosts[i], so it needs at least as many
			// entries as m_StartBoosts.
			for(int i = 0; i < m_StartBoosts.Length; ++i)
			{
				if(m_StartBoosts[i].IsSelected)
				{
					Refrigerator.Instance.PreboostSelect[i] = true;
				}
				else
				{
					Refrigerator.Instance.PreboostSelect[i] = false;
				}
			}

			if(GameManager.Instance.UIProgMapInstance)
			{
				GameManager.Instance.UIProgMapInstance.IsLockBackButton = true;
			}
		}
		else
		{
			m_BuyLifePopup.Show();
			m_BuyLifePopup.GetComponent<UIAskForLives>().Refresh();
		}
	}

	public void SetLevelInfo(int level)
	{
		m_Level = level;
		m_LevelText.SetText("Level " + level.ToString());

		LevelInfo levelinfo = LevelInfo.GetLevelInfo(level);

		// The target type's integer value indexes m_ModeSprite, so the sprite order must follow
		// the enum order.
		m_ModeImage.sprite = m_ModeSprite[(int)levelinfo.m_LevelTarget.m_TargetType];
		m_ModeImage.SetNativeSize();

		// A target type outside these four cases leaves whatever description was set before.
		switch(levelinfo.m_LevelTarget.m_TargetType)
		{
			case LevelTargetType.ORDER:
				m_ModeDesText.text = "Complete " + levelinfo.m_LevelTarget.m_TypeNeed.Count + " orders!"; break;
			case LevelTargetType.ICE_CREAM:
				m_ModeDesText.text = "Find all the fish!!"; break;
			case LevelTargetType.COOKIE:
				m_ModeDesText.text = "Crack all the cookies!!"; break;
			case LevelTargetType.BOSS:
				m_ModeDesText.text = "Defeat the Queen!!"; break;
		}

		m_PlayerBar.SetLevel (level);


		// Fifteen levels per world, counted from 1: levels 1 to 15 give world 0, and level 16
		// gives (16-1)/15 = 1. m_MiniMapSpritePath needs an entry for every world.
		int world = (level - 1) / 15;
		Debug.Log(m_MiniMapSpritePath[world]);
		m_MiniMap.GetComponent<MyImageLoader>().m_Path = m_MiniMapSpritePath[world];
		m_MiniMap.gameObject.SetActive(true);
		m_MiniMap.GetComponent<MyImageLoader>().Refresh();
		m_MiniMap.transform.localScale = new Vector3(1.33f, 1.33f, 1.33f);

		m_StarBar.ShowStar(GameManager.Instance.GetLevelResult(level));

		// Exactly three start boosts are refreshed, so m_StartBoosts must hold at least three.
		for(int i = 0; i < 3; ++i)
		{
			m_StartBoosts[i].Refresh(true);
		}
	}

	public void OnStartBoostBought(int id)
	{
		// id counts from 1: id 1 refreshes m_StartBoosts[0] and then acts as a click on it.
		m_StartBoosts[id - 1].Refresh(false);
		m_StartBoosts[id - 1].OnClick();
	}

    public void OnInviteFriend()
    {
        SoundManager.Instance.PlayButtonClick();
        if (!ProfileManager.Instance.IsFacebookLogined())
        {
            ProfileManager.Instance.LoginFacebook(null);
            m_WaitToInvite = true;
        }
        else
        {
            m_InvitePopup.Show();
            m_InvitePopup.GetComponent<UIPanelAsk>().ShowAsInvite();
        }
        
    }

    /// <summary>
    /// Runs on every "DataSyncComplete", but opens the invite popup only after a login that
    /// OnInviteFriend started. Clearing the flag makes one login open the popup once.
    /// </summary>
    public void OnFBLogined()
    {
        if(m_WaitToInvite)
        {
            m_WaitToInvite = false;

            m_InvitePopup.Show();
            m_InvitePopup.GetComponent<UIPanelAsk>().ShowAsInvite();
        }
    }

    public void OnCancelReplay()
    {
        Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
        Refrigerator.Instance.NextScene = "ProgMap";

        // Unlike OnPlay, this loads the loading scene in single mode, replacing every open scene,
        // with ProgMap as the target.
        SceneManager.LoadScene("LoadingScene");
    }
}
