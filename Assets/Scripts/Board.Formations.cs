/*
 * Finds matching formations of tiles, scores and explodes them, sets off special tiles, and
 * searches for swaps for hints, auto-play and the boss. The two formation builders fill a Fomation
 * passed by ref (cells, colour, special type, creation cell) and mark its cells with
 * IsSelectedInFomation. FomationExplode then consumes it and places the new special tile.
 * ExplodeTile sends a special tile to its row, column, ring or colour-clearing routine.
 * IsThereGoodMove, AutoMove and BossMove clear the selection marks, trial-swap neighbouring tiles
 * with SwapCellLogic, build formations on the swapped board, and swap back before acting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Board : MonoBehaviour {
	
	/// <summary>
	/// Compares row and col field by field, so positions match by coordinates; each call is a
	/// linear scan, so building an n-cell formation costs about n² comparisons.
	/// </summary>
	bool IsBoardPointInList(List<BoardPosition> l, BoardPosition b) {
		for (int i = 0; i < l.Count; ++i) {
			if (l[i].col == b.col) {
				if (l[i].row == b.row) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Coroutine that consumes a finished Fomation: every listed cell that still holds a tile is
	/// exploded, the special tile (if any) is placed at m_CreatePos after a short wait, and the
	/// score is shown at the averaged position.
	/// </summary>
	IEnumerator FomationExplode(Fomation fm) {
		// Running sums of cell world positions, used only to place the score text.
		float sy = 0;
		float sx = 0;
		// Static value shared by all tiles, zeroed at the start of each formation's explosions.
		Tile.DelayFly = 0;
		for (int i = 0; i < fm.m_CellList.Count; ++i) {
			BoardPosition bp = fm.m_CellList[i];
			if (m_CellMat[bp.row, bp.col].m_Tile) {
				if (fm.m_CreateType != TileType.NONE) {
					if (! (m_CellMat[bp.row, bp.col].m_Tile.IsWrapped())) {
						// When a special tile will be made, ordinary tiles are exploded toward the
						// creation cell, 0.5 units in front of it on z; wrapped tiles explode
						// where they are.
						m_CellMat[bp.row,bp.col].m_Tile.StartExplode(true, m_CellMat[fm.m_CreatePos.row, fm.m_CreatePos.col].transform.position + new Vector3(0, 0, -0.5f));
					}
					else {
						m_CellMat[bp.row, bp.col].m_Tile.StartExplode();
					}
				}
				else {
					m_CellMat[bp.row, bp.col].m_Tile.StartExplode();
				}
				sx += m_CellMat[bp.row, bp.col].transform.position.x;
				sy += m_CellMat[bp.row, bp.col].transform.position.y;
			}
		}
		if (fm.m_CreateType != TileType.NONE) {
			// The creation cell is filled only if its tile has gone; if a tile is still there,
			// nothing is created.
			if (m_CellMat[fm.m_CreatePos.row, fm.m_CreatePos.col].m_Tile == null) {
				// After 0.2 s a tile may have moved into the cell; it is turned into the special
				// type instead of spawning a new one.
				yield return Yielders.Get(0.2f);
				if (m_CellMat[fm.m_CreatePos.row, fm.m_CreatePos.col].m_Tile) {
					Tile t = m_CellMat[fm.m_CreatePos.row, fm.m_CreatePos.col].m_Tile;
					t.SetTile(fm.m_CreateType, fm.m_Color);
					t.PlayComboApper();
				}
				else {
					// A pooled tile gets linked both ways, tile to cell through m_CellOwner and
					// cell to tile through m_Tile, before its type is set.
					GameObject newTileObj = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);
					Tile newTile = newTileObj.GetComponent<Tile>();
					newTile.m_CellOwner = m_CellMat[fm.m_CreatePos.row, fm.m_CreatePos.col];
					m_CellMat[fm.m_CreatePos.row, fm.m_CreatePos.col].m_Tile = newTile;
					newTile.transform.position = m_CellMat[fm.m_CreatePos.row, fm.m_CreatePos.col].transform.position + new Vector3(0, 0, -0.5f);
					newTile.SetTile(fm.m_CreateType, fm.m_Color);
					newTile.PlayComboApper();
				}
			}
		}
		// The first three cells earn FORMATION_BASE together, and each later cell at index i earns
		// base plus INCREMENT·i. Example: 5 cells give base + (base+3·inc) + (base+4·inc) = 3·base
		// + 7·inc.
		int score = 0;
		score += ScoreConfig.FORMATION_BASE;
		for (int i = 3; i < fm.m_CellList.Count; ++i) {
			score += ScoreConfig.FORMATION_BASE + ScoreConfig.FORMATION_INCREMENT * i;
		}
		ShowScoreText(score, new Vector3(sx / fm.m_CellList.Count, sy / fm.m_CellList.Count));
	}
	
	/// <summary>
	/// Builds a line-based formation from cell (i,j), whose tile must not be null. It seeds a list
	/// with the row run through the cell, or the column run if the row run is shorter than three,
	/// then treats the list as a queue, growing it with crossing runs and adjacent 2×2 same-colour
	/// blocks. cellA and cellB are the swapped cells; when given, they decide where the special
	/// tile appears.
	/// </summary>
	private void GetNoneSquareFormationFromCell(int i, int j, ref Fomation fm, Cell cellA = null, Cell cellB = null) {
		List<BoardPosition> l = new List<BoardPosition>();
		List<int> dirmask = new List<int>();
		List<BoardPosition> newList = new List<BoardPosition>();
		int index = 0;
		// The column run is looked at only when the row run is shorter than three; a cross through
		// (i,j) is then completed by the queue walk below.
		Row row_contain = GetRowContain(i, j, true);
		// By default the special tile appears at the start cell; it moves to a swapped cell if the
		// run contains one.
		fm.m_CreatePos = BoardPosition.GetBoardPosition(i, j);
		fm.m_Color = m_CellMat[i, j].m_Tile.m_Color;
		if (row_contain.count >= 3) {
			for (int k = 0; k < row_contain.count; ++k) {
				BoardPosition bp = BoardPosition.GetBoardPosition(row_contain.row, row_contain.col + k);
				l.Add(bp);
				dirmask.Add(0);
				if ((cellA && bp == cellA.m_Pos) || (cellB && bp == cellB.m_Pos)) {
					fm.m_CreatePos = bp;
				}
			}
			// A run of four makes a stripe. With both swapped cells known, a swap within a row
			// gives HORIZONAL and any other swap gives VERTICAL; with no swap, a row of four gives
			// VERTICAL.
			if (row_contain.count == 4) {
				if (cellA && cellB) {
					if (cellA.m_Pos.row == cellB.m_Pos.row) {
						fm.m_CreateType = TileType.HORIZONAL;
					}
					else {
						fm.m_CreateType = TileType.VERTICAL;
					}
				}
				else {
					fm.m_CreateType = TileType.VERTICAL;
				}
			}
			else if (row_contain.count >= 5) {
				fm.m_CreateType = TileType.BOMB;
			}
		}
		else {
			Column col_contain = GetColumnContain(i, j, true);
			if (col_contain.count >= 3) {
				for (int k = 0; k < col_contain.count; ++k) {
					BoardPosition bp = BoardPosition.GetBoardPosition(col_contain.row + k, col_contain.col);
					l.Add(bp);
					dirmask.Add(1);
					if ((cellA && bp == cellA.m_Pos) || (cellB && bp == cellB.m_Pos)) {
						fm.m_CreatePos = bp;
					}
				}
				if (col_contain.count == 4) {
					if (cellA && cellB) {
						if (cellA.m_Pos.row == cellB.m_Pos.row) {
							fm.m_CreateType = TileType.HORIZONAL;
						}
						else {
							fm.m_CreateType = TileType.VERTICAL;
						}
					}
					else {
						// Without swap cells, a column of four gives HORIZONAL, the reverse of the
						// row case above.
						fm.m_CreateType = TileType.HORIZONAL;
					}
				}
				else if (col_contain.count >= 5) {
					fm.m_CreateType = TileType.BOMB;
				}
			}
		}
		// Walks l as a queue while it grows. dirmask runs parallel to l: 0 means the entry came
		// from a row, so its column is checked; 1 means it came from a column, so its row is
		// checked. The walk ends once every added entry is processed; an empty l ends it at once.
		while (true) {
			if (index == l.Count) {
				break;
			}
			else {
				BoardPosition bp = l[index];
				int mask = dirmask[index];
				++index;
				if (mask == 0) {
					//row
					Column tempCol = GetColumnContain(bp.row, bp.col, false);
					// A crossing column of three or more makes the formation WRAPPED, or BOMB if
					// that column holds five or more. Example: a row of 3 and a column of 3
					// sharing a corner give 5 cells and WRAPPED.
					if (tempCol.count >= 3) {
						for (int k = 0; k < tempCol.count; ++k) {
							BoardPosition temp_bp = BoardPosition.GetBoardPosition(tempCol.row + k, tempCol.col);
							if (!IsBoardPointInList(l, temp_bp)) {
								l.Add(temp_bp);
								dirmask.Add(1);
								// The creation cell moves to bp, the crossing cell, not temp_bp.
								// With swap cells it moves only if bp is one of them; without them
								// the last crossing found wins.
								if (cellA != null && cellB != null) {
									if ((cellA && bp == cellA.m_Pos) || (cellB && bp == cellB.m_Pos)) {
										fm.m_CreatePos = bp;
									}
								}
								else {
									fm.m_CreatePos = bp;
								}
							}
							// BOMB is never downgraded, but a stripe type chosen earlier is
							// replaced by WRAPPED. This runs for every cell of the crossing run,
							// including cells already listed.
							if (fm.m_CreateType != TileType.BOMB) {
								if (tempCol.count >= 5) {
									fm.m_CreateType = TileType.BOMB;
								}
								else {
									fm.m_CreateType = TileType.WRAPPED;
								}
							}
						}
					}
				}
				else if (mask == 1) {
					//col
					Row tempRow = GetRowContain(bp.row, bp.col, false);
					if (tempRow.count >= 3) {
						for (int k = 0; k < tempRow.count; ++k) {
							BoardPosition temp_bp = BoardPosition.GetBoardPosition(tempRow.row, tempRow.col + k);
							if (!IsBoardPointInList(l, temp_bp)) {
								l.Add(temp_bp);
								dirmask.Add(0);
								if (cellA != null && cellB != null) {
									if ((cellA && bp == cellA.m_Pos) || (cellB && bp == cellB.m_Pos)) {
										fm.m_CreatePos = bp;
									}
								}
								else {
									fm.m_CreatePos = bp;
								}
							}
							if (fm.m_CreateType != TileType.BOMB) {
								if (tempRow.count >= 5) {
									fm.m_CreateType = TileType.BOMB;
								}
								else {
									fm.m_CreateType = TileType.WRAPPED;
								}
							}
						}
					}
				}
				
				//up
				BoardPosition topBp = BoardPosition.GetBoardPosition(bp.row - 1, bp.col);
				BoardPosition topRightBp = BoardPosition.GetBoardPosition(bp.row - 1, bp.col + 1);
				BoardPosition rightBp = BoardPosition.GetBoardPosition(bp.row, bp.col + 1);
				// If the cells above, above-right and right of bp all share the formation colour,
				// that 2×2 block is merged in. The && chain checks that each cell exists and holds
				// a tile before its colour is read. Added cells get mask 0, so their columns are
				// checked in turn.
				if (IsBoardPositionValidAndContainTile(topBp) && m_CellMat[topBp.row, topBp.col].m_Tile.m_Color == fm.m_Color &&
					IsBoardPositionValidAndContainTile(topRightBp) && m_CellMat[topRightBp.row, topRightBp.col].m_Tile.m_Color == fm.m_Color &&
					IsBoardPositionValidAndContainTile(rightBp) && m_CellMat[rightBp.row, rightBp.col].m_Tile.m_Color == fm.m_Color) {
					if (!IsBoardPointInList(l, topBp)) {
						l.Add(topBp);
						dirmask.Add(0);
					}
					if (!IsBoardPointInList(l, topRightBp)) {
						l.Add(topRightBp);
						dirmask.Add(0);
					}
					if (!IsBoardPointInList(l, rightBp)) {
						l.Add(rightBp);
						dirmask.Add(0);
					}
				}
				//down
				BoardPosition leftBp = BoardPosition.GetBoardPosition(bp.row, bp.col - 1);
				BoardPosition downLeftBp = BoardPosition.GetBoardPosition(bp.row + 1, bp.col - 1);
				BoardPosition downBp = BoardPosition.GetBoardPosition(bp.row + 1, bp.col);
				// The same test for the block to the left, below-left and below of bp.
				if (IsBoardPositionValidAndContainTile(leftBp) && m_CellMat[leftBp.row, leftBp.col].m_Tile.m_Color == fm.m_Color &&
					IsBoardPositionValidAndContainTile(downLeftBp) && m_CellMat[downLeftBp.row, downLeftBp.col].m_Tile.m_Color == fm.m_Color &&
					IsBoardPositionValidAndContainTile(downBp) && m_CellMat[downBp.row, downBp.col].m_Tile.m_Color == fm.m_Color) {
					if (!IsBoardPointInList(l, leftBp)) {
						l.Add(leftBp);
						dirmask.Add(0);
					}
					if (!IsBoardPointInList(l, downLeftBp)) {
						l.Add(downLeftBp);
						dirmask.Add(0);
					}
					if (!IsBoardPointInList(l, downBp)) {
						l.Add(downBp);
						dirmask.Add(0);
					}
				}
			}
		}
		fm.m_CellList = l;
		// A formation needs at least three cells and a real colour (-1 is excluded). Its cells are
		// marked as selected so that square searches skip them. When nothing was found,
		// m_CreatePos and m_Color stay set but m_Valid is false.
		if (fm.m_CellList.Count >= 3 && fm.m_Color != -1) {
			fm.m_Valid = true;
			for (int k = 0; k < l.Count; ++k) {
				m_CellMat[l[k].row, l[k].col].IsSelectedInFomation = true;
			}
			// Colours above 5 still form a valid formation but never create a special tile.
			if (fm.m_Color > 5) {	//slot
				fm.m_CreateType = TileType.NONE;
			}
		}
		else {
			fm.m_Valid = false;
		}
	}
	
	/// <summary>
	/// Tests the four 2×2 blocks that have (i,j) as a corner. Each block of four matchable,
	/// unselected tiles of one colour is merged into temp, and the formation becomes a BUTTERFLY.
	/// temp is then grown by any line runs of three or more through its cells.
	/// </summary>
	void GetSquareFormationFromCell(int i, int j, ref Fomation fm, Cell cellA = null, Cell cellB = null) {
		List<BoardPosition> temp = new List<BoardPosition>();
		fm.m_CellList = new List<BoardPosition>();
		for (int x = i - 1; x <= i; ++x) {
			for (int y = j - 1; y <= j; ++y) {
				// The upper bounds leave room for x+1 and y+1, so every 2×2 block stays on the
				// board.
				if (x >= 0 && y >= 0 && x < m_Height - 1 && y < m_Width - 1) {
					// Cells already marked by an earlier formation are excluded, so a cell is not
					// claimed twice.
					if (!m_CellMat[x, y].IsEmpty() && !m_CellMat[x, y].IsSelectedInFomation && m_CellMat[x, y].m_Tile.IsMatchable()) {
						bool isSquare = true;
						int color = m_CellMat[x, y].m_Tile.m_Color;
						if (m_CellMat[x, y + 1].IsEmpty() || m_CellMat[x, y + 1].m_Tile.m_Color != color || m_CellMat[x, y + 1].IsSelectedInFomation || !m_CellMat[x, y + 1].m_Tile.IsMatchable()) {
							isSquare = false;
						}
						if (m_CellMat[x + 1, y].IsEmpty() || m_CellMat[x + 1, y].m_Tile.m_Color != color || m_CellMat[x + 1, y].IsSelectedInFomation || !m_CellMat[x + 1, y].m_Tile.IsMatchable()) {
							isSquare = false;
						}
						if (m_CellMat[x + 1, y + 1].IsEmpty() || m_CellMat[x + 1, y + 1].m_Tile.m_Color != color || m_CellMat[x + 1, y + 1].IsSelectedInFomation || !m_CellMat[x + 1, y + 1].m_Tile.IsMatchable()) {
							isSquare = false;
						}
						if (isSquare && color != -1) {
							BoardPosition bp00 = BoardPosition.GetBoardPosition(x, y); 
							BoardPosition bp01 = BoardPosition.GetBoardPosition(x + 1, y); 
							BoardPosition bp10 = BoardPosition.GetBoardPosition(x, y + 1);
							BoardPosition bp11 = BoardPosition.GetBoardPosition(x + 1, y + 1);
							// Squares that overlap share cells, which are listed once.
							if (!IsBoardPointInList(temp, bp00)) temp.Add(bp00); 
							if (!IsBoardPointInList(temp, bp01)) temp.Add(bp01);
							if (!IsBoardPointInList(temp, bp10)) temp.Add(bp10); 
							if (!IsBoardPointInList(temp, bp11)) temp.Add(bp11);
							bool found = false;
							// The creation cell is the first corner, in the order bp00, bp01,
							// bp10, bp11, that matches a swapped cell; otherwise it is (i,j). When
							// several squares are found, the last one sets it.
							if (cellA && cellB) {
								if (bp00 == cellA.m_Pos || bp00 == cellB.m_Pos) {
									fm.m_CreatePos = bp00;
									found = true;
								}
							}
							if (!found && cellA && cellB) {
								if (bp01 == cellA.m_Pos || bp01 == cellB.m_Pos) {
									fm.m_CreatePos = bp01;
									found = true;
								}
							}
							if (!found && cellA && cellB) {
								if (bp10 == cellA.m_Pos || bp10 == cellB.m_Pos) {
									fm.m_CreatePos = bp10;
									found = true;
								}
							}
							if (!found && cellA && cellB) {
								if (bp11 == cellA.m_Pos || bp11 == cellB.m_Pos) {
									fm.m_CreatePos = bp11;
									found = true;
								}
							}
							if (!found) {
								fm.m_CreatePos = BoardPosition.GetBoardPosition(i, j); 
							}
							fm.m_CreateType = TileType.BUTTERFLY;
							fm.m_Valid = true;
						}
					}
				}
			}
		}
		// Queue walk over temp: line runs of three or more through each cell add their unselected
		// cells, and those are expanded in turn. The type stays BUTTERFLY whatever the runs add.
		int tempIndex = 0;
		while (tempIndex < temp.Count) {
			BoardPosition bp = temp[tempIndex];
			++tempIndex;
			Column tempCol = GetColumnContain(bp.row, bp.col, false);
			if (tempCol.count >= 3) {
				for (int k = 0; k < tempCol.count; ++k) {
					BoardPosition temp_bp = BoardPosition.GetBoardPosition(tempCol.row + k, tempCol.col);
					if (! IsBoardPointInList(temp, temp_bp) && ! m_CellMat[temp_bp.row, temp_bp.col].IsSelectedInFomation) {
						temp.Add(temp_bp); 
					}
				}
			}
			Row tempRow = GetRowContain(bp.row, bp.col, false);
			if (tempRow.count >= 3) {
				for (int k = 0; k < tempRow.count; ++k) {
					BoardPosition temp_bp = BoardPosition.GetBoardPosition(tempRow.row, tempRow.col + k);
					if (! IsBoardPointInList(temp, temp_bp) && ! m_CellMat[temp_bp.row, temp_bp.col].IsSelectedInFomation) {
						temp.Add(temp_bp); 
					}
				}
			}
		}
		// If no square was found, m_CellList stays the empty list and no cell is marked.
		if (fm.m_Valid) {
			fm.m_CellList = temp;
			for (int k = 0; k < temp.Count; ++k) {
				m_CellMat[temp[k].row, temp[k].col].IsSelectedInFomation = true;
			}
			// This method never assigns m_Color, so the test uses whatever value fm already held.
			if (fm.m_Color > 5) {	//slot
				fm.m_CreateType = TileType.NONE;
			}
		}
	}
	
	/// <summary>
	/// Stripe tiles explode through coroutines, while wrapped and bomb tiles explode at once; every
	/// other type does nothing.
	/// </summary>
	public void ExplodeTile(Tile tile) {
		switch(tile.m_Type)
		{
			case TileType.HORIZONAL:
				StartCoroutine(ExplodeHorizonalTile(tile));
				break;
			case TileType.VERTICAL:
				StartCoroutine(ExplodeVerticalTile(tile));
				break;
			case TileType.WRAPPED:
				ExplodeWrapped(tile);
				break;
			case TileType.BOMB:
				ExplodeBomb(tile);
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Explodes every tile in the owner's row that allows combo explosion, then plays a pooled
	/// horizontal effect at z -0.2 that is despawned after one second.
	/// </summary>
	IEnumerator ExplodeHorizonalTile(Tile tile) {
		BoardPosition bp = tile.m_CellOwner.m_Pos; 
		for (int j = 0; j < m_Width; ++j) {
			if (m_CellMat[bp.row, j].m_Tile && m_CellMat[bp.row, j].m_Tile.IsExplodeInCombo()) {
				m_CellMat[bp.row, j].m_Tile.StartExplode();
			}
		}
		GameObject expl = SimplePool.Spawn("SingleExplosion", Vector3.zero, Quaternion.identity);
		
		Vector3 pos = tile.transform.position;
		pos.z = -0.2f;
		expl.transform.position = pos;
		expl.GetComponent<Explosion>().PlayLongExplosion(tile.m_Color); 
		Despawn(expl, 1.0f); 
		
		yield return Yielders.EndOfFrame;
	}
	
	/// <summary>
	/// Column version of the stripe explosion; the same effect is rotated 90° to lie vertically.
	/// </summary>
	IEnumerator ExplodeVerticalTile(Tile tile) {
		BoardPosition bp = tile.m_CellOwner.m_Pos;
		for (int i = 0; i < m_Height; ++i) {
			if (m_CellMat[i, bp.col].m_Tile && m_CellMat[i, bp.col].m_Tile.IsExplodeInCombo()) {
				m_CellMat[i, bp.col].m_Tile.StartExplode();
			}
		}
		GameObject expl = SimplePool.Spawn("SingleExplosion", Vector3.zero, Quaternion.identity);
		Vector3 pos = tile.transform.position;
		pos.z = -0.2f;
		expl.transform.position = pos;
		expl.transform.localRotation = Quaternion.Euler(0, 0, 90);
		expl.GetComponent<Explosion>().PlayLongExplosion(tile.m_Color); 
		Despawn(expl, 1.0f);
		yield return Yielders.EndOfFrame;  
	}
	
	/// <summary>
	/// Explodes the eight neighbours but not the centre; cells off the board, invalid cells and
	/// tiles that refuse combo explosion are skipped.
	/// </summary>
	void ExplodeWrapped(Tile tile) {
		BoardPosition bp = tile.m_CellOwner.m_Pos; 
		for (int i = -1; i < 2; ++i) {
			for (int j = -1; j < 2; ++j) {
				if (i != 0 || j != 0) {
					BoardPosition temp = BoardPosition.GetBoardPosition(bp.row + i, bp.col + j); 
					if (IsBoardPositionValid(temp) && m_CellMat[temp.row, temp.col].m_Tile && m_CellMat[temp.row, temp.col].m_Tile.IsExplodeInCombo()) {
						m_CellMat[temp.row, temp.col].m_Tile.StartExplode();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike ExplodeWrapped, this includes the centre cell and does not check IsExplodeInCombo.
	/// </summary>
	void ExplodeCellSecondTime(Cell cell) {
		BoardPosition bp = cell.m_Pos; 
		for (int i = -1; i < 2; ++i) {
			for (int j = -1; j < 2; ++j) {
				BoardPosition temp = BoardPosition.GetBoardPosition(bp.row + i, bp.col + j); 
				if (IsBoardPositionValid(temp) && m_CellMat[temp.row, temp.col].m_Tile) {
					m_CellMat[temp.row, temp.col].m_Tile.StartExplode(); 
				}
			}
		}
	}
	
	/// <summary>
	/// Counts colour tiles for colours 0 to 5 and explodes every tile of the most common colour.
	/// Because of the strict &lt;, ties go to the lowest colour; counts {4,7,7,…} pick colour 1,
	/// and an all-zero count picks colour 0.
	/// </summary>
	void ExplodeBomb(Tile tile) {
		int[] colorCount = new int[6];
		for (int i = 0; i < m_Height; ++i) {
			for (int j = 0; j < m_Width; ++j) {
				if (IsBoardPositionValidAndContainTile(i, j) && m_CellMat[i, j].m_Tile.IsColor()) {
					colorCount[m_CellMat[i, j].m_Tile.m_Color]++; 
				} 
			}
		}
		
		int maxCount = colorCount[0];
		int maxColor = 0; 
		for (int i = 1; i < 6; ++i) {
			if (maxCount < colorCount[i]) {
				maxCount = colorCount[i]; 
				maxColor = i;
			}
		}
		
		for (int i = 0; i < m_Height; ++i) {
			for (int j = 0; j < m_Width; ++j) {
				if (IsBoardPositionValidAndContainTile(i, j) && m_CellMat[i, j].m_Tile.IsColor() && m_CellMat[i, j].m_Tile.m_Color == maxColor) {
					m_CellMat[i, j].m_Tile.StartExplode(); 
				}
			}
		}
	}
	
	bool IsBoardPositionValid(BoardPosition b) {
		// Short-circuit && keeps m_CellMat from being indexed out of range; invalid cells are
		// treated like off-board positions.
		return b.row >= 0 && b.row < m_Height && b.col >= 0 && b.col < m_Width && ! m_CellMat[b.row, b.col].IsInvalid();  
	}
	
	bool IsBoardPositionValid(int row, int col) {
		return row >= 0 && row < m_Height && col >= 0 && col < m_Width && ! m_CellMat[row, col].IsInvalid();  
	}
	
	bool IsBoardPositionValidAndContainTile(BoardPosition b) {
		// Also requires a tile in the cell; callers rely on this before reading m_Tile.
		return b.row >= 0 && b.row < m_Height && b.col >= 0 && b.col < m_Width && ! m_CellMat[b.row, b.col].IsInvalid() && ! m_CellMat[b.row, b.col].IsEmpty();  
	}
	
	bool IsBoardPositionValidAndContainTile(int row, int col) {
		return row >= 0 && row < m_Height && col >= 0 && col < m_Width && ! m_CellMat[row, col].IsInvalid() && ! m_CellMat[row, col].IsEmpty();  
	}
	
	/// <summary>
	/// Row clear from a position rather than a tile: it always plays the strip sound, and shows the
	/// effect in the given colour only when asked.
	/// </summary>
	private void ExplodeRow(BoardPosition b, bool playeffect = false, int color = 0) {
		SoundManager.Instance.PlayStripEffect(); 
		
		Cell cell = m_CellMat[b.row, b.col];
		if (playeffect) {
			GameObject expl = SimplePool.Spawn("SingleExplosion", Vector3.zero, Quaternion.identity);
			Vector3 pos = cell.transform.position;
			pos.z = -0.2f;
			expl.transform.position = pos;
			expl.GetComponent<Explosion>().PlayLongExplosion(color); 
			Despawn(expl, 1.0f); 
		}
		
		for (int j = 0; j < m_Width; ++j) {
			if (m_CellMat[b.row, j].m_Tile && m_CellMat[b.row, j].m_Tile.IsExplodeInCombo()) {
				m_CellMat[b.row, j].m_Tile.StartExplode();
			}
		}
	}
	
	private void ExplodeColumn(BoardPosition b, bool playeffect = false, int color = 0) {
		SoundManager.Instance.PlayStripEffect(); 
		
		Cell cell = m_CellMat[b.row, b.col];
		if (playeffect) {
			GameObject expl = SimplePool.Spawn("SingleExplosion", Vector3.zero, Quaternion.identity);
			Vector3 pos = cell.transform.position;
			pos.z = -0.2f;
			expl.transform.position = pos;
			expl.transform.localRotation = Quaternion.Euler(0, 0, 90);
			expl.GetComponent<Explosion>().PlayLongExplosion(color); 
			Despawn(expl, 1.0f); 
		}
		
		for (int i = 0; i < m_Height; ++i) {
			if (m_CellMat[i, b.col].m_Tile && m_CellMat[i, b.col].m_Tile.IsExplodeInCombo()) {
				m_CellMat[i, b.col].m_Tile.StartExplode();
			}
		}
	}
	
	/// <summary>
	/// Symmetric test for swaps that combine directly: any two of stripe, wrapped and bomb, or a
	/// bomb with a colour tile. Two colour tiles, or a stripe or wrapped tile with a colour tile,
	/// are not combos.
	/// </summary>
	bool IsCombo(Tile a, Tile b) {
		if (a.IsStripped() && b.IsStripped()) {
			return true;
		}
		if (a.IsStripped() && b.IsWrapped() || a.IsWrapped() && b.IsStripped()) {
			return true;
		}
		if (a.IsStripped() && b.IsBomb() || a.IsBomb() && b.IsStripped()) {
			return true;
		}
		if (a.IsWrapped() && b.IsBomb() || a.IsBomb() && b.IsWrapped()) {
			return true;
		}
		if (a.IsBomb() && b.IsBomb() || a.IsBomb() && b.IsBomb()) {
			return true;
		}
		if (a.IsBomb() && b.IsColor() || a.IsColor() && b.IsBomb()) {	//bomb + color
			return true;
		}
		if (a.IsWrapped() && b.IsWrapped()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reports whether any swap of two neighbouring unblocked tiles makes a combo or a line
	/// formation. Only line-based formations are tested; GetSquareFormationFromCell is not called
	/// here. Rows are scanned from the bottom up.
	/// </summary>
	bool IsThereGoodMove() {
		int[] di = new int[]{0, -1, 0, 1};
		int[] dj = new int[]{-1, 0, 1, 0};
		
		for (int i = 0; i < m_Height; ++i) {
			for (int j = 0; j < m_Width; ++j) {
				// Selection marks are cleared first, since formation searches set them and trial
				// results would otherwise depend on earlier searches.
				m_CellMat[i, j].IsSelectedInFomation = false;
			}
		}
		
		for (int i = m_Height - 1; i >= 0; --i) {
			for (int j = 0; j < m_Width; ++j) {
				if (m_CellMat[i, j].m_Tile && ! m_CellMat[i, j].IsBlock()) {
					Cell a = m_CellMat[i, j];
					for (int k = 0; k < 4; ++k) {
						BoardPosition bp = BoardPosition.GetBoardPosition(a.m_Pos.row + di[k], a.m_Pos.col + dj[k]);
						if (IsBoardPositionValidAndContainTile(bp) && ! m_CellMat[bp.row, bp.col].IsBlock()) {
							Cell b = m_CellMat[bp.row, bp.col];
							if (IsCombo(a.m_Tile, b.m_Tile)) {
								// The combo return comes before any swap, so the board is
								// unchanged when it fires.
								return true;
							}
							bool rightMove = false;
							SwapCellLogic(a, b);
							Fomation fm = new Fomation(); 
							GetNoneSquareFormationFromCell(a.m_Pos.row, a.m_Pos.col, ref fm, null, null);
							if (fm.m_Valid) {
								rightMove = true;
							}
							if (! rightMove) {
								GetNoneSquareFormationFromCell(b.m_Pos.row, b.m_Pos.col, ref fm, null, null);
								if (fm.m_Valid) {
									rightMove = true;
								}
							}
							// The swap is undone before the result is acted on, leaving the board
							// as it was.
							SwapCellLogic(a, b); 
							if (rightMove) {
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Picks and starts the swap whose two formations hold the most cells together, or the first
	/// combo swap found. Strict &gt; keeps the earliest best in scan order; nothing happens if no
	/// swap scores above zero. Example: a 3-match at a and a 4-match at b score 7. Blocked cells
	/// are not skipped here.
	/// </summary>
	void AutoMove() {
		int[] di = new int[]{0, -1, 0, 1};
		int[] dj = new int[]{-1, 0, 1, 0};
		
		int saveScore = 0; 
		Cell saveA = null; 
		Cell saveB = null;
		
		for (int i = 0; i < m_Height; ++i) {
			for (int j = 0; j < m_Width; ++j) {
				m_CellMat[i, j].IsSelectedInFomation = false;
			}
		}
		
		for (int i = m_Height - 1; i >= 0; --i) {
			for (int j = 0; j < m_Width; ++j) {
				if (m_CellMat[i, j].m_Tile) {
					Cell a = m_CellMat[i, j];
					for (int k = 0; k < 4; ++k) {
						int score = 0;
						BoardPosition bp = BoardPosition.GetBoardPosition(a.m_Pos.row + di[k], a.m_Pos.col + dj[k]);
						if (IsBoardPositionValidAndContainTile(bp)) {
							Cell b = m_CellMat[bp.row, bp.col];
							if (IsCombo(a.m_Tile, b.m_Tile)) {
								StartCoroutine(SwapCell(a, b));
								return;
							}
							SwapCellLogic(a, b);
							Fomation fm = new Fomation(); 
							GetNoneSquareFormationFromCell(a.m_Pos.row, a.m_Pos.col, ref fm, null, null);
							if (fm.m_Valid) {
								score += fm.m_CellList.Count;
							}
							// fm is reused; each call overwrites m_CellList and m_Valid, so no
							// result from the first call carries over.
							GetNoneSquareFormationFromCell(b.m_Pos.row, b.m_Pos.col, ref fm, null, null);
							if (fm.m_Valid) {
								score += fm.m_CellList.Count;
							}
							if (score > saveScore) {
								saveScore = score;
								saveA = a;
								saveB = b;
							}
							SwapCellLogic(a, b); 
						}
					}
				}
			}
		}
		if (saveA && saveB) {
			StartCoroutine(SwapCell(saveA, saveB));
		}
	}
	
	/// <summary>
	/// Coroutine in which m_BossMoving stays true for the whole run, including the waits. It scores
	/// swaps with GetFormationScoreForBoss and keeps the best one that makes a formation, or stops
	/// at the first combo. It plays a loop on the tiles that will match, hands the move to the
	/// mission manager, then performs the swap and waits for it to finish.
	/// </summary>
	IEnumerator BossMove() {
		m_BossMoving = true;
		int[] di = new int[]{0, -1, 0, 1};
		int[] dj = new int[]{-1, 0, 1, 0};
		
		int best = -10;
		Cell saveA = null; 
		Cell saveB = null;
		
		for (int i = 0; i < m_Height; ++i) {
			for (int j = 0; j < m_Width; ++j) {
				m_CellMat[i, j].IsSelectedInFomation = false;
			}
		}
		
		List<Tile> selfieList = new List<Tile>();
		bool isMoveA = false;
		bool done = false;
		for (int i = m_Height - 1; i >= 0; --i) {
			for (int j = 0; j < m_Width; ++j) {
				if (m_CellMat[i, j].m_Tile && ! m_CellMat[i, j].IsBlock()) {
					Cell a = m_CellMat[i, j];
					for (int k = 0; k < 4; ++k) {
						int score = 0;
						BoardPosition bp = BoardPosition.GetBoardPosition(a.m_Pos.row + di[k], a.m_Pos.col + dj[k]);
						if (IsBoardPositionValidAndContainTile(bp) && ! m_CellMat[bp.row, bp.col].IsBlock()) {
							Cell b = m_CellMat[bp.row, bp.col];
							if (IsCombo(a.m_Tile, b.m_Tile)) {
								saveA = a;
								saveB = b;
								done = true;
								break;
							}
							bool rightMove = false;
							SwapCellLogic(a, b);
							Fomation fma = new Fomation(); 
							GetNoneSquareFormationFromCell(a.m_Pos.row, a.m_Pos.col, ref fma, null, null);
							if (fma.m_Valid) {
								score += GetFormationScoreForBoss(fma);
								rightMove = true;
							}
							Fomation fmb = new Fomation();
							GetNoneSquareFormationFromCell(b.m_Pos.row, b.m_Pos.col, ref fmb, null, null);
							if (fmb.m_Valid) {
								score += GetFormationScoreForBoss(fmb);
								rightMove = true;
							}
							// rightMove is required, so a move with no formation is never chosen
							// even if its score beats the starting -10.
							if (score > best && rightMove) {
								best = score;
								saveA = a;
								saveB = b;
								// The list holds Tile references taken while swapped; after the
								// swap back they are the same tiles that will match when the real
								// swap happens.
								selfieList.Clear(); 
								if (fma.m_Valid) {
									for (int l = 0; l < fma.m_CellList.Count; ++l) {
										Cell c = m_CellMat[fma.m_CellList[l].row, fma.m_CellList[l].col];
										selfieList.Add(c.m_Tile);
									}
									isMoveA = false;
								}
								if (fmb.m_Valid) {
									for (int l = 0; l < fmb.m_CellList.Count; ++l) {
										Cell c = m_CellMat[fmb.m_CellList[l].row, fmb.m_CellList[l].col];
										selfieList.Add(c.m_Tile);
									}
									// isMoveA ends true whenever fmb is valid, and false when only
									// fma is; it sets the argument order of SwapCell below.
									isMoveA = true; 
								}
							}
							SwapCellLogic(a, b); 
						}
						// These breaks carry a combo hit out of the k, j and i loops; selfieList
						// stays empty in that case.
						if (done) {
							break;
						}
					}
				}
				if (done) {
					break;
				}
			}
			// A combo pair stops the scan at once.
			if (done) {
				break;
			}
		}
		if (saveA && saveB) {
			for (int i = 0; i < selfieList.Count; ++i) {
				selfieList[i].PlaySelfieLoop(); 
			}
			yield return Yielders.Get(1.0f);
			GameManager.Instance.MissionMgrInstance.BossMove(saveA, saveB); 
			yield return Yielders.Get(1.0f);
			for (int i = 0; i < selfieList.Count; ++i) {
				selfieList[i].StopSelfieLoop(); 
			}
			if (! isMoveA) {
				yield return StartCoroutine(SwapCell(saveB, saveA));
			}
			else {
				yield return StartCoroutine(SwapCell(saveA, saveB)); 
			}
		}
		m_BossMoving = false; 
	}
	
	/// <summary>
	/// Swaps the two tiles between the cells and updates their back-links; visuals are not moved,
	/// and a second call restores the board. Both cells must hold tiles.
	/// </summary>
	void SwapCellLogic(Cell a, Cell b) {
		Tile tA = a.m_Tile;
		Tile tB = b.m_Tile;
		a.m_Tile = tB;
		tB.m_CellOwner = a;
		b.m_Tile = tA; 
		tA.m_CellOwner = b; 
	}
}
