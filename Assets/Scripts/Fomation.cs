using System.Collections.Generic;

/// <summary>
/// A detected match: its cells, colour, and the special tile it creates (NONE for none) and where.
/// </summary>
public class Fomation {
	public List<BoardPosition> m_CellList = new List<BoardPosition>();
	public int m_Color;
	public BoardPosition m_CreatePos;
	public TileType m_CreateType = TileType.NONE;
	public bool m_Valid;
}
