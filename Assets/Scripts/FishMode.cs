/*
 * Runs a level where fish are fed to flamingos, and the order bar shows the fish not yet eaten.
 * SetTarget resets the counts and brings in up to target flamingos, and FeedFlamingo hands each
 * fish to a waiting flamingo. When a flamingo finishes, OnFlamingoEndFinishAnim counts the fish,
 * reuses that flamingo while unassigned fish remain, and plays the win effect at the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class FishMode : MonoBehaviour {
	public Flamingo[]				m_FlamingoList;
	private int						m_FishEaten;
	private int						m_FishLeft;
	private int						m_Target;
	private int						m_TotalFish;
	private StyleText				m_TextOrderLeft;
	public GameObject				m_Alice;



	void Awake ()
	{
		Setup ();
	}

	void Start ()
	{

	}

	void Update ()
	{
	}

	void Setup ()
	{
		Transform uiTransform  = GameManager.Instance.UIIngameInstance.transform;
		m_TextOrderLeft		= uiTransform.Find("OrderBar/StyleText").GetComponent<StyleText>();
	}


	/// <summary>
	/// Gets the A flamingo to eat.
	/// </summary>
	/// <returns>flamingo that is waiting to eat</returns>
	public Flamingo GetAFlamingoToEat()
	{
		// Searches from the outside in by m_ID: pass j accepts ids j and 6 - j. Ids 0 and 6 come
		// first, then 1 and 5, then 2 and 4, and 3 last; within a pass, list order decides.
		// Returns null when no active flamingo is waiting.
		for (int j = 0; j <= 3; j ++) {
			for (int i = 0; i < m_FlamingoList.Length; ++i) {
				if (m_FlamingoList [i].IsWating () && m_FlamingoList [i].gameObject.activeInHierarchy) {
					if (m_FlamingoList [i].m_ID == j || m_FlamingoList [i].m_ID == 6 - j) {
						return m_FlamingoList [i];
					}
				}
			}
		}

		return null;
	}

	public void FeedFlamingo (Fish fish)
	{
		Flamingo flamingo = GetAFlamingoToEat ();
		if (flamingo != null)
		{
			flamingo.EatFish (fish);	
		}
	}

	private IEnumerator SetFirstGuests (int count)
	{
		if (count > m_FlamingoList.Length)
		{
			count = m_FlamingoList.Length;
		}
		for (int i = 0; i < m_FlamingoList.Length; ++i)
		{
			m_FlamingoList[i].gameObject.SetActive (false);
		}
		// Activates count flamingos centred in the list, one every 0.4 s. For length 7 and count
		// 3, the loop starts at (7-3)/2 = 2 and shows indices 2, 3 and 4.
		for (int i = (m_FlamingoList.Length - count) / 2; i < (m_FlamingoList.Length - count) / 2 + count; ++i)
		{
			m_FlamingoList[i].SetWaiting ();
			m_FlamingoList[i].gameObject.SetActive (true);
			yield return Yielders.Get(0.4f);
		}
		m_FishLeft-=count;
		m_TextOrderLeft.SetText((m_TotalFish - m_FishEaten).ToString());
	}

	public void SetTarget (int target)
	{
		m_TotalFish 	  = target;
		m_FishLeft	  	  = target;
		m_Target 		  = target;
		m_FishEaten 	  = 0;
		StartCoroutine (SetFirstGuests (target));
	}

	public void OnFlamingoEndFinishAnim (Flamingo fl)
	{
		m_FishEaten++;
		m_TextOrderLeft.SetText ((m_TotalFish - m_FishEaten).ToString());
		// m_FishLeft counts fish not yet given a flamingo. While any remain, the finished flamingo
		// is switched off and on, which runs its disable and enable callbacks, and is then Reset
		// to serve again.
		if (m_FishLeft > 0)
		{
			m_FishLeft--;
			fl.gameObject.SetActive (false);
			fl.gameObject.SetActive (true);
			fl.Reset ();
			m_TextOrderLeft.GetComponent<Animator>().SetTrigger ("Hightlight");
		}
		if (IsCompleted())
		{
			GameManager.Instance.MissionMgrInstance.PlayWinEffect();
		}
	}

	public bool IsCompleted()
	{
		return m_FishEaten == m_Target;
	}

	public void RunOutOfMoves()
	{
		for (int i = 0; i < m_FlamingoList.Length; ++i)
		{
			if (m_FlamingoList[i].IsWating())
			{
				m_FlamingoList[i].SetFailTrigger();
			}
		}
	}

	public void HideDishes()
	{
	}

	public void ShowDished()
	{
	}

	public  int GetFomationScore (Fomation fm)
	{
		return GameManager.Instance.BoardInstance.GetFishScore (fm);
	}

	public void PlayWinAnimation()
	{
		m_Alice.SetActive(true);
	}

	public float GetProgress()
	{
		return (float) m_FishEaten / (float) m_Target;
	}
}
