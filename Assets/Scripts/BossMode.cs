/*
 * Tracks a boss level: fairies cracked against a target, and green and red jelly left on the
 * board, all shown in the in-game UI. Awake finds the UI, Start reads the starting jelly counts
 * from the board, and SetTarget resets the crack count and spawns one avatar fairy per target in a
 * centred row. RefreshText needs the UI found in Awake. OnFairyRelease counts a crack and sends
 * the released tile to the first available matching avatar, which breaks once the tile lands.
 * SetFairyType passes avatar identities on to other fairies in spawn order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BossMode : MonoBehaviour {
	private GameObject				m_BossModeUI;
	private Text					m_GreenLeftText;
	private Text					m_RedLeftText;
	private int	  					m_GreenLeft;
	private int	  					m_RedLeft;
	public Queen	  				m_Queen;
	private int						m_Target;
	private int						m_Cracked;
	public GameObject				m_FairyPrefab;
	/// <summary>
	/// Parallel to m_Spawned: CreateFairyList adds one entry to each list per loop pass, so index i
	/// names the same avatar in both.
	/// </summary>
	private List<Fairy>				m_FairyList = new List<Fairy> ();
	private List<bool> 				m_Spawned = new List<bool>();
	private StyleText				m_TextOrderLeft;
	public int Target
	{
		get {return m_Target;}
		set {m_Target = value;}
	}
	public int Cracked
	{
		get {return m_Cracked;}
		set {m_Cracked = value;}
	}

	void Awake ()
	{
		Setup ();
	}

	void Start () 
	{
		// The board is built by now: the counters start from its jelly cells.
		m_GreenLeft = GameManager.Instance.BoardInstance.GetGreenJellyLeft ();
		m_RedLeft = GameManager.Instance.BoardInstance.GetRedJellyLeft ();
		RefreshText ();
	}

	private void Setup ()
	{
		Transform uiTransform = GameManager.Instance.UIIngameInstance.transform;
		m_BossModeUI	    	  = uiTransform.Find ("Boss").gameObject;
		m_GreenLeftText			  = uiTransform.Find ("Boss/GreenLeft").GetComponent<Text> ();
		m_RedLeftText			  = uiTransform.Find ("Boss/RedLeft").GetComponent<Text> ();
		m_BossModeUI.SetActive (true);
		m_TextOrderLeft		= uiTransform.Find("OrderBar/StyleText").GetComponent<StyleText>();
	}

	void Update () 
	{

	}

	public void Enable ()
	{
		this.gameObject.SetActive (true);	
		m_BossModeUI.SetActive (true);	
	}

	/// <summary>
	/// Reaching or passing the target counts; isMoveLeft has no effect on the result.
	/// </summary>
	public bool IsCompleted (bool isMoveLeft)
	{

		return m_Cracked >= m_Target;
	}


	public void SetTarget (int target)
	{
		m_Target 	  = target;
		m_Cracked	  = 0;
		RefreshText ();
		CreateFairyList ();
	}

	private void RefreshText ()
	{
		m_GreenLeftText.text = m_GreenLeft.ToString ();
		m_RedLeftText.text = m_RedLeft.ToString ();
		if (m_TextOrderLeft != null)
		{
			// The remaining count is clamped at zero, so with target 5 and 6 cracks the bar shows
			// 0 rather than -1.
			m_TextOrderLeft.SetText (Mathf.Max (0, m_Target - m_Cracked).ToString());
			m_TextOrderLeft.GetComponent<Animator>().SetTrigger("Hightlight");
		}
	}

	public void OnGreenRemoved ()
	{
		m_GreenLeft--;
		RefreshText ();
	}

	public void OnRedRemoved ()
	{
		m_RedLeft--;
		RefreshText ();
	}

	public void AddRedJelly ()
	{
		m_RedLeft++;
		RefreshText ();
	}

	public void AddGreenJelly ()
	{
		m_GreenLeft++;
		RefreshText ();
	}

	public void RunOutOfMoves()
	{
		
	}

	public void MakeAMove (Vector3 position, int direction)
	{
		m_Queen.MakeAMove (position, direction);
	}

	public void PlayWinAnimation ()
	{
		m_Queen.SetWinTrigger ();
	}

	public void PlayLoseAnimation ()
	{
		m_Queen.SetLoseTrigger ();
	}

	public  int GetGreenLeft ()
	{
		return m_GreenLeft;
	}

	public int GetRedLeft ()
	{
		return m_RedLeft;
	}

	public void OnFairyRelease (Tile tile) 
	{
		// The crack is counted even when no available avatar matches the tile; in that case
		// nothing flies.
		m_Cracked++;
		RefreshText ();
		for (int i = 0; i < m_FairyList.Count; ++i)
		{
			if (m_FairyList [i].IsAvaiable && m_FairyList[i].IsMatch(tile.m_Fairy))
			{
				tile.StartFlyToTarget (m_FairyList [i].transform.position);
				StartCoroutine (WaitFairyReach (tile, m_FairyList [i]));
				// Marking the avatar unavailable sends the next release to a different matching
				// avatar, and break limits each release to one avatar.
				m_FairyList[i].IsAvaiable = false;
				break;
			}	
		}
	}

	private IEnumerator WaitFairyReach (Tile tile, Fairy fairy)
	{
		// Polls at the end of each frame until the tile stops flying, so the avatar breaks only
		// when the tile arrives.
		while (tile.IsFlying)
		{
			yield return Yielders.EndOfFrame;
		}
		fairy.BreakAvatar ();
	}

	private void CreateFairyList ()
	{
		Vector3 startPos = new Vector3 (0f, 3.8f, 0f);
		// Centres the row on x = 0 with 1.17 spacing. For target 4, x starts at -2.34 + 0.585 =
		// -1.755, giving -1.755, -0.585, 0.585 and 1.755.
		startPos.x = startPos.x - (m_Target * 1.17f / 2.0f) + 0.585f;
		//Virtual list
		List<int> virtualList = new List<int> ();
		// Pool of virtual types 1 to 6. Types are drawn without replacement and the pool is
		// refilled when empty, so no type repeats within a run of six avatars.
		for (int i = 1; i <= 6; ++i)
		{
			virtualList.Add (i);
		}

		//fb friend list
		List<int> fbFriend = new List<int> ();
		if (ProfileManager.Instance)
		{
			for (int i = 0; i < ProfileManager.Instance.GetFriendCount (); ++i)
			{
				fbFriend.Add (i);
			}
		}


		for (int i = 0; i < m_Target; ++i)
		{
			GameObject go = (GameObject) Instantiate(m_FairyPrefab, startPos + new Vector3 (i * 1.17f, 0f , 0f), Quaternion.identity);
			m_FairyList.Add (go.GetComponent<Fairy> ());
			// Friends are drawn first, each at most once; after the friend list runs out, the
			// remaining avatars take virtual types.
			if (fbFriend.Count > 0)
			{
				int randomFriend = Random.Range (0, fbFriend.Count);
				go.GetComponent<Fairy> ().SetFacebookFriend (ProfileManager.Instance.GetFriendByIndex(fbFriend[randomFriend]).id);
				fbFriend.RemoveAt (randomFriend);
			}
			else
			{
				if (virtualList.Count == 0)
				{
					for (int j = 1; j <= 6; ++j)
					{
						virtualList.Add (j);
					}
				}
				int randomVirtual = Random.Range (0, virtualList.Count);
				go.GetComponent<Fairy> ().SetVirtualFriend (virtualList [randomVirtual]);
				virtualList.RemoveAt (randomVirtual);
			}
		
			go.GetComponent<Fairy> ().SetAsAvatar ();
			m_Spawned.Add (false);
		}
	}

	public void SetFairyType (Fairy fairy)
	{
		// Hands out avatar identities in spawn order: the first unflagged slot is copied onto the
		// given fairy and flagged. When every slot is already flagged, the fairy is left as it
		// was.
		for (int i = 0; i < m_Spawned.Count; ++i)
		{
			if (!m_Spawned[i])
			{
				m_Spawned [i] = true;
				if (m_FairyList[i].m_IsFacebookFriend)
				{
					fairy.SetFacebookFriend (m_FairyList [i].m_Uid);
				}
				else
				{
					fairy.SetVirtualFriend (m_FairyList [i].m_Type);
				}
				break;
			}
		}
	}

	public float GetProgress ()
	{
		return (float)m_Cracked / (float) m_Target;
	}
}
