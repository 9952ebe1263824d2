/*
 * Runs a cookie level: cracked cookies fly to a dish in the UI whose counter shows how many are
 * still needed. Start finds the UI, hides the order bar and assigns the two twin materials, which
 * LateUpdate keeps restoring. HandleCookieCrack starts a coroutine that moves the cookie and
 * counts it. It then either plays the dish, twin finish and win effects or feeds the twin, and
 * finally returns the cookie to SimplePool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CookieMode : MonoBehaviour {
	private GameObject				m_CookieDish;
	public  Twin					m_Twin1;
	private int						m_Target;
	private int						m_Cracked;
	private Transform				m_TargetDish;
	private Text					m_CrackedText;
	public GameObject				m_Alice;
	public Order					m_CookieOrder;
	public MeshRenderer				m_TwinRenderer;
	public MeshRenderer				m_Twin2Renderer;
	public Material					m_Twin1Mat;
	public Material					m_Twin2Mat;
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

	void Start ()
	{
		Setup ();
		RefreshCrackedText ();
		m_TwinRenderer.material = m_Twin1Mat;
		m_Twin2Renderer.material = m_Twin2Mat;
	}

	void Setup ()
	{
		Transform uiTransform  = GameManager.Instance.UIIngameInstance.transform;
		m_CookieDish 		   = uiTransform.Find ("CookieDish").gameObject;
		m_TargetDish		   = uiTransform.Find ("CookieDish/Cookie/Image");
		m_CrackedText		   = uiTransform.Find("CookieDish/Cookie/Quantity").GetComponent<Text>();
		m_CookieDish.SetActive (true);
		m_CookieOrder = uiTransform.Find("CookieDish/Cookie").GetComponent<Order>();
		uiTransform.Find("OrderBar").gameObject.SetActive (false);
	}

	void LateUpdate ()
	{
		// Each frame, after updates, a twin's assigned material is put back whenever the
		// renderer's current material name lacks "TWIN".
		if (!m_TwinRenderer.material.name.Contains("TWIN"))
		{
			Debug.Log ("A1");
			m_TwinRenderer.material = m_Twin1Mat;
		}

		if (!m_Twin2Renderer.material.name.Contains("TWIN"))
		{
			Debug.Log ("A2");
			m_Twin2Renderer.material = m_Twin2Mat;
		}
	}

	public void Enable ()
	{
		this.gameObject.SetActive (true);	
	}



	public void HandleCookieCrack (Cookie cookie)
	{
		StartCoroutine (MoveCookieToDish (cookie));
	}

	private IEnumerator MoveCookieToDish (Cookie cookie)
	{

		float maxVelocity      = 13f;

		Vector3 velocity 	   = Vector3.up * maxVelocity * (Random.Range (0.5f, 1.5f)); 

		float angle 		   = -90f;


		velocity = Quaternion.Euler (0f, 0f, angle) * velocity;
		Vector3 target 		   = m_TargetDish.position;


			// In playtest the cookie jumps straight to the dish and waits one frame instead of
			// flying.
			if (!GameManager.Instance.BoardInstance.IsPlaytest) {
				yield return StartCoroutine (cookie.GetComponent<Flyer> ().FlyToTargetOneSide (target));
			} else {
				cookie.transform.position = target;
				yield return Yielders.EndOfFrame;
			}
		// The count rises only after the cookie reaches the dish, so the quantity text and the win
		// check follow arrivals.
		m_Cracked++;
		RefreshCrackedText ();
		if (IsCompleted ())
		{
			m_CookieDish.GetComponent<Animator>().SetTrigger ("DisAppear");
			m_Twin1.SetFinishTrigger ();
			GameManager.Instance.MissionMgrInstance.PlayWinEffect();
		}
		else
		{
			m_Twin1.Feed();
		}
		SimplePool.Despawn(cookie.gameObject);
		yield return Yielders.EndOfFrame;
	}



	public void SetTarget (int target)
	{
		m_Target 	  = target;
		m_Cracked	  = 0;
		RefreshCrackedText ();
	}

	public void RefreshCrackedText ()
	{
		// m_CrackedText is found in Start, so this check covers a SetTarget call made before then.
		if (m_CrackedText != null)
		{
			m_CrackedText.text =  (m_Target - m_Cracked).ToString();
		}
		if (m_CookieOrder != null)
		{
			m_CookieOrder.Hightlight();
		}
	}

	public bool IsCompleted ()
	{
		// Only an exact match completes the level: target 3 with 4 cracks gives false.
		return m_Target == m_Cracked;
	}

	public void RunOutOfMoves()
	{
		m_Twin1.SetFailTrigger ();
	}

	public void HideDishes()
	{
		m_TargetDish.gameObject.SetActive (false);
	}

	public void ShowDished()
	{
		m_TargetDish.gameObject.SetActive (true);
	}

	public  int GetFomationScore (Fomation fm)
	{
		return GameManager.Instance.BoardInstance.GetCookieScore (fm);
	}

	public void PlayWinAnimation()
	{
		m_Alice.SetActive(true);
	}

	public float GetProgress ()
	{
		return (float) m_Cracked / (float) m_Target;
	}
}
