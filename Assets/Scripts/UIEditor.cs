/*
 * Editor screen for a level's mission. RefreshMissionPage copies the current LevelEditor level
 * target into the dropdown, order rows and input fields, and the On/Update handlers write edits
 * back into that same target. The dropdown indexes in RefreshMissionPage and OnMissionTypeChanged
 * must agree. FixScore rewrites the star thresholds of every level file from its goals.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEditor : MonoBehaviour {

    public GameObject				m_MissionPage;
    public Dropdown					m_MissionTypeSelect;
    public UIEditorOrder[]          m_OrderList;
    public LevelEditor				m_LevelEditor;
	public Text[]					m_QuantityText;

	/// <summary>
	/// True while RefreshMissionPage fills the order rows. Setting a row can report a change back,
	/// and without this flag OnOrdersChanged would rebuild the lists from partly filled rows.
	/// </summary>
	private bool					m_IsRefreshing;

	public InputField				m_IceCreamInput;
	public InputField				m_CookieInput;
	public InputField				m_FairyInput;

	public InputField				m_MovesInput;
	public InputField				m_Star1Input;
	public InputField				m_Star2Input;
	public InputField				m_Star3Input;

	public InputField				m_LevelInput; // To select level

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnMission()
    {
        m_MissionPage.gameObject.SetActive(true);
    }

    public void OnBackFromMission()
    {
        m_MissionPage.gameObject.SetActive(false);
    }

    public void RefreshMissionPage()
    {
        // Dropdown index per type: ORDER 0, COOKIE 1, ICE_CREAM 2, BOSS 3, matching
        // OnMissionTypeChanged.
        switch (m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TargetType)
        {
            case LevelTargetType.ORDER:
                m_MissionTypeSelect.value = 0;
                break;
            case LevelTargetType.COOKIE:
                m_MissionTypeSelect.value = 1;
                break;
            case LevelTargetType.ICE_CREAM:
                m_MissionTypeSelect.value = 2;
                break;
            case LevelTargetType.BOSS:
                m_MissionTypeSelect.value = 3;
                break;
            default:
                break;
        }

		LevelTarget levelTarget = m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget;

		m_IsRefreshing = true;
		// Rows past m_TypeNeed.Count are emptied, so OnOrdersChanged drops them.
		for (int i = 0; i < levelTarget.m_TypeNeed.Count; i++)
		{
			// Assumes m_OrderList has at least m_TypeNeed.Count rows.
			m_OrderList[i].SetOrder(levelTarget.m_TypeNeed[i], levelTarget.m_Quantity[i]);
		}
		for (int i = levelTarget.m_TypeNeed.Count; i < m_OrderList.Length; i++)
		{
			m_OrderList[i].SetOrder(-1, 0);
		}
		m_IsRefreshing = false;

		m_FairyInput.text = levelTarget.m_Fairies.ToString();
		m_IceCreamInput.text = levelTarget.m_IceCream.ToString();
		m_CookieInput.text = levelTarget.m_Cookie.ToString();

		m_MovesInput.text = levelTarget.m_Moves.ToString();
		m_Star1Input.text = levelTarget.m_Star1.ToString();
		m_Star2Input.text = levelTarget.m_Star2.ToString();
		m_Star3Input.text = levelTarget.m_Star3.ToString();
    }

    public void OnMissionTypeChanged()
    {
        // Reverses the mapping in RefreshMissionPage; any other index leaves the type unchanged.
        switch (m_MissionTypeSelect.value)
        {
            case 0:
                m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TargetType = LevelTargetType.ORDER;
                break;
            case 1:
                m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TargetType = LevelTargetType.COOKIE;
                break;
            case 2:
                m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TargetType = LevelTargetType.ICE_CREAM;
                break;
            case 3:
                m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TargetType = LevelTargetType.BOSS;
                break;
            default:
                break;
        }
    }

	public void OnOrdersChanged()
	{
		if (m_IsRefreshing) {
			return;
		}

		// Rebuilds both lists from every row, so gaps are compacted: with only rows 1 and 3
		// filled, the lists get two entries.
		m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TypeNeed.Clear();
		m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_Quantity.Clear();
		for (int i = 0; i < m_OrderList.Length; i++)
		{
			// Dropdown entry 0 means no type and gives -1, matching the type + 1 in SetOrder.
			int type = m_OrderList[i].m_DropDown.value - 1;
			int quantity = 0;
			try {
				// Unparsable quantity text counts as 0, which drops the row.
				quantity = int.Parse (m_OrderList [i].m_InputField.text);
			}
			catch(System.Exception ex)
			{}

			if (type >= 0 && quantity > 0)
			{
				m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TypeNeed.Add(type);
				m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_Quantity.Add(quantity);
			}
		}

	}


	public void UpdateCookieNeeded()
	{
		try {
			LevelTarget levelTarget = m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget;
			levelTarget.m_Cookie = int.Parse (m_CookieInput.text);
		}
		catch(System.Exception ex)
		{}

	}

	public void UpdateIceCreamNeeded()
	{
		try {
			LevelTarget levelTarget = m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget;
			levelTarget.m_IceCream = int.Parse (m_IceCreamInput.text);
		}
		catch(System.Exception ex)
		{}

	}

	public void UpdateFairyNeeded()
	{
		try {
			LevelTarget levelTarget = m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget;
			levelTarget.m_Fairies = int.Parse (m_FairyInput.text);
		}
		catch(System.Exception ex)
		{}

	}

	public void UpdateLevelMoves()
	{
		// Text that is not numeric leaves the stored moves unchanged.
		try {
			LevelTarget levelTarget = m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget;
			levelTarget.m_Moves = int.Parse(m_MovesInput.text);
		}
		catch(System.Exception ex)
		{}
	}

	public void UpdateLevelStars()
	{
		LevelTarget levelTarget = m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget;
		// Parsed in order: a bad value keeps that threshold and the ones after it, while earlier
		// ones are already written.
		try {
			levelTarget.m_Star1 = int.Parse(m_Star1Input.text);
			levelTarget.m_Star2 = int.Parse(m_Star2Input.text);
			levelTarget.m_Star3 = int.Parse(m_Star3Input.text);
		}
		catch(System.Exception ex)
		{}

	}

	public void OnLevelSelect()
	{
		// Non-numeric text makes int.Parse throw, so LevelEditor.OnLevelSelect is not reached.
		int index = int.Parse (m_LevelInput.text);
		m_LevelEditor.OnLevelSelect (index);
	}


	public void FixScore()
	{
		// For levels 1 to GlobalConfig.MAX_LEVEL, the goal score is the number of items the
		// mission demands times the per-item score MissionManager adds for them
		// (ScoreConfig.ORDER, COOKIE, FISH or FAIRY).
		for (int i = 1; i <= GlobalConfig.MAX_LEVEL; i++) {
			LevelInfo info = LevelInfo.GetLevelInfo(i);

			int goalScore = 0;
			if (info.m_LevelTarget.m_TargetType == LevelTargetType.ORDER) {
				for(int j = 0; j < info.m_LevelTarget.m_Quantity.Count; j++)
				{
					goalScore += info.m_LevelTarget.m_Quantity[j];
				}
				goalScore *= ScoreConfig.ORDER;
			}
			else if(info.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
			{
				goalScore += info.m_LevelTarget.m_Cookie * ScoreConfig.COOKIE;
			}
			else if(info.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
			{
				goalScore += info.m_LevelTarget.m_IceCream * ScoreConfig.FISH;
			}
			else if(info.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
			{
				goalScore += info.m_LevelTarget.m_Fairies * ScoreConfig.FAIRY;
			}

			// Star1 equals the goal, Star2 is 3 to 4 times it and Star3 8 to 10 times it,
			// truncated. A goal of 1000 gives Star2 between 3000 and 4000 and Star3 between 8000
			// and 10000.
			info.m_LevelTarget.m_Star1 = goalScore;
			info.m_LevelTarget.m_Star2 = (int)(goalScore * Random.Range (3.0f, 4.0f));
			info.m_LevelTarget.m_Star3 = (int)(goalScore * Random.Range (8.0f, 10.0f));

			// Overwrites each level's JSON under Assets/Resources/level, named by level number.
			info.Save ("Assets/Resources/level/" + i + ".json");
		}
	}

}
