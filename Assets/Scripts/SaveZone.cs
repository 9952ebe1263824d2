using UnityEngine;

public class SaveZone : MonoBehaviour
{
    public Animator m_Animator;


    private BoardPosition   m_Pos;      // Position on the board
    private bool            m_Visible = true;

    /// <summary>
    /// Read-only from outside, and nothing here changes m_Visible, so it stays true.
    /// </summary>
    public bool Visible { get { return m_Visible; } }
    /// <summary>
    /// The board position has no default here and is assigned from outside.
    /// </summary>
    public BoardPosition Position { get { return m_Pos; } set { m_Pos = value; } }

	// Use this for initialization
	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
	    
	}
}
