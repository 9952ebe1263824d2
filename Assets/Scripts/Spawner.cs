/*
 * Keeps a spawner's board position, visibility flag and ID; SetID also shows the ID through the
 * linked score text, while the plain ID setter does not.
 */
using UnityEngine;

public class Spawner : MonoBehaviour {

	private BoardPosition m_Pos;
	private int m_ID;
	private bool m_Visible = true;

	public ScoreText m_ScoreText;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public bool Visible {
		set { m_Visible = value; }
		get { return m_Visible; }
	}

	public int ID {
		set { m_ID = value; }
		get { return m_ID; }
	}

	public BoardPosition Position {
		get { return m_Pos; }
		set { m_Pos = value; }
	}

	/// <summary>
	/// Use this rather than the ID setter when the number must show on screen; m_ScoreText must be
	/// assigned.
	/// </summary>
	public void SetID( int id ) {
		m_ID = id;
		m_ScoreText.SetScore( id );
	}

}
