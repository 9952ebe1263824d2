using System;
using System.Collections.Generic;

/// <summary>
/// A board coordinate: row 0 is the top row, col 0 the left column. GetBoardPosition hands out
/// one shared instance per coordinate (any ints, valid or not); equality compares values.
/// </summary>
[Serializable]
public class BoardPosition {
	public int row;
	public int col;

	private static Dictionary<long, BoardPosition> m_Cache = new Dictionary<long, BoardPosition>();

	public BoardPosition(int row, int col) {
		this.row = row;
		this.col = col;
	}

	public static BoardPosition GetBoardPosition(int row, int col) {
		long key = ((long)row << 32) | (uint)col;
		BoardPosition pos;
		if (!m_Cache.TryGetValue(key, out pos)) {
			pos = new BoardPosition(row, col);
			m_Cache[key] = pos;
		}
		return pos;
	}

	public static BoardPosition operator +(BoardPosition a, BoardPosition b) {
		return new BoardPosition(a.row + b.row, a.col + b.col);
	}

	public static bool operator ==(BoardPosition a, BoardPosition b) {
		if (ReferenceEquals(a, b)) return true;
		if ((object)a == null || (object)b == null) return false;
		return a.row == b.row && a.col == b.col;
	}

	public static bool operator !=(BoardPosition a, BoardPosition b) {
		return !(a == b);
	}

	public override bool Equals(object obj) {
		return this == (obj as BoardPosition);
	}

	public override int GetHashCode() {
		return row * 397 ^ col;
	}
}
