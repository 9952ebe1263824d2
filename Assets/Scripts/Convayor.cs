/*
 * Stores a board position and, in SetConvayor, turns an ordered pair of codes, prev and next, into
 * one of three sprites from m_SpriteList plus X and Y flips and a z-rotation; both codes are kept
 * in m_Prev and m_Next.
 */
using UnityEngine;

public class Convayor : MonoBehaviour
{
	private BoardPosition m_Pos;
	public SpriteRenderer m_Image;
	/// <summary>
	/// Needs at least three entries, since SetConvayor only reads indexes 0, 1 and 2.
	/// </summary>
	public Sprite[] m_SpriteList;
	public int m_Prev;
	public int m_Next;

	public BoardPosition Position
	{
		get
		{
			return m_Pos;
		}
		set
		{
			m_Pos = value;
		}
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Twelve branches cover every ordered pair of different codes from 1 to 4, and each of them
	/// sets the rotation, to 0 in ten of them, so a turn from an earlier call does not carry over.
	/// </summary>
	public void SetConvayor(int prev, int next)
	{
		m_Prev = prev;
		m_Next = next;
		if (prev == 1 && next == 2)
		{
			// The three sprites are reused through flips, e.g. 1→2 and 3→2 both use sprite 1 and
			// differ only in flipX.
			m_Image.sprite = m_SpriteList[1];
			m_Image.flipX = true;
			m_Image.flipY = false;
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else if (prev == 1 && next == 3)
		{
			m_Image.sprite = m_SpriteList[2];
			m_Image.flipX = true;
			m_Image.flipY = false;
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else if (prev == 1 && next == 4)
		{
			m_Image.sprite = m_SpriteList[1];
			m_Image.flipX = true;
			m_Image.flipY = true;
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else if (prev == 2 && next == 1)
		{
			m_Image.sprite = m_SpriteList[0];
			m_Image.flipX = true;
			m_Image.flipY = false;
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else if (prev == 2 && next == 3)
		{
			m_Image.sprite = m_SpriteList[0];
			m_Image.flipX = false;
			m_Image.flipY = false;
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else if (prev == 2 && next == 4)
		{
			m_Image.sprite = m_SpriteList[2];
			m_Image.flipX = false;
			m_Image.flipY = true;
			// Only this pair and 4→2 turn the image, by 90 and -90 degrees, both with sprite 2 and
			// flipY.
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 90);
		}
		else if (prev == 3 && next == 1)
		{
			m_Image.sprite = m_SpriteList[2];
			m_Image.flipX = false;
			m_Image.flipY = false;
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else if (prev == 3 && next == 2)
		{
			m_Image.sprite = m_SpriteList[1];
			m_Image.flipX = false;
			m_Image.flipY = false;
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else if (prev == 3 && next == 4)
		{
			m_Image.sprite = m_SpriteList[1];
			m_Image.flipX = false;
			m_Image.flipY = true;
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else if (prev == 4 && next == 1)
		{
			m_Image.sprite = m_SpriteList[0];
			m_Image.flipX = true;
			m_Image.flipY = true;
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else if (prev == 4 && next == 2)
		{
			m_Image.sprite = m_SpriteList[2];
			m_Image.flipX = false;
			m_Image.flipY = true;
			m_Image.transform.rotation = Quaternion.Euler(0, 0, -90);
		}
		else if (prev == 4 && next == 3)
		{
			m_Image.sprite = m_SpriteList[0];
			m_Image.flipX = false;
			m_Image.flipY = true;
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else
		{
			// Any other pair, such as equal codes or a code outside 1 to 4, lands here.
			m_Image.sprite = m_SpriteList[2];
			m_Image.flipX = false;
			m_Image.flipY = false;
		}
	}
}
