using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The coin-spend effect; the caller shows it for a second with the amount spent (negative).
/// </summary>
public class FlyCoin : MonoBehaviour {
	public Text m_AmountText;

	public void SetAmount(int amount) {
		m_AmountText.text = amount.ToString();
	}
}
