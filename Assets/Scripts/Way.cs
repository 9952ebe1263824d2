using UnityEngine;

/// <summary>
/// One end of a portal. Ways with the same ID pair up: tiles falling out of the out way come in at
/// the in way. Child "Score" shows the ID and child "Image" whether the way is in or out.
/// </summary>
public class Way : MonoBehaviour {
	public Sprite m_InSprite;
	public Sprite m_OutSprite;

	private int m_ID;
	private bool m_IsOut;
	private bool m_Visible = true;
	private BoardPosition m_Pos;

	public int ID {
		get { return m_ID; }
	}

	public bool IsOut {
		get { return m_IsOut; }
	}

	public bool Visible {
		get { return m_Visible; }
	}

	public BoardPosition Position {
		get { return m_Pos; }
		set { m_Pos = value; }
	}

	public void SetID(int id, bool isOut, bool visible) {
		m_ID = id;
		m_IsOut = isOut;
		m_Visible = visible;
		transform.FindChild("Score").GetComponent<ScoreText>().SetScore(id);
		transform.FindChild("Image").GetComponent<SpriteRenderer>().sprite = isOut ? m_OutSprite : m_InSprite;
	}
}
