using UnityEngine;

/// <summary>
/// An object lying over a cell, such as a wire lock. Its sprite is m_Sprites[(int)type].
/// </summary>
public class UpperTile : MonoBehaviour {
	public Sprite[] m_Sprites;
	public UpperTileType m_Type;
	public Cell m_CellOwner;

	public void SetUpperTile(UpperTileType type) {
		m_Type = type;
		GetComponent<SpriteRenderer>().sprite = m_Sprites[(int)type];
	}
}
