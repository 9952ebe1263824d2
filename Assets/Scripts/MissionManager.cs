/*
 * Tracks one level's mission. SetMissionFromLevelInfo reads the level target, creates the one mode
 * prefab that matches its type, and resets the move counter and score bar. After that, the board
 * reports tile, cell, fish, cookie and fairy events here. Most methods branch on m_LevelInfo's
 * target type and forward to the matching mode object, so SetMissionFromLevelInfo must run first.
 * A separate Cheshire mode can take over tile collection between EnterCheshrieMode and
 * ExitCheshrieMode. Score and moves used are kept here and drive the score bar, move text, stars
 * and end-of-game checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MissionManager : MonoBehaviour {


	public StyleText 			m_TextMoves;
	public StyleText 			m_TextOrderLeft;

    public UIScoreBar           m_ScoreBar; // The ScoreBar with 3 stars

	private int 				m_Score;		// Current Player's Score
	/// <summary>
	/// Counts moves used, not moves left; moves left is m_LevelTarget.m_Moves minus this.
	/// </summary>
	private int 				m_Moves;		// Current Moved count

	private LevelInfo			m_LevelInfo;

	public GameObject 			m_EndGamePopup;

    /// <summary>
    /// SetMissionFromLevelInfo creates only the mode that matches the level's target type, so the
    /// other three stay null. Calls routed straight to one of them assume a level of that type.
    /// </summary>
    private FishMode            m_FishMode;
    private CookieMode          m_CookieMode;
    private GuestMode           m_GuestMode;
    private BossMode            m_BossMode;
    /// <summary>
    /// Assigned in the scene rather than created per level, and used only while m_IsCheshireEnabled
    /// is true.
    /// </summary>
    public CheshireMode         m_CheshireMode;

    private bool                m_IsCheshireEnabled;

    /// <summary>
    /// SetMissionFromLevelInfo indexes this by target type: 0 guest (ORDER), 1 fish (ICE_CREAM), 2
    /// cookie (COOKIE), 3 boss (BOSS).
    /// </summary>
    public GameObject[]         m_GameModePrefab;

	// Use this for initialization
	void Awake()
    {
        // Registers this instance with GameManager; OnDestroy sets it back to null.
        GameManager.Instance.MissionMgrInstance = this;
	}
	
	void Start () 
    {
		
	}

	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// The cheshireMode flag comes from WillBeEarn. The Cheshire path, which adds no score here, is
	/// taken only if that flag was set and the mode is still enabled. Otherwise the tile goes to
	/// the guest orders and scores ScoreConfig.ORDER first.
	/// </summary>
	public bool OnTileEarn(TileType type, int color, int orderid, bool cheshireMode)
    {
        if (m_IsCheshireEnabled && cheshireMode)
        {
            return m_CheshireMode.OnTileEarn(type, color);
        }

        AddScore(ScoreConfig.ORDER);

        return m_GuestMode.OnTileEarn(type, color, orderid);
	}

    public void OnCellEarn(CellType type, int color)
    {
        bool remove = false;
        if (type == CellType.CELL_COOKIE)
        {
        }
    }

       
    /// <summary>
    /// Called before a tile is collected. Fills targetPos, and orderID for guest orders, with where
    /// the tile should go, and records in cheshireMode which mode answered so the later OnTileEarn
    /// call goes to the same one. Returns false when Cheshire is off and there is no guest mode.
    /// </summary>
    public bool WillBeEarn(TileType type, int color, ref Vector3 targetPos, ref int orderID, ref bool cheshireMode)
    {
        if (m_IsCheshireEnabled)
        {
            cheshireMode = true;
            return m_CheshireMode.WillBeEarn(type, color, ref targetPos);
        }
        else
        {
            cheshireMode = false;
            if (m_GuestMode != null)
            {
                return m_GuestMode.WillBeEarn(type, color, ref targetPos, ref orderID);
            }
        }
        return false;
    }

	public void SetMissionFromLevelInfo(LevelInfo li)
	{

        if (li.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            // Copies the type and quantity lists pairwise, so index i of each describes one order;
            // m_Quantity must hold at least m_TypeNeed.Count entries.
            List<int> typeList = new List<int>();
            List<int> quantityList = new List<int>();

            for (int i = 0; i < li.m_LevelTarget.m_TypeNeed.Count; i++)
            {
                typeList.Add(li.m_LevelTarget.m_TypeNeed[i]);
                quantityList.Add(li.m_LevelTarget.m_Quantity[i]);
            }
            m_GuestMode = ((GameObject)Instantiate(m_GameModePrefab[0], Vector3.zero, Quaternion.identity)).GetComponent<GuestMode>(); 
            // GuestMode.SetTarget runs as a coroutine on this component, so it may finish after
            // this method returns.
            StartCoroutine(m_GuestMode.SetTarget(typeList, quantityList));
        }
        else if (li.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
            m_FishMode = ((GameObject)Instantiate(m_GameModePrefab[1], Vector3.zero, Quaternion.identity)).GetComponent<FishMode>();
            m_FishMode.SetTarget(li.m_LevelTarget.m_IceCream);
        }
        else if (li.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            m_CookieMode = ((GameObject)Instantiate(m_GameModePrefab[2], Vector3.zero, Quaternion.identity)).GetComponent<CookieMode>();
            m_CookieMode.SetTarget(li.m_LevelTarget.m_Cookie);
        }
        else if (li.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
            m_BossMode = ((GameObject)Instantiate(m_GameModePrefab[3], Vector3.zero, Quaternion.identity)).GetComponent<BossMode>();
            m_BossMode.SetTarget(li.m_LevelTarget.m_Fairies);
        }
        
        
       
        m_LevelInfo = li;

        // Starts the used-move counter at zero. m_Score is left unchanged here; ResetScore clears
        // it.
        m_Moves = 0;
        RefreshMoveText();

		m_ScoreBar.SetStarScore(li.m_LevelTarget.m_Star1, li.m_LevelTarget.m_Star2, li.m_LevelTarget.m_Star3);
        m_ScoreBar.SetScore(0);
    }

    public void EnterCheshrieMode()
    {
        // The board's most common colour is read now, but the Cheshire target is set only after
        // 0.57 s. Random.Range(15, 20) gives an int from 15 to 19.
        m_CheshireMode.Enable();
        int[] color = GameManager.Instance.BoardInstance.GetTheMostColorInBoard();
        StartCoroutine(DoActionAfterSeconds(0.57f, () => 
        {
            m_CheshireMode.SetTarget(color, UnityEngine.Random.Range(15, 20));
        }));
        // Set at once, so WillBeEarn routes tiles to Cheshire mode even before its target exists.
        m_IsCheshireEnabled = true;

        HideCurrentMode();
    }

    /// <summary>
    /// Runs action once after secs seconds, using the wait object returned by Yielders.Get.
    /// </summary>
    IEnumerator DoActionAfterSeconds(float secs, Action action)
    {
		yield return Yielders.Get(secs);
        action.Invoke();
    }

    public void ExitCheshrieMode()
    {
        m_CheshireMode.Disable();
        m_IsCheshireEnabled = false;

        // Re-shows the dishes for ORDER and COOKIE levels; other target types have nothing hidden.
        ShowCurrentMode();
    }

	public void OnTileMoved()
	{
		m_Moves++; // increase the count by 1
		RefreshMoveText();
	}

	// this function will update the move count
	public void RefreshMoveText()
	{
		// Shows moves left: a 20-move level after 3 moves shows 17. AddMoves raises the budget
		// rather than lowering m_Moves.
		m_TextMoves.SetText((m_LevelInfo.m_LevelTarget.m_Moves - m_Moves).ToString());
		// the animation will play when move count updated
		m_TextMoves.gameObject.GetComponent<Animator>().SetTrigger("Hightlight");
	}

	/// <summary>
	/// Same effect as OnTileMoved: one more move counted as used.
	/// </summary>
	public void DecreseMove()
	{
		m_Moves++; // increase the count by 1
		RefreshMoveText();
	}

    public bool IsMissionComplete()
    {
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            return m_GuestMode.IsCompleted();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
            return m_FishMode.IsCompleted();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            return m_CookieMode.IsCompleted();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
            // Unlike the other modes, boss completion also depends on whether moves remain.
            return m_BossMode.IsCompleted(IsMovesLeft());
        }
        // An unknown target type never counts as complete.
        return false;
    }

	// this function will check if the use has used up all moves or not.
	public bool IsMovesLeft()
	{
		// True only while at least one move remains; 0 left means out of moves.
		return (m_LevelInfo.m_LevelTarget.m_Moves - m_Moves > 0);
	}

	public void ShowEndGame(bool win)
	{
        GameManager.Instance.BoardInstance.PutIngameObjectDown();
		m_EndGamePopup.gameObject.GetComponent<UIPopup>().Show();
        // The popup receives the target type as an int, the win flag, the final score and the star
        // count.
        m_EndGamePopup.GetComponent<UIPanelResult>().SetResult(GameManager.Instance.MissionMgrInstance.GetMode(), win, m_Score, GetStar());
	}

    public void ResetScore()
    {
        m_Score = 0;
    }

	/// <summary>
	/// Every score source goes through here, so the bar always shows m_Score.
	/// </summary>
	public void AddScore(int score)
	{
		m_Score += score;
        m_ScoreBar.SetScore(m_Score);
    }
 

	/// <summary>
	/// Plays a mode-specific sound and lets the active mode react; unmatched target types do
	/// nothing.
	/// </summary>
	public void RunOutOfMoves()
	{
		if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
		{
            SoundManager.Instance.PlayDisappointOrder();
			m_GuestMode.RunOutOfMoves();
		} else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
		{
            SoundManager.Instance.PlayDisappointFish();
			m_FishMode.RunOutOfMoves();
		} else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
		{
            SoundManager.Instance.PlayDisappointTwin();
            m_CookieMode.RunOutOfMoves();
		} else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
		{
            SoundManager.Instance.PlayDisappointQueen();
            m_BossMode.RunOutOfMoves();
		}
	}

    public int GetMovesLeft()
    {
        return m_LevelInfo.m_LevelTarget.m_Moves - m_Moves;
    }

    /// <summary>
    /// Assumes an ICE_CREAM level, since only then m_FishMode exists. Scores ScoreConfig.FISH and
    /// counts the fish towards quests when a profile manager exists.
    /// </summary>
    public void HandleFishFree(Fish fish)
    { 
        m_FishMode.FeedFlamingo(fish);
        AddScore (ScoreConfig.FISH);

        if (ProfileManager.Instance)
        {
			ProfileManager.Instance.questManager.OnFishCollected ();
        }
    }

    public void HandleCookieCrack(Cell cell)
    {
        // Cookie cracks outside COOKIE levels are ignored: no spawn and no score.
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            // The cookie object comes from the pool named "Cookie", is placed at the cracked cell,
            // and is handed to the cookie mode.
            GameObject go = SimplePool.Spawn("Cookie", cell.transform.position, Quaternion.identity);
            m_CookieMode.HandleCookieCrack(go.GetComponent<Cookie>());
            AddScore(ScoreConfig.COOKIE);

            if (ProfileManager.Instance)
            {
				ProfileManager.Instance.questManager.OnCookieCollected ();
            }
        }
    }

    /// <summary>
    /// This handler and the jelly and fairy handlers below forward straight to m_BossMode, so they
    /// are valid only on BOSS levels.
    /// </summary>
    public void OnGreenRemoved()
    {
        m_BossMode.OnGreenRemoved();
    }

    public void OnRedRemoved()
    {
        m_BossMode.OnRedRemoved();
    }

    public bool IsBossMode()
    {
        return m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS;
    }

    public void AddRedJelly()
    {
        m_BossMode.AddRedJelly();
    }

    public void AddGreenJelly()
    {
        m_BossMode.AddGreenJelly();
    }

    /// <summary>
    /// Only ORDER and COOKIE levels have dishes to hide; on ORDER levels guests are also put to
    /// sleep.
    /// </summary>
    private void HideCurrentMode()
    {
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            m_GuestMode.HideDishes();
            m_GuestMode.SleepGuests();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            m_CookieMode.HideDishes();
        }

    }

    private void ShowCurrentMode()
    {
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            m_GuestMode.ShowDished();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            m_CookieMode.ShowDished();
        }
    }

    /// <summary>
    /// Formation score comes from the active mode; BOSS and unknown types score 0.
    /// </summary>
    public int GetFomationScore( Fomation fm)
    {
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            return m_GuestMode.GetFomationScore(fm);
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
            return m_FishMode.GetFomationScore(fm);
        } else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            return m_CookieMode.GetFomationScore(fm);
        } else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
            return 0;
        }
        return 0;
    }

    /// <summary>
    /// Turns a swap from cell a to cell b into a direction code for the boss, passed with a's world
    /// position. In the same row it gives 3 if b's column is higher, else 1. In different rows it
    /// gives 4 if b's row is greater, else 2.
    /// </summary>
    public void BossMove(Cell a, Cell b)
    {
        if (a.m_Pos.row == b.m_Pos.row)
        {
            if (a.m_Pos.col < b.m_Pos.col)
            {
                // right
                m_BossMode.MakeAMove(a.transform.position, 3);
            }
            else
            {
                // left
                m_BossMode.MakeAMove(a.transform.position, 1);
            }
            
        }
        else
        {
            if (a.m_Pos.row < b.m_Pos.row)
            {
                // down
                m_BossMode.MakeAMove(a.transform.position, 4);
            } else
            {
                // up
                m_BossMode.MakeAMove(a.transform.position, 2);
            }
        }
    }

    /// <summary>
    /// This function will play animation 
    /// </summary>
    public void PlayWinEffect()
    {
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            m_GuestMode.PlayWinAnimation();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
            m_FishMode.PlayWinAnimation();
        } else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {

        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
            m_BossMode.PlayLoseAnimation();
        }

        // For every mode, the board's star effect starts, and 2 s later DoAfterSeconds lets the
        // board show the end-game popup.
        StartCoroutine(GameManager.Instance.BoardInstance.PlayFxStarEffect());
        StartCoroutine(DoAfterSeconds(2.0f));
    }

    IEnumerator DoAfterSeconds(float sec)
    {
		yield return Yielders.Get(sec);

        GameManager.Instance.BoardInstance.SetCanShowEndGame(true);

    }

    /// <summary>
    /// Only BOSS levels play anything here.
    /// </summary>
    public void PlayLostEffect()
    {
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {

        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
            m_BossMode.PlayWinAnimation();
        }
    }

    /// <summary>
    /// With moves left, the game ends only on completion, and then as a win. Once moves run out it
    /// always ends, and result tells whether the mission was done. With 0 moves left and the
    /// mission incomplete, ended is true and result is false.
    /// </summary>
    public void CheckEndGame(ref bool ended, ref bool result)
    {
        if (IsMovesLeft())
        {
            ended = result = IsMissionComplete();
        }
        else {
            ended = true;
            result = IsMissionComplete();
        }
    }

    /// <summary>
    /// Fills the lists only for ORDER levels; otherwise they are left untouched.
    /// </summary>
    public void GetCurrentDemand(ref List<int> type, ref List<int> amount)
    {
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            m_GuestMode.GetCurrentDemand(ref type, ref amount);
        }
    }

    /// <summary>
    /// Exposes the underlying enum value of the target type.
    /// </summary>
    public int GetMode()
    {
        return (int)m_LevelInfo.m_LevelTarget.m_TargetType;
    }

    public int GetScore()
    {
        return m_Score;
    }

    /// <summary>
    /// The star count never drops below 1, and m_Star1 is not checked. With m_Star2 = 300 and
    /// m_Star3 = 900, a score of 450 gives 2 and 900 gives 3.
    /// </summary>
    public int GetStar()
    {
        int star = 1;
        if (m_Score >= m_LevelInfo.m_LevelTarget.m_Star2)
        {
            star = 2;
        }

        if (m_Score >= m_LevelInfo.m_LevelTarget.m_Star3)
        {
            star = 3;
        }

        return star;
    }

    public bool IsInChesireMode()
    {
        return m_IsCheshireEnabled;
    }

    /// <summary>
    /// Counts a fairy for the boss mode, scores ScoreConfig.FAIRY, and reports it to quests when a
    /// profile manager exists.
    /// </summary>
    public void OnFairyRelease(Tile tile)
    {
        m_BossMode.OnFairyRelease(tile);

        AddScore (ScoreConfig.FAIRY);

        if (ProfileManager.Instance)
        {
			ProfileManager.Instance.questManager.OnFriendCollected ();
        }
    }

    public void OnFairyReach()
    {
    }

    public void SetFairyTile(Fairy fairy)
    {
        m_BossMode.SetFairyType(fairy);
    }

    /// <summary>
    /// Progress comes from the active mode; unknown types give 0.
    /// </summary>
    public float GetProgress()
    {
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            return m_GuestMode.GetProgress();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
            return m_FishMode.GetProgress();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
             return m_CookieMode.GetProgress();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
            return m_BossMode.GetProgress();
        }
        return 0.0f;
    }

    /// <summary>
    /// Adds 5 to the level target's move budget, which also lifts GetMovesLeft by 5.
    /// </summary>
    public void AddMoves()
    {
        m_LevelInfo.m_LevelTarget.m_Moves += 5;
        RefreshMoveText();
    }
	
	public void OnDestroy()
	{
		// Clears the registration made in Awake.
		GameManager.Instance.MissionMgrInstance = null;
	}
}
