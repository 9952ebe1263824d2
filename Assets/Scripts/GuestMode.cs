/*
 * Runs a level where up to three guests each hold an order for tiles of one type. Orders not yet
 * shown wait in a queue, and finished slots refill from its front. SetTarget is a coroutine that
 * sums every quantity, fills slots with staggered delays and disables unused ones. For each tile,
 * WillBeEarn finds the slot that will take it and its target position, and OnTileEarn then gives
 * it to that order, feeding the guest and finishing a completed order. OnOrderEndFinishAnim
 * refills the slot after the finish animation and plays the win effect once logic and animation
 * are both done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GuestMode : MonoBehaviour {
	/// <summary>
	/// Queue of orders not yet shown, with m_OrderQuantity parallel to it; the front entry is used
	/// up each time a slot is filled. Type codes 0 to 5 are colours, 6 is chocolate and 7 is
	/// CREAMCAKE_3.
	/// </summary>
	private List<int>				m_OrderType;
	private List<int>				m_OrderQuantity;
	private Order[]					m_Orders;
	private Transform[]				m_OrdersTaget;
	private StyleText					m_TextOrderLeft;
	public GameObject				m_Alice;
	private Guest[]					m_GuestList;
	private GameObject				m_Dishes;

	private int						m_TotalTarget;
	private int						m_TotalCollected;
	private int						m_OrderLeft;


	
	void Awake ()
	{
		Setup ();
	}
	
	void Start () 
	{

	}

	void Setup ()
	{
		Transform uiTransform = GameManager.Instance.UIIngameInstance.transform;
		m_Orders			  = new Order[3];
		m_OrdersTaget		  = new Transform[3];
		m_GuestList			  = new Guest [3];
		for (int i = 1; i <= 3; ++i)
		{
			m_Orders[i-1] 		  		= uiTransform.Find ("Orders/Order" + i).GetComponent<Order> ();
			m_OrdersTaget[i-1]			= m_Orders [i - 1].transform.Find ("Foo/Image");
			m_GuestList[i-1]			= transform.Find ("Guest" + i).GetComponent<Guest> ();
		}
		m_Dishes			   = uiTransform.Find ("Orders").gameObject;
		m_TextOrderLeft		= uiTransform.Find("OrderBar/StyleText").GetComponent<StyleText>();
	}

	void Update () 
	{


	}

	/// <summary>
	/// Sets the target.
	/// </summary>
	/// <param name="orderType">Order type.</param>
	/// <param name="orderQuantity">Order quantity.</param>
	public  IEnumerator SetTarget (List<int> orderType, List<int> orderQuantity)
	{
		yield return Yielders.Get(0.3f);
		m_OrderLeft 	= orderType.Count;
		// The caller's lists are stored by reference, so the RemoveAt calls below also empty them.
		m_OrderType	    = orderType;
		m_OrderQuantity = orderQuantity;
		// The total is every order's quantity, summed before the shown orders leave the queue.
		m_TotalTarget = 0;
		m_TotalCollected = 0;
		for (int i = 0; i < m_OrderQuantity.Count; ++i)
		{
			m_TotalTarget += m_OrderQuantity [i];
		}
		// At most three slots are used: with five orders, three are shown now and two wait in the
		// queue.
		int shownCount = orderType.Count < m_Orders.Length ? orderType.Count : m_Orders.Length;
		for (int i = 0; i < shownCount ; ++i)
		{
			if (m_OrderType.Count > 0)
			{
				m_GuestList[i].Reset ();
				m_Orders[i].gameObject.SetActive (true);
				if (m_OrderType [0] <= 5) {
					m_Orders [i].SetOrder (TileType.COLOR, m_OrderType [0], m_OrderQuantity [0], false);
				} else if (m_OrderType [0] == 6) {
					m_Orders [i].SetOrder (TileType.CHOCOLATE, 0, m_OrderQuantity [0],  false);
				} else if (m_OrderType [0] == 7) {
					m_Orders [i].SetOrder (TileType.CREAMCAKE_3, 0, m_OrderQuantity [0], false );
				}
				if (!GameManager.Instance.BoardInstance.IsPlaytest)
				{
					// The order code is cast directly to Character, so the guest's look follows
					// the same numbering.
					m_GuestList[i].SetCharacter((Character)m_OrderType [0]);
					m_GuestList[i].SetAppearTrigger();
				}
				m_OrderQuantity.RemoveAt (0);
				m_OrderType.RemoveAt (0);
			}
			yield return Yielders.Get(0.5f);
		}
		if (shownCount < 3)
		{
			// Unused slots are hidden and marked Disabled so IsCompletedBothLogicAndAnimation
			// skips them.
			for (int i = shownCount; i < 3;++i)
			{
				m_Orders[i].gameObject.SetActive (false);
				m_Orders[i].Disabled = true;
			}
		}
		m_Dishes.SetActive (true);
	
		m_TextOrderLeft.SetText (m_OrderLeft.ToString());
	}

	/// <summary>
	/// True only when the queue is empty, every non-disabled order is completed and every
	/// non-disabled guest has finishedAnim set.
	/// </summary>
	public bool IsCompletedBothLogicAndAnimation ()
	{
		bool allComplete = true;
		if (m_OrderType.Count == 0) {
			for (int i = 0; i < m_Orders.Length; ++i) {
				if (!m_Orders [i].Disabled && !m_Orders [i].IsCompleted ()) {
					allComplete = false;
					break;
				}
			}
		} else {
			allComplete = false;
		}
		for (int i = 0; i < m_GuestList.Length; ++i) {
			if (!m_Orders[i].Disabled && !m_GuestList [i].finishedAnim) {
				allComplete = false;
				break;
			}
		}
		return allComplete;


	}

	public bool IsCompleted()
	{
		// Unlike the check above, this looks at all three orders, disabled ones included, and
		// ignores guest animations.
		bool allComplete = true;
		if (m_OrderType.Count == 0) {
			for (int i = 0; i < m_Orders.Length; ++i) {
				if (!m_Orders [i].IsCompleted ()) {
					allComplete = false;
					break;
				}
			}
		} else {
			allComplete = false;
		}


		return allComplete;
	}

	public void Enable ()
	{
		this.gameObject.SetActive (true);	
	}

	/// <summary>
	/// m_TotalCollected rises only when the order takes the tile.
	/// </summary>
	public bool OnTileEarn (TileType type, int color, int orderid)
	{
		bool returned = false;
		if (m_Orders [orderid].Take (type, color)) {
			m_GuestList [orderid].Feed ();
			returned = true;
			m_TotalCollected++;
		}
		// Runs whether or not Take accepted the tile.
		if (m_Orders [orderid].IsCompleted ())
		{
			m_GuestList [orderid].FinishOrder();
			m_Orders [orderid].Disappear ();
		}
		return returned;
	}

	public bool WillBeEarn(TileType type, int color, ref Vector3 targetPos, ref int orderID)
	{
		bool returned = false;
		// The first slot in index order whose order will take the tile wins, and the target is
		// offset by -1 on z. When the result is false, targetPos and orderID are left unchanged.
		for (int i = 0; i < 3; ++i) {
			if (m_Orders [i].WillTake (type, color)) {
				targetPos = m_OrdersTaget [i].position + new Vector3 (0, 0, -1);
				orderID = i;
				return true;
			} 
		}
		return returned;
	}

	public void OnOrderEndFinishAnim (int id)
	{
		// Runs after a guest's finish animation. The slot is refilled from the front of the queue
		// if any orders remain, and the win check follows.
		m_OrderLeft--;
		m_TextOrderLeft.SetText (m_OrderLeft.ToString ());
		m_TextOrderLeft.GetComponent<Animator>().SetTrigger ("Hightlight");
		if (m_OrderType.Count > 0) {
			if (m_OrderType [0] <= 5) {
				m_Orders [id].SetOrder (TileType.COLOR, m_OrderType [0], m_OrderQuantity [0], true);
			} else if (m_OrderType [0] == 6) {
				m_Orders [id].SetOrder (TileType.CHOCOLATE, 0, m_OrderQuantity [0], true);
			} else if (m_OrderType [0] == 7) {
				m_Orders [id].SetOrder (TileType.CREAMCAKE_3, 0, m_OrderQuantity [0], true);
			}
			if (!GameManager.Instance.BoardInstance.IsPlaytest)
			{
				m_GuestList[id].SetCharacter((Character)m_OrderType [0]);
				m_GuestList [id].SetAppearTrigger ();
			}
			m_GuestList [id].Reset ();
			m_OrderQuantity.RemoveAt (0);
			m_OrderType.RemoveAt (0);
		}
		if (IsCompletedBothLogicAndAnimation() )
		{
			GameManager.Instance.MissionMgrInstance.PlayWinEffect();
		}
	}



	
	public void RunOutOfMoves()
	{
		for (int i = 0; i < m_Orders.Length; ++i)
		{
			if (!m_Orders[i].IsCompleted())
			{
				m_GuestList[i].SetFailTrigger();
			}
		}
	}




	public void HideDishes()
	{
		for (int i = 0; i < 3; ++i) {
			m_Orders [i].Disappear ();
		}
	}

	public void ShowDished()
	{
		for (int i = 0; i < 3; ++i) {
			m_Orders [i].Appear ();
		}
		StartCoroutine (WakeUpGuests ());
	}

	/// <summary>
	/// Gets the fomation score.
	/// </summary>
	/// <returns>The fomation score.</returns>
	/// <param name="fm">Fm.</param>
	public  int GetFomationScore (Fomation fm)
	{
		for (int i = 0; i < m_Orders.Length; ++i) {
			// Scores only against the first unfinished order of the same colour, capped by its
			// GetQuantity: quantity 3 with a 5-cell formation gives 3.
			if (!m_Orders [i].IsCompleted () && m_Orders[i].GetColor() == fm.m_Color) {
				return Mathf.Min(m_Orders[i].GetQuantity(), fm.m_CellList.Count);
			}
		}
		return 0;
	}

	/// <summary>
	/// Appends unfinished orders to the caller's lists, using the same 0-7 codes that SetTarget
	/// reads.
	/// </summary>
	public void GetCurrentDemand (ref List<int> type, ref List<int> amount)
	{
		for (int i = 0; i < m_Orders.Length; ++i) {
			if (!m_Orders [i].IsCompleted ()) {
				if (m_Orders [i].GetTileType () == TileType.COLOR) {
					type.Add (m_Orders [i].GetColor ());
				} else if (m_Orders [i].GetTileType () == TileType.CHOCOLATE) {
					type.Add (6);
				} else if (m_Orders [i].GetTileType () == TileType.CREAMCAKE_3) {
					type.Add (7);
				}
				amount.Add (m_Orders [i].GetQuantity ());
			}
		}
	}

	public void PlayWinAnimation()
	{
		m_Alice.SetActive(true);
	}

	private IEnumerator WakeUpGuests ()
	{
		// Feeds the three guests one after another, 0.2 s apart.
		for (int i = 0; i < 3; ++i)
		{
			m_GuestList [i].Feed ();
			yield return Yielders.Get(0.2f);
		}
	}

	public  void SleepGuests () {
		for (int i = 0; i < 3; ++i)
		{
			m_GuestList [i].SetSleepTrigger();
		}
	}

	public float GetProgress ()
	{
		// Tiles taken across all orders, divided by the quantities summed in SetTarget: orders of
		// 10 and 5 with 6 tiles taken give 0.4.
		return (float)m_TotalCollected / (float)m_TotalTarget;
	}

}
