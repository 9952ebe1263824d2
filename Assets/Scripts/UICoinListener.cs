using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UICoinListener : MonoBehaviour {

	Text m_CoinText;
	// Use this for initialization
	void Start () {
		m_CoinText = GetComponent<Text>();
		Refresh();

		// After the initial Refresh above, each CoinChanged event redraws the balance.
		EventManager.StartListening("CoinChanged", Refresh);
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Refresh() {
		m_CoinText.text = GameManager.Instance.GetCoin().ToString();
	}
}
