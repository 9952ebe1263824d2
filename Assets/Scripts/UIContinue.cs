using UnityEngine;
using System.Collections;

public class UIContinue : MonoBehaviour {
	public FlyCoin m_FlyCoin;

	public UIPopup m_UIShopPopup;
	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {	
	}

	public void OnYes() {
		// A tap while the coin effect plays buys nothing more.
		if(m_FlyCoin.gameObject.activeSelf) {
			return;
		}
		if(GameManager.Instance.GetCoin() >= GlobalConfig.CONTINUE) {
			// The negative amount only labels the effect; UseCoin below spends the positive
			// constant.
			StartCoroutine(coShowFlyCoin(-GlobalConfig.CONTINUE));
		}else{
			m_UIShopPopup.Show();
		}
	}

	IEnumerator coShowFlyCoin(int amount) {
		GameManager.Instance.UseCoin(GlobalConfig.CONTINUE);

		m_FlyCoin.SetAmount(amount);
		m_FlyCoin.gameObject.SetActive(true);		
		// The board resumes only after the one-second coin effect ends.
		yield return Yielders.Get(1f);
		m_FlyCoin.gameObject.SetActive(false);
		GetComponent<UIPopup>().Hide();
		GameManager.Instance.BoardInstance.OnRebuyConfirmed(true);
	}
}
