using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A styled label. SetText shows the string on the Text of this object and keeps it.
/// </summary>
public class StyleText : MonoBehaviour {
	public string m_Text;

	public void SetText(string s) {
		m_Text = s;
		Text text = GetComponent<Text>();
		if (text != null) text.text = s;
	}
}
