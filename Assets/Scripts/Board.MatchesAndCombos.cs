/*
 * Finds matches after a move, runs the special effects when two special tiles are swapped, and
 * supplies the row and column scanners both of those rely on. CheckMatchAndFill walks m_CellMat in
 * several fixed passes. Each cell's IsSelectedInFomation flag is shared state between those
 * passes: a cell claimed by one pass is skipped by the later ones. ComboMove picks a combo
 * coroutine from the kinds of the two swapped tiles. Several combos end with a loop of RefillBoard
 * and CheckMatchAndFill. The scanners fill the shared fields m_Row and m_Column and return them.
 * IsRightMove swaps the two tiles, scans the board with those scanners and swaps them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;  

public partial class Board : MonoBehaviour {

	//------------------------------------------------------------------
    IEnumerator CheckMatchAndFill(Cell a = null, Cell b = null)
	{
		// Reset so m_Match reflects only this call; any formation or pending explosion found below
		// sets it, and it decides whether the blast sound plays at the end.
		m_Match = false;
		//first pass, to check the row and column match
		List<Fomation> lFormation = new List<Fomation>();

		// Every formation flag is cleared first, because all later passes use the flag to skip
		// cells already claimed by a formation.
		for (int i = 0; i< m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				m_CellMat[i,j].IsSelectedInFomation = false;
			}
		}

		// First pass keeps only non-square formations whose m_CreateType is not NONE. Valid ones
		// that would create nothing give their cells back so the square pass can claim them first.
		for (int i = 0; i< m_Height; i++)
		{
			for (int j = 0; j< m_Width; j++)
			{
				if (!m_CellMat[i,j].IsSelectedInFomation)
				{
					if (m_CellMat[i,j].m_Tile != null)
					{
						Fomation fomation = new Fomation();
						// a and b are forwarded unchanged; the refill loops in ComboStripBomb and
						// ComboWrappedBomb call this with both null.
						GetNoneSquareFormationFromCell(i, j, ref fomation, a, b);
						if (fomation.m_Valid)
						{
							if (fomation.m_CreateType != TileType.NONE)
							{
								lFormation.Add(fomation);
								m_Match = true;
							}
							else
							{
								//deselect it	
								for (int k = 0; k < fomation.m_CellList.Count; k++)
								{
									// Releasing these cells is why a plain run can lose its cells
									// to a square formation in the second pass before the third
									// pass retries it.
									BoardPosition index = fomation.m_CellList[k];
									m_CellMat[index.row,index.col].IsSelectedInFomation = false;
								}
							}
						}
					}
				}
			}
		}

		//Second

		for(int i = 0; i< m_Height; i++)
		{
			for (int j = 0; j< m_Width; j++)
			{
				if (!m_CellMat[i,j].IsSelectedInFomation)
				{
					if (m_CellMat[i,j].m_Tile != null)
					{
						Fomation fomation = new Fomation();
						// Second pass runs on cells left unclaimed after the first pass, so
						// squares take priority over runs that create no special tile.
						GetSquareFormationFromCell(i, j, ref fomation, a, b);
						if (fomation.m_Valid)
						{
							lFormation.Add(fomation);
							m_Match = true;
						}
					}
				}
			}
		}

		//Third
		for(int i = 0; i< m_Height; i++)
		{
			for (int j = 0; j< m_Width; j++)
			{
				if (!m_CellMat[i,j].IsSelectedInFomation)
				{
					if (m_CellMat[i,j].m_Tile != null)
					{
						Fomation fomation = new Fomation();
						// Third pass repeats the non-square search on what is still unclaimed, and
						// now keeps valid formations even when m_CreateType is NONE.
						GetNoneSquareFormationFromCell(i, j, ref fomation, a, b);
						if (fomation.m_Valid)
						{
							lFormation.Add(fomation);
							m_Match = true;
						}
					}
				}
			}
		}

		//Fourth find nutella	
		for(int i = 0; i< m_Height; i++)
		{
			for (int j = 0; j< m_Width; j++)
			{
				// Fourth pass explodes the tile kinds tested below when an orthogonal neighbour is
				// in a formation. Neighbours are checked up, right, down, left, and the else-if
				// chain explodes the tile at most once. Example: a tile at (2,3) whose cell (1,3)
				// is selected explodes through the first branch.
				if (IsBoardPositionValidAndContainTile(i, j) && !m_CellMat[i,j].IsSelectedInFomation)
				{
					if (m_CellMat[i, j].m_Tile.IsNutella() 
						|| m_CellMat[i, j].m_Tile.IsJellySplash() 
						|| m_CellMat[i, j].m_Tile.IsIceCube()
						|| m_CellMat[i, j].m_Tile.IsJam()
						|| m_CellMat[i, j].m_Tile.IsCreamCake()
						|| m_CellMat[i, j].m_Tile.IsCandyBag()
						|| m_CellMat[i, j].m_Tile.IsSpider())
					{
						if (IsBoardPositionValid(new BoardPosition(i - 1, j))
							&& m_CellMat[i-1,j].IsSelectedInFomation
							&& m_CellMat[i-1,j] != null)
						
						{
							m_CellMat[i,j].m_Tile.StartExplode();	
						}
						else if ( IsBoardPositionValid(new BoardPosition(i , j + 1))
						         && IsBoardPositionValidAndContainTile(i, j)
						         && m_CellMat[i ,j + 1].IsSelectedInFomation
						         && m_CellMat[i ,j + 1] != null)
						{
							m_CellMat[i,j].m_Tile.StartExplode();	
						}
						else if (IsBoardPositionValid(new BoardPosition(i+ 1, j))
						         && IsBoardPositionValidAndContainTile(i, j)
						         && m_CellMat[i + 1,j].IsSelectedInFomation
						         && m_CellMat[i + 1,j] != null)
						{
							m_CellMat[i,j].m_Tile.StartExplode();	
						}
						else if (IsBoardPositionValid(new BoardPosition(i, j - 1))
						         && IsBoardPositionValidAndContainTile(i, j)
						         && m_CellMat[i ,j - 1].IsSelectedInFomation
						         && m_CellMat[i ,j - 1] != null)
						{
							m_CellMat[i,j].m_Tile.StartExplode();	
						}
					}
				}
			}
		}

		// Each formation explodes in its own coroutine, started without waiting, so all formations
		// play together and this method carries on at once.
		for (int i = 0; i < lFormation.Count; i++)
		{
            StartCoroutine( FomationExplode(lFormation[i]));
		}

		//Handing explode data
		if (a == null && b == null)
		{
			for (int i = 0; i< m_Height; i++)
			{
				for (int j = 0; j< m_Width; j++)
				{
					if (m_CellMat[i,j].IsToBeExplode)
					{
						m_Match = true;
						ExplodeCellSecondTime(m_CellMat[i, j]);
						m_CellMat[i, j].IsToBeExplode = false;
					}
				}
			}
		}

		//for sengle
		for(int i = 0; i< m_Height; i++)
		{
			for (int j = 0; j< m_Width; j++)
			{
				// Tiles flagged to explode that belong to no formation explode on their own and
				// still count as a match.
				if (!m_CellMat[i,j].IsSelectedInFomation
				    && m_CellMat[i,j].m_Tile != null
				    && m_CellMat[i,j].m_Tile.IsToBeExplode)
				{
					m_CellMat[i, j].m_Tile.StartExplode();
					m_Match = true;
				}
			}
		}

		if (m_Match)
		{
			// The sound plays once per call, however many formations or single explosions were
			// found.
			SoundManager.Instance.PlayCandyBlast();
		}

		// Only one end-of-frame wait follows, so formation explosions started above may still be
		// running when a caller's yield on this coroutine returns.
		yield return Yielders.EndOfFrame;
	}
	
	//-----------------------------------------------------------
    IEnumerator ComboMove(Cell a, Cell b)
	{
		// Both tiles are read from the cells before any combo runs, and the combos then use these
		// references.
		Tile tileA = a.m_Tile;
		Tile tileB = b.m_Tile;

		//add bomb score first
		if (tileA.IsBomb())
		{
			GameManager.Instance.MissionMgrInstance.AddScore(ScoreConfig.BOMB_TILE);
		}

		if (tileB.IsBomb())
		{
			GameManager.Instance.MissionMgrInstance.AddScore(ScoreConfig.BOMB_TILE);
		}

		// The branches are tested in this order and the first match wins. A pair matching none of
		// them, such as two plain candies, only waits one frame.
		if (tileA.IsStripped() && tileB.IsStripped())
		{
            yield return StartCoroutine(ComboStripStrip(a, b));
		}
		else if ((tileA.IsStripped() && tileB.IsWrapped())
				|| (tileB.IsStripped() && tileA.IsWrapped()))
		{
            yield return StartCoroutine(ComboStripWrap(a, b));
		}
		else if (tileB.IsWrapped() && tileA.IsWrapped())
		{
            yield return StartCoroutine(ComboWrapWrap(a, b));
		}
		else if ((tileA.IsStripped() && tileB.IsBomb())
				|| (tileA.IsBomb() && tileB.IsStripped()))
		{
            yield return StartCoroutine(ComboStripBomb(a, b));
		}
		else if ((tileA.IsColor() && tileB.IsBomb())
        		|| (tileB.IsColor() && tileA.IsBomb()))
		{
            yield return StartCoroutine(ComboColorBomb(a, b));
		}
		else if ((tileA.IsBomb() && tileB.IsWrapped())
				|| (tileB.IsBomb() && tileA.IsWrapped()))
		{
            yield return StartCoroutine(ComboWrappedBomb(a, b));
		}
		else if ((tileA.IsBomb() && tileB.IsBomb())
				|| (tileB.IsBomb() && tileA.IsBomb()))
		{
            yield return StartCoroutine(ComboBombBomb(a, b));
		}

		yield return Yielders.EndOfFrame;
	}

	//--------------------------------------------------------------
    IEnumerator ComboStripStrip(Cell a, Cell b)
	{
		Tile tileA = a.m_Tile;
		Tile tileB = b.m_Tile;

		// Both types are overwritten with COLOR before the cross explosion through b's position.
		tileA.m_Type = TileType.COLOR;
		tileB.m_Type = TileType.COLOR;

		ExplodeRow(b.m_Pos);
		ExplodeColumn(b.m_Pos);
		
		// The ring effect is loaded and instantiated on every call and is not pooled. Only the two
		// explosions come from SimplePool, and each is despawned after 1 second.
		GameObject ring = Resources.Load("Effect/RingEffect") as GameObject;
		Vector3 p = tileB.transform.position;
		p.z = -5.3f;
		
		GameObject.Instantiate(ring, p, Quaternion.Euler(0, 0, 0));
		
		GameObject explosion = SimplePool.Spawn("SingleExplosion", Vector3.zero, Quaternion.identity);
		p = tileB.transform.position;
		p.z = -0.2f;
		explosion.transform.position = p;
		explosion.GetComponent<Explosion>().PlayLongExplosion(tileB.m_Color);
		Despawn(explosion, 1.0f);
		
		explosion = SimplePool.Spawn("SingleExplosion", Vector3.zero, Quaternion.identity);
		p = tileB.transform.position;
		p.z = -0.2f;
		explosion.transform.position = p;
		// This second explosion is rotated 90 degrees about z, so the two long explosions point
		// along the two axes of the cross.
		explosion.transform.localRotation = Quaternion.Euler(0, 0, 90);
		explosion.GetComponent<Explosion>().PlayLongExplosion(tileB.m_Color);
		Despawn(explosion, 1.0f);

		yield return Yielders.EndOfFrame;
	}

	//--------------------------------------------------------------
    IEnumerator ComboStripWrap(Cell a, Cell b)
	{
		// The colour comes from whichever tile is wrapped; if neither is, it stays 0. Both tiles
		// then become COLOR tiles of that colour.
		int color = 0;
		Tile tileA = a.m_Tile;
		Tile tileB = b.m_Tile;
		if (tileA.IsWrapped())
		{
			color = tileA.m_Color;
		}

		if (tileB.IsWrapped())
		{
			color = tileB.m_Color;
		}

		tileA.SetTile(TileType.COLOR, color);
		tileB.SetTile(TileType.COLOR, color);

		BoardPosition center = b.m_Pos;

		//middle row
		ExplodeRow(center, true, color);

		// Each neighbour step moves center and then moves it back, so the next bounds check still
		// tests b's own row.
		if (center.row > 0)
		{

			center = BoardPosition.GetBoardPosition(center.row - 1, center.col);
			ExplodeRow(center, true, color);
			center = BoardPosition.GetBoardPosition(center.row + 1, center.col);
		}

		if (center.row < m_Height - 1)
		{
			center = BoardPosition.GetBoardPosition(center.row + 1, center.col);
			ExplodeRow(center, true, color);
			center = BoardPosition.GetBoardPosition(center.row - 1, center.col);
		}

		//middle column
		center = b.m_Pos;
		ExplodeColumn(center, true, color);
		if (center.col > 0)
		{
			center = BoardPosition.GetBoardPosition(center.row, center.col - 1);
			ExplodeColumn(center, true, color);
			center = BoardPosition.GetBoardPosition(center.row, center.col + 1);
		}

		if (center.col < m_Width - 1)
		{
			center = BoardPosition.GetBoardPosition(center.row, center.col + 1);
			ExplodeColumn(center, true, color);
			center = BoardPosition.GetBoardPosition(center.row, center.col - 1);
		}

		yield return Yielders.EndOfFrame;
	}
	
	//--------------------------------------------------------------
    IEnumerator ComboStripBomb(Cell a, Cell b)
	{
		int color = 0;
		Tile tileA = a.m_Tile;
		Tile tileB = b.m_Tile;
		// The stripped tile supplies the colour, and the other tile (the bomb) is temporarily
		// turned into a COLOR tile of that colour.
		Tile bomb = null;
		if (tileA.IsStripped())
		{
			color = tileA.m_Color;
			bomb = tileB;
		}

		if (tileB.IsStripped())
		{
			color = tileB.m_Color;
			bomb = tileA;
		}

		SoundManager.Instance.PlayRainbowBomb();
		
		// Each trail is registered with rw and given its completion delegate, so WaitForAllFinish
		// can hold until every trail reports back.
		RoutineWaiter rw = new RoutineWaiter();
		
		List<GameObject> lt = new List<GameObject>();
		bomb.SetTile(TileType.COLOR, color);
		for (int i = 0; i < m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i,j].m_Tile != null && m_CellMat[i,j].m_Tile.IsCandy() 
				    && m_CellMat[i,j].m_Tile.m_Color == color)
				{
					GameObject go = Resources.Load("Effect/Trail2") as GameObject;
					Vector3 p = bomb.transform.position;
					p.z = -6;
					GameObject trail = Instantiate(go, p, Quaternion.identity) as GameObject;
					// The third argument is 1 here, while ComboColorBomb passes 0 and
					// ComboWrappedBomb passes 2.
					trail.GetComponent<MyTrail>().SetTarget(m_CellMat[i,j].m_Tile, m_CellMat[i,j].m_Tile.m_Type, 1, new RoutineWaiter.TaskCompleteDelegate(rw.OnTaskComplete));
					rw.AddTask();
					lt.Add(trail);
				}
			}
		}
		
		yield return StartCoroutine(WaitForAllFinish(rw));
		
		yield return new WaitForSeconds(0.2f);
		
		//Destroy all trails
		for (int i =0; i < lt.Count; i++)
		{
			Destroy(lt[i]);
		}
		
		yield return Yielders.Get(0.1f);
		// After the trails are gone, the bomb becomes a VERTICAL tile of the colour and plays its
		// waiting effect for 1 second before the candies are processed.
		bomb.SetTile(TileType.VERTICAL, color);
		bomb.PlayWaitingExplode();
		
		yield return Yielders.Get(1.0f);
		
		for (int i = 0; i < m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i,j].m_Tile != null && m_CellMat[i,j].m_Tile.IsCandy() 
				    && m_CellMat[i,j].m_Tile.m_Color == color)
				{
					// The marking happens only after the 1 second wait, so it covers candies of
					// the colour that are on the board at that moment.
					m_CellMat[i, j].m_Tile.m_IsInComboList = true;
				}
			}	
		}
		
		// At most three marked tiles explode per round: when count passes 2 both loops break, then
		// the board refills and rechecks matches. Example: 7 marked tiles take rounds of 3, 3 and
		// 1. A final round finds none and still runs one refill and check before the loop ends.
		int count = 1;
		while (count > 0)
		{
			count = 0;
			for (int i = 0; i < m_Height; i++)
			{
				for (int j = 0; j < m_Width; j++)
				{
					if (m_CellMat[i, j].m_Tile != null && m_CellMat[i, j].m_Tile.IsInComboList)
					{
						m_CellMat[i, j].m_Tile.IsInComboList = false;
						m_CellMat[i,j].m_Tile.StartExplode();
						count++;
						if (count > 2) break;
					}
				}
				if (count > 2) break;
			}
            yield return StartCoroutine(RefillBoard(true));
            yield return StartCoroutine(CheckMatchAndFill(null, null));
		}

		yield return Yielders.EndOfFrame;
	}
	
	//------------------------------------------------------------
    IEnumerator ComboBombBomb(Cell a, Cell b)
	{
		int color = 0;
		Tile tileA = a.m_Tile;
		Tile tileB = b.m_Tile;
		
		if (tileA.IsStripped())
		{
			color = tileA.m_Color;
		}

		if (tileB.IsStripped())
		{
			color = tileB.m_Color;
		}
		
		//First, find all the candy
		RoutineWaiter rw = new RoutineWaiter();
		
		List<GameObject> lt = new List<GameObject>();
		
		SoundManager.Instance.PlayRainbowBomb();
		
		// The first scan sends a trail from tileB to every candy of any colour, with mode 0. It
		// yields a frame after every 4 trails to spread the spawning over several frames.
		int count = 0;
		for (int i = 0; i < m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i,j].m_Tile != null && m_CellMat[i,j].m_Tile.IsCandy())
				{
					GameObject go = Resources.Load("Effect/Trail2") as GameObject;
					Vector3 p = tileB.transform.position;
					p.z = -6;
					GameObject trail = Instantiate(go, p, Quaternion.identity) as GameObject;
					trail.GetComponent<MyTrail>().SetTarget(m_CellMat[i,j].m_Tile, m_CellMat[i,j].m_Tile.m_Type, 0, new RoutineWaiter.TaskCompleteDelegate(rw.OnTaskComplete));
					rw.AddTask();
					lt.Add(trail);

					count++;
					if (count >= 4)
					{
						count = 0;
						yield return Yielders.EndOfFrame;
					}
				}
			}
		}
		
		//wait until all trials go to candies
		yield return StartCoroutine(WaitForAllFinish(rw));
		
		//Destroy all trails
		for (int i =0; i < lt.Count; i++)
		{
			Destroy(lt[i]);
		}
		
		yield return Yielders.Get(0.5f);
		
		// Both swapped tiles explode before the board-wide sweep.
		a.m_Tile.StartExplode();
		b.m_Tile.StartExplode();
		
		//The no bomb no trail candy
		count = 0;
		for (int i = 0; i < m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				// Every candy still on the board explodes, 4 per frame, with an extra frame after
				// each row. A board 9 rows high therefore takes at least 9 frames.
				if (m_CellMat[i,j].m_Tile != null && m_CellMat[i,j].m_Tile.IsCandy())
				{
					m_CellMat[i,j].m_Tile.StartExplode();
					count++;
					if (count >= 4)
					{
						count = 0;
						yield return Yielders.EndOfFrame;
					}
				}
			}
			yield return Yielders.EndOfFrame;
		}
	}

	//------------------------------------------------------------
    IEnumerator WaitForAllFinish(RoutineWaiter rw)
	{
		// Polls rw once per frame. The combos yield on this, so explosions start only after every
		// registered trail has reported completion.
		while (!rw.IsCompleted())
		{
			yield return Yielders.EndOfFrame;
		}
	}
	
	//------------------------------------------------------------
    IEnumerator ComboColorBomb(Cell a, Cell b)
	{
		int color = 0;
		Tile tileA = a.m_Tile;
		Tile tileB = b.m_Tile;

		// tileBomb starts as tileA and is switched to tileB when tileA is the colour tile. The
		// colour tile supplies the colour, and the bomb is recoloured into a COLOR tile of that
		// colour.
		Tile tileBomb = tileA;
		if (tileA.IsColor())
		{
			color = tileA.m_Color;
			tileBomb = tileB;
		}

		if (tileB.IsColor())
		{
			color = tileB.m_Color;
			tileBomb = tileA;
		}


		SoundManager.Instance.PlayRainbowBomb();
		RoutineWaiter rw = new RoutineWaiter();
		
		List<GameObject> lt = new List<GameObject>();
		tileBomb.SetTile(TileType.COLOR, color);
		for (int i = 0; i < m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i,j].m_Tile != null && m_CellMat[i,j].m_Tile.IsCandy() 
				    && m_CellMat[i,j].m_Tile.m_Color == color)
				{
					GameObject go = Resources.Load("Effect/Trail2") as GameObject;
					Vector3 p = tileBomb.transform.position;
					p.z = -6;
					GameObject trail = Instantiate(go, p, Quaternion.identity) as GameObject;
					trail.GetComponent<MyTrail>().SetTarget(m_CellMat[i,j].m_Tile, m_CellMat[i,j].m_Tile.m_Type, 0, new RoutineWaiter.TaskCompleteDelegate(rw.OnTaskComplete));
					rw.AddTask();
					lt.Add(trail);
				}
			}
		}
		
		yield return StartCoroutine(WaitForAllFinish(rw));
		
		yield return new WaitForSeconds(0.2f);
		
		//Destroy all trails
		for (int i =0; i < lt.Count; i++)
		{
			Destroy(lt[i]);
		}
		
		yield return Yielders.Get(0.5f);

		for (int i = 0; i < m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i,j].m_Tile != null && m_CellMat[i,j].m_Tile.IsCandy() 
				    && m_CellMat[i,j].m_Tile.m_Color == color)
				{
					// Each exploded candy's cell is marked as selected before ExplodeNearby runs.
					// CheckMatchAndFill clears these flags at its start.
					m_CellMat[i,j].m_Tile.StartExplode();
					m_CellMat[i,j].IsSelectedInFomation = true;
				}
			}
		}

		ExplodeNearby();

		yield return Yielders.EndOfFrame;
	}
	
	//----------------------------------------------------------------------
    IEnumerator ComboWrappedBomb(Cell a, Cell b)
	{
		int color = 0;
		Tile tileA = a.m_Tile;
		Tile tileB = b.m_Tile;
		Tile bomb = null;
		// Follows the same flow as ComboStripBomb, with three differences: the trail mode is 2,
		// there is no 0.1 second pause, and the bomb ends as a WRAPPED tile instead of VERTICAL.
		if (tileA.IsWrapped())
		{
			color = tileA.m_Color;
			bomb = tileB;
		}
		
		if (tileB.IsWrapped())
		{
			color = tileB.m_Color;
			bomb = tileA;
		}
		
		SoundManager.Instance.PlayRainbowBomb();
		
		RoutineWaiter rw = new RoutineWaiter();
		
		List<GameObject> lt = new List<GameObject>();
		
		bomb.SetTile(TileType.COLOR, color);
		for (int i = 0; i < m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i,j].m_Tile != null && m_CellMat[i,j].m_Tile.IsCandy() 
				    && m_CellMat[i,j].m_Tile.m_Color == color)
				{
					GameObject go = Resources.Load("Effect/Trail2") as GameObject;
					Vector3 p = bomb.transform.position;
					p.z = -6;
					GameObject trail = Instantiate(go, p, Quaternion.identity) as GameObject;
					trail.GetComponent<MyTrail>().SetTarget(m_CellMat[i,j].m_Tile, m_CellMat[i,j].m_Tile.m_Type, 2, new RoutineWaiter.TaskCompleteDelegate(rw.OnTaskComplete));
					rw.AddTask();
					lt.Add(trail);
				}
			}
		}
		
		yield return StartCoroutine(WaitForAllFinish(rw));
		
		yield return new WaitForSeconds(0.2f);
		
		//Destroy all trails
		for (int i =0; i < lt.Count; i++)
		{
			Destroy(lt[i]);
		}
		
		bomb.SetTile(TileType.WRAPPED, color);
		bomb.PlayWaitingExplode();
		
		yield return Yielders.Get(1.0f);
		
		for (int i = 0; i < m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i,j].m_Tile != null && m_CellMat[i,j].m_Tile.IsCandy() 
				    && m_CellMat[i,j].m_Tile.m_Color == color)
				{
					m_CellMat[i, j].m_Tile.m_IsInComboList = true;
				}
			}	
		}
		
		// This is the same three-per-round batching as in ComboStripBomb, with a refill and a
		// match check after each round, including the final empty round.
		int count = 1;
		while (count > 0)
		{
			count = 0;
			for (int i = 0; i < m_Height; i++)
			{
				for (int j = 0; j < m_Width; j++)
				{
					if (m_CellMat[i, j].m_Tile != null && m_CellMat[i, j].m_Tile.IsInComboList)
					{
						m_CellMat[i, j].m_Tile.IsInComboList = false;
						m_CellMat[i,j].m_Tile.StartExplode();
						count++;
						if (count > 2) break;
					}
				}
				if (count > 2) break;
			}
            yield return StartCoroutine(RefillBoard(true));
            yield return StartCoroutine(CheckMatchAndFill(null, null));
		}

		yield return Yielders.EndOfFrame;
	}

	//---------------------------------------------------------
    IEnumerator ComboWrapWrap(Cell a, Cell b)
	{
		// a's tile becomes COLOR and b's becomes WRAPPED before the blast over the 5 by 5 square
		// centred on b.
		a.m_Tile.m_Type = TileType.COLOR;
		b.m_Tile.m_Type = TileType.WRAPPED;
		
		BoardPosition center = b.m_Pos;
		
		// v is a copy of the tile position, taken before anything explodes, so the big explosion
		// is placed at b's original spot.
		Vector3 v = b.m_Tile.transform.position;
		
		for (int i = -2; i < 3; i++)
		{
			for (int j = -2; j < 3; j++)
			{
				// Offsets run from -2 to 2. Positions off the board are dropped, so b at (0,0)
				// covers only rows 0 to 2 and columns 0 to 2, which is 9 cells.
				BoardPosition p = BoardPosition.GetBoardPosition(center.row + i, center.col + j) ;
				if (IsBoardPositionValid(p) && m_CellMat[p.row,p.col].m_Tile != null)
				{
					// Bombs in the area are skipped, and other tiles explode only if
					// IsExplodeInCombo is true. The centre tile uses the three-argument
					// StartExplode overload; every other tile uses the default call.
					if (!m_CellMat[p.row,p.col].m_Tile.IsBomb())
					{
						if (m_CellMat[p.row,p.col].m_Tile.IsExplodeInCombo())
						{
							if (i != 0 || j!=0)
							{
								m_CellMat[p.row,p.col].m_Tile.StartExplode();
							}
							else
							{
								m_CellMat[p.row,p.col].m_Tile.StartExplode(false, Vector3.zero, false);
							}
						}
					}
				}
			}
		}

		yield return Yielders.Get(0.2f);

		GameObject explosion = SimplePool.Spawn("SingleExplosion", Vector3.zero, Quaternion.identity);
		v.z = -0.2f;
		explosion.transform.position = v;
		explosion.transform.localRotation = Quaternion.Euler(0, 0, 90);
		explosion.GetComponent<Explosion>().PlayBigExplosion();
		Despawn(explosion, 1.0f);

		yield return Yielders.EndOfFrame;
	}

	//--------------------------------------------------------------
	Row GetRowStartFrom(int _i,int _j)
	{
		// Writes into the field m_Row. On an empty cell the count is 0, while row and col are still
		// set.
		m_Row.row = _i;
		m_Row.col = _j;
		if (m_CellMat[_i, _j].m_Tile == null)
		{
			m_Row.count = 0;
			return m_Row;
		}

		int color = m_CellMat[_i,_j].m_Tile.m_Color;
		int count = 1;
		
		// Counts only to the right and does not test IsMatchable. Example: colours 2,2,2,5 give
		// count 3 from column 0 and 2 from column 1.
		for (int m = _j + 1; m < m_Width; m++)
		{
			if (m_CellMat[_i,m].m_Tile != null && m_CellMat[_i,m].m_Tile.m_Color == color)
			{
				count++;
			}
			else
			{
				break;
			}
		}
		m_Row.count = count;

		return m_Row;

	}

	//--------------------------------------------------------------
	Row GetRowContain(int _i,int _j, bool needNotSelected = false)
	{
		// On an empty or unmatchable start cell only count is reset to 0; row and col keep
		// whatever the previous call left in m_Row.
		if (m_CellMat[_i, _j].m_Tile == null || !m_CellMat[_i,_j].m_Tile.IsMatchable())
		{
			m_Row.count = 0;
			return m_Row;
		}

		int color = m_CellMat[_i,_j].m_Tile.m_Color;
		int count = 1;
		
		m_Row.row = _i;
		m_Row.col = _j;
		
		// With needNotSelected set, the run stops at the first cell already in a formation, in
		// either direction.
		for (int m = _j + 1; m < m_Width; m++)
		{
			if (m_CellMat[_i,m].m_Tile != null && m_CellMat[_i,m].m_Tile.m_Color == color
			    && m_CellMat[_i,m].m_Tile.IsMatchable())
			{
				if (!needNotSelected)
				{
					count++;
				}
				else
				{
					if (!m_CellMat[_i,m].IsSelectedInFomation)
					{
						count++;
					}
					else
					{
						break;
					}
				}
			}
			else
			{
				break;
			}
		}

		for (int m = _j - 1; m >= 0; m--)
		{
			if (m_CellMat[_i,m].m_Tile != null && m_CellMat[_i,m].m_Tile.m_Color == color
			    && m_CellMat[_i,m].m_Tile.IsMatchable())
			{
				if (!needNotSelected)
				{
					count++;
					// m_Row.col moves to the leftmost cell of the run, so the run is m_Row.col to
					// m_Row.col+count-1. Example: start at col 3 with the same color on cols 1 to 5
					// gives col 1 and count 5.
					m_Row.col = m;
				}
				else
				{
					if (!m_CellMat[_i,m].IsSelectedInFomation)
					{
						count++;
						m_Row.col = m;
					}
					else
					{
						break;
					}
				}
				
			}
			else
			{
				break;
			}
		}

		m_Row.count = count;
		
		return m_Row;
	}

	//--------------------------------------------------------------
	Column GetColumnStartFrom(int _i,int _j)
	{
		// Counts downward only, toward higher row indices, with the same colour-only test as
		// GetRowStartFrom.
		m_Column.row = _i;
		m_Column.col = _j;
		if (m_CellMat[_i, _j].m_Tile == null)
		{
			m_Column.count = 0;
			return m_Column;
		}
		
		int color = m_CellMat[_i,_j].m_Tile.m_Color;
		int count = 1;
		
		for (int m = _i + 1; m < m_Height; m++)
		{
			if (m_CellMat[m,_j].m_Tile != null && m_CellMat[m,_j].m_Tile.m_Color == color)
			{
				count++;
			}
			else
			{
				break;
			}
		}

		m_Column.count = count;
		return m_Column;
	} 

	//--------------------------------------------------------------
	Column GetColumnContain(int _i,int _j, bool needNotSelected = false)
	{
		// As with GetRowContain, a failed start leaves row and col unchanged and only zeroes
		// count.
		if (m_CellMat[_i, _j].m_Tile == null || !m_CellMat[_i,_j].m_Tile.IsMatchable())
		{
			m_Column.count = 0;
			return m_Column;
		}

		int color = m_CellMat[_i,_j].m_Tile.m_Color;
		int count = 1;
		
		m_Column.row = _i;
		m_Column.col = _j;
		
		// Extends down first and then up, with the same needNotSelected cut-off as the row
		// version.
		for (int m = _i + 1; m < m_Height; m++)
		{
			if (m_CellMat[m,_j].m_Tile != null && m_CellMat[m,_j].m_Tile.m_Color == color
			    && m_CellMat[m,_j].m_Tile.IsMatchable())
			{
				if (!needNotSelected)
				{
					count++;
				}
				else
				{
					if (!m_CellMat[m,_j].IsSelectedInFomation)
					{
						count++;
					}
					else
					{
						break;
					}
				}
			}
			else
			{
				break;
			}
		}
		
		for (int m = _i - 1; m >= 0; m--)
		{
			if (m_CellMat[m,_j].m_Tile != null && m_CellMat[m,_j].m_Tile.m_Color == color
			    && m_CellMat[m,_j].m_Tile.IsMatchable())
			{
				if (!needNotSelected)
				{
					count++;
					// m_Column.row moves to the topmost cell, so the run is m_Column.row to
					// m_Column.row+count-1.
					m_Column.row = m;
				}
				else
				{
					if (!m_CellMat[m,_j].IsSelectedInFomation)
					{
						count++;
						m_Column.row = m;
					}
					else
					{
						break;
					}
				}
				
			}
			else
			{
				break;
			}
		}

		m_Column.count = count;
		
		return m_Column;
	} 

	//--------------------------------------------------------------
	void ExpandRow(Row row)
	{
		// row.col must be the leftmost cell of the run, as GetRowContain leaves it, so row.col+i
		// covers the whole run. Every vertical run of 3 or more through a run cell also explodes,
		// giving L and T shapes.
		for (int i = 0; i< row.count; i++)
		{
			m_CellMat[row.row,row.col + i].m_Tile.StartExplode();
			
			Column col = GetColumnContain(row.row, row.col + i);
			if (col.count >= 3)
			{
				for (int j = 0; j < col.count; j++)
				{
					m_CellMat[col.row + j,col.col].m_Tile.StartExplode();
				}
			}
		}
	}

	//--------------------------------------------------------------
	void ExpandColumn(Column col)
	{
		// This mirrors ExpandRow: col.row is the top of the run, and every horizontal run of 3 or
		// more crossing it also explodes.
		for (int i = 0; i< col.count; i++)
		{
			m_CellMat[col.row + i,col.col].m_Tile.StartExplode();
			Row row = GetRowContain(col.row + i,col.col);
			if (row.count >= 3)
			{
				for (int j = 0; j < row.count; j++)
				{
					m_CellMat[row.row,row.col + j].m_Tile.StartExplode();
				}
			}
		}
	}

	//--------------------------------------------------------------
	bool IsRightMove(Cell a, Cell b)
	{
		// The result is true if any run of 3 or more exists anywhere after the swap, not only
		// through a or b. The scan does not stop early, and a column is tested only when the row
		// from that cell is shorter than 3.
		bool isOKToMove = false;

		//swap tiles
		SwapTile(a, b);

		for (int i = 0; i < m_Height; i++)
		{
			for( int j = 0; j < m_Width; j++)
			{
				Row row_temp = GetRowStartFrom(i, j);
				if (row_temp.count >=3)
				{
					isOKToMove = true;
				}
				else
				{
					Column column_temp = GetColumnStartFrom(i, j);
					if (column_temp.count >= 3)
					{
						isOKToMove = true;
					}
				}
			}
		}
		//Reswap a and b
		SwapTile(a, b);

		return isOKToMove;
	}


	//---------------------------------------------------------
	void SwapTile(Cell a, Cell b)
	{
		// Only the cell-to-tile links and the m_CellOwner back-references change; no transform is
		// moved here. Both cells must hold tiles, since both tiles are dereferenced.
		Tile tempTile = a.m_Tile;
		Tile tempTileB = b.m_Tile;
		//Swap cells in cellMat
		a.m_Tile = tempTileB;
		tempTileB.m_CellOwner = a;
		b.m_Tile = tempTile;
		tempTile.m_CellOwner = b;
	}
    
	public bool IsBoardLockedDuringMove { get { return m_BoardLockedDuringMove; } }
	public bool IsBoardLockedDuringBoost { get { return m_BoardLockedDuringBoost; } }
}
