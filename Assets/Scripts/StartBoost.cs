/*
 * Keeps a boost's type, direction and board cells; SetType picks its sprite, shows one direction
 * arrow and, for types 1 and 3, finds the neighbouring cell as Position2.
 */
using UnityEngine;

public class StartBoost : MonoBehaviour {

	private BoardPosition m_Pos;
	private BoardPosition m_Pos2;

	private int m_Type;
	private int m_Direction;

	public Sprite[] m_SpriteList;
	public SpriteRenderer m_Image;
	public SpriteRenderer[] m_DirectionImage;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public int Type {
		get { return m_Type; }
		set { m_Type = value; }
	}

	public int Direction {
		get { return m_Direction; }
		set { m_Direction = value; }
	}

	public BoardPosition Position {
		get { return m_Pos; }
		set { m_Pos = value; }
	}

	public BoardPosition Position2 {
		get { return m_Pos2; }
		set { m_Pos2 = value; }
	}

	public void SetType( int type, int direction ) {
		m_Type = type;
		m_Direction = direction;

		// Types start at 1: type 1 uses the first sprite.
		m_Image.sprite = m_SpriteList[ type - 1 ];

		// Hides all four arrows so at most one stays shown.
		for(int i=0; i<4; ++i) {
			m_DirectionImage[i].gameObject.SetActive( false );			
		}

		// Other types keep their old Position2.
		if( type == 1 || type == 3 ) {
			m_DirectionImage[ direction ].gameObject.SetActive( true );
			// Position must be set first; e.g. row 2, col 5 with direction 2 (right) gives row 2,
			// col 6.
			m_Pos2 = m_Pos;
			switch( direction ) {
			case 0: // left
				m_Pos2 = BoardPosition.GetBoardPosition( m_Pos2.row, (m_Pos2.col-1) );
				break;
			case 1: // up
				m_Pos2 = BoardPosition.GetBoardPosition( (m_Pos2.row-1), m_Pos2.col );
				break;
			case 2: // right
				m_Pos2 = BoardPosition.GetBoardPosition( m_Pos2.row, (m_Pos2.col+1) );
				break;
			case 3: // down
				m_Pos2 = BoardPosition.GetBoardPosition( (m_Pos2.row+1), m_Pos2.col );
				break;
			}
		}
	}

}
