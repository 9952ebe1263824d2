/*
 * Loads, builds, saves and tears down a match-3 level on the Board, and runs its end-of-level
 * sequence. LoadLevel clears the previous level with ReleaseLevel, fills the object pools, builds
 * cells from a JSON level asset or a random 9x9 grid, draws the edge borders, and plays an intro
 * tween on every tile. GetLevelInfo writes the live board back into a LevelInfo in the same
 * row-major order that the loader and CountCookie read. OnLevelEnded sends a win through the
 * EndGameBonus coroutine and a loss to the end panel. The AddFish, AddConvayor and AddSaveZone
 * helpers create board objects and record them in the lists that ReleaseLevel destroys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Board : MonoBehaviour
{
	public void AddColor0TileToCell(Cell c)
	{

		// Creates a new tile instance rather than taking one from a pool, places it half a unit in
		// front of the cell on z, and links tile and cell both ways so either can find the other.
		GameObject go = (GameObject)Object.Instantiate(m_TilePrefab); // mo hinh tile
		go.transform.position = c.transform.position + new Vector3(0, 0, -0.5f);
		go.GetComponent<Tile>().m_CellOwner = c;
		go.GetComponent<Tile>().SetTile(TileType.COLOR, 0);
		c.m_Tile = go.GetComponent<Tile>();
	}
	public void RefreshBoardBorder()
	{
		
		// Rebuilds the border sprites of every cell. Old border children are removed first, so
		// calling this again after an edit does not stack duplicates.
		for (int i = 0; i < m_Height; ++i)
			for (int j = 0; j < m_Width; ++j)
			{
				Transform t = m_CellMat[i, j].transform.FindChild("Border");
				
				// Counts down from the last child so each index still names a child while the loop
				// runs.
				for (int k = t.childCount - 1; k >= 0; --k) 
				{
					UnityEngine.Object.Destroy(t.GetChild(k).gameObject);    
				}

				// A top edge is drawn only where the cell above is not a valid board position.
				// Each corner index is 1 when the diagonal neighbour is valid, 2 when only the
				// side neighbour is valid, and 0 when neither is. Example: on a full rectangular
				// board the top-left cell has no top, top-left or left neighbour, so its left
				// corner is 0, and its right neighbour is valid while the top-right is not, so its
				// right corner is 2.
				if (!m_CellMat[i, j].IsInvalid())
				{
					bool topleft = IsBoardPositionValid(i-1, j-1);
					bool left = IsBoardPositionValid(i, j-1);
					bool top = IsBoardPositionValid(i-1, j);
					bool topright = IsBoardPositionValid(i-1, j+1);
					bool right = IsBoardPositionValid(i, j+1);

					if (!top)
					{
						GameObject g = (GameObject)UnityEngine.Object.Instantiate(m_CellBorderPrefab, m_CellMat[i, j].transform.position, Quaternion.identity);
						g.transform.parent = m_CellMat[i, j].transform.FindChild("Border");

						int topleftIndex = 0;
						int toprightIndex = 0;

						if (topleft)
						{
							topleftIndex = 1;
						}
						else if (left)
						{
							topleftIndex = 2;
						}

						if (topright)
						{
							toprightIndex = 1;
						}
						else if (right)
						{
							toprightIndex = 2;
						}

						g.GetComponent<CellBorder>().SetSprite(topleftIndex, toprightIndex);
					}					
				}

				// The left edge uses the same corner rules, looking down and up instead of left
				// and right, and is rotated 90 degrees from the top sprite.
				if (!m_CellMat[i, j].IsInvalid())
				{
					bool bottomleft = IsBoardPositionValid(i+1, j-1);
					bool bottom = IsBoardPositionValid(i+1, j);
					bool left = IsBoardPositionValid(i, j-1);
					bool topleft = IsBoardPositionValid(i-1, j-1);
					bool top = IsBoardPositionValid(i-1, j);
					if (!left)
					{
						GameObject g = (GameObject)UnityEngine.Object.Instantiate(m_CellBorderPrefab, m_CellMat[i, j].transform.position, Quaternion.identity);
						g.transform.parent = m_CellMat[i, j].transform.FindChild("Border");

						int leftbotIndex = 0;
						int lefttopIndex = 0;

						if (bottomleft)
						{
							leftbotIndex = 1;
						}
						else if (bottom)
						{
							leftbotIndex = 2;
						}
						
						if (topleft)
						{
							lefttopIndex = 1;
						}
						else if (top)
						{
							lefttopIndex = 2;
						}
						g.GetComponent<CellBorder>().SetSprite(leftbotIndex, lefttopIndex);
						g.transform.localRotation = Quaternion.Euler(0, 0, 90);
					}					
				}
				// The right edge is rotated 270 degrees. Its first index looks toward the top and
				// its second toward the bottom, so the sprite's own left-to-right order matches
				// after rotation.
				if (!m_CellMat[i, j].IsInvalid())
				{
					bool topright = IsBoardPositionValid(i-1, j+1);
					bool top = IsBoardPositionValid(i-1, j);
					bool right = IsBoardPositionValid(i, j+1);
					bool bottomright = IsBoardPositionValid(i+1, j+1);
					bool bottom = IsBoardPositionValid(i+1, j);
					if (!right)
					{
						GameObject g = (GameObject)UnityEngine.Object.Instantiate(m_CellBorderPrefab, m_CellMat[i, j].transform.position, Quaternion.identity);
						g.transform.parent = m_CellMat[i, j].transform.FindChild("Border");

						int righttopIndex = 0;
						int rightbotIndex = 0;
						
						if (topright)
						{
							righttopIndex = 1;
						}
						else if (top)
						{
							righttopIndex = 2;
						}
						
						if (bottomright)
						{
							rightbotIndex = 1;
						}
						else if (bottom)
						{
							rightbotIndex = 2;
						}
						

						g.GetComponent<CellBorder>().SetSprite(righttopIndex, rightbotIndex);
						g.transform.localRotation = Quaternion.Euler(0, 0, 270);
					}					

				}
				// The bottom edge is the top sprite turned 180 degrees, so its first index
				// describes the right end and its second the left end.
				if (!m_CellMat[i, j].IsInvalid())
				{
					bool bottomright = IsBoardPositionValid(i+1, j+1);
					bool right = IsBoardPositionValid(i, j+1);
					bool bottom = IsBoardPositionValid(i+1, j);
					bool bottomleft = IsBoardPositionValid(i+1, j-1);
					bool left = IsBoardPositionValid(i, j-1);
					
					if (!bottom)
					{
						GameObject g = (GameObject)UnityEngine.Object.Instantiate(m_CellBorderPrefab, m_CellMat[i, j].transform.position, Quaternion.identity);
						g.transform.parent = m_CellMat[i, j].transform.FindChild("Border");

						int rightbotIndex = 0;
						int leftbotIndex = 0;
						
						if (bottomright)
						{
							rightbotIndex = 1;
						}
						else if (right)
						{
							rightbotIndex = 2;
						}
						
						if (bottomleft)
						{
							leftbotIndex = 1;
						}
						else if (left)
						{
							leftbotIndex = 2;
						}
						
						
						
						g.GetComponent<CellBorder>().SetSprite(rightbotIndex, leftbotIndex);
						g.transform.localRotation = Quaternion.Euler(0, 0, 180);
					}
				}
			}
	}


    public void ReleaseLevel()
    {
        // Expects m_CellMat to still cover the current m_Height by m_Width. Tiles and cells go
        // back to SimplePool, while upper tiles and every object in the side lists are destroyed
        // outright.
        for (int i = 0; i < m_Height; ++i)
            for (int j = 0; j < m_Width; ++j)
            {
				if (m_CellMat[i, j].m_Tile)
				{
					SimplePool.Despawn(m_CellMat[i, j].m_Tile.gameObject);
				}
				if (m_CellMat[i, j].m_UpperTile)
				{
					Destroy(m_CellMat[i, j].m_UpperTile.gameObject);
				}
				SimplePool.Despawn(m_CellMat[i, j].gameObject);
				m_CellMat[i, j].m_Tile = null;
            }

		// Each list is cleared after its objects are destroyed, so the next GetLevelInfo or
		// IsBlockAbove call sees no leftover entries.
		for (int f = 0; f < m_SpawnerList.Count; ++f)
		{
			Destroy(m_SpawnerList[f].gameObject);
		}
		m_SpawnerList.Clear();
		
		for (int f = 0; f < m_FishList.Count; ++f)
		{
			Destroy(m_FishList[f].gameObject);
		}
		m_FishList.Clear();

		for (int f = 0; f < m_WayList.Count; ++f)
		{
			Destroy(m_WayList[f].gameObject);
		}
		m_WayList.Clear();

		for (int f = 0; f < m_ConvayorList.Count; ++f)
		{
			Destroy(m_ConvayorList[f].gameObject);
		}
		m_ConvayorList.Clear();

		for (int f = 0; f < m_SaveZoneList.Count; ++f)
		{
			Destroy(m_SaveZoneList[f].gameObject);
		}
		m_SaveZoneList.Clear();
		
		for (int f = 0; f < m_StartBoostList.Count; ++f)
		{
			Destroy(m_StartBoostList[f].gameObject);
		}
		m_StartBoostList.Clear(); 
    }

	
	private int CountCookie(LevelInfo li)
	{
		int result = 0;
		// Counts both cookie cell types across the flat cell list. LoadLevel uses the result to
		// override the level's cookie target.
		for (int i = 0; i < li.m_CellType.Count; ++i)
		{
			if (li.m_CellType[i] == CellType.CELL_COOKIE || li.m_CellType[i] == CellType.CELL_COOKIE1)
			{
				++result;
			}
		}
		return result;
	}
	
	public void LoadLevel(int level)
	{

		// Releases the old level before the drop rule and pools for the new one are set up, so
		// despawned tiles and cells are back in the pool when the new board is built.
		Refrigerator.Instance.HaveNewLevel = false;

		ReleaseLevel();
		
		m_DropRule = new DropRule();
		m_DropRule.LoadLevelRule(level);
		 
        // Looks for a text asset at level/<number>. For example, level 7 loads "level/7".
        TextAsset levelAsset = (TextAsset)Resources.Load("level/" + level.ToString(), typeof(TextAsset));
		
        if (levelAsset != null)
        {
            LevelInfo li = LevelInfo.LoadFromJson(levelAsset.text);

			// The ice-cream target always equals the number of fish, and the cookie target equals
			// the number of cookie cells. Any values stored in the file are replaced.
			li.m_LevelTarget.m_IceCream = li.m_FishLish.Count;
			li.m_LevelTarget.m_Cookie = CountCookie(li);
			
			// Pools are filled before the mission and the board are created from the level info.
			InitPooling(li);
			
			GameManager.Instance.MissionMgrInstance.SetMissionFromLevelInfo(li);
			
			CreateBoardFromLevelInfo(li);
        }
        else
        {
			
			// With no asset, the level gets a 9x9 random board and a default LevelInfo.
			// InitPooling then receives null, so only the shared pools are filled.
			InitPooling(null);
			
			CreateRandomBoard(9, 9);
			
			LevelInfo li = new LevelInfo();
			GameManager.Instance.MissionMgrInstance.SetMissionFromLevelInfo(li);
        }
		
		RefreshBoardBorder();

		m_Move = 0;

		// Maps level to a background set of 15 levels: 1–15 give 1, 16–30 give 2. Level 0 also
		// gives 1 because integer division truncates toward zero. m_MiniMapSprite needs at least
		// mapNumber entries.
		int mapNumber = ((level - 1) / 15) + 1;
		
		// For example, level 20 gives mapNumber 2, so the background path becomes "map02" and the
		// minimap uses m_MiniMapSprite[1].
		m_Background.GetComponent<MyImageLoader>().m_Path = "map0" + mapNumber;		
		m_Background.gameObject.SetActive(true);
		
		
		m_MiniMap.GetComponent<MyImageLoader>().m_Path = m_MiniMapSprite[mapNumber-1];
		m_MiniMap.GetComponent<MyImageLoader>().Refresh();
		
		

		// Intro animation for each occupied cell: the tile's Animator is switched off, the tile is
		// scaled to zero and turned -90 degrees, then tweened back to full size and upright over
		// 0.5 s. OnComplete receives the cell's board position.
		for (int x = 0; x < m_Height; ++x)
			for (int y = 0; y < m_Width; ++y)
				if (!m_CellMat[x, y].IsEmpty())
				{
					// Relies on every non-empty cell having an m_Tile.
					m_CellMat[x, y].m_Tile.GetComponent<Animator>().enabled = false;
					m_CellMat[x, y].m_Tile.transform.localScale = new Vector3(0, 0, 0.1f);
					m_CellMat[x, y].m_Tile.transform.rotation = Quaternion.Euler(0, 0, -90);
					
					LeanTween.rotate(m_CellMat[x, y].m_Tile.gameObject, new Vector3(0, 0, 0), 0.5f);
					LeanTween.scale(m_CellMat[x, y].m_Tile.gameObject, new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnComplete, BoardPosition.GetBoardPosition(x,y));
				}
    }
	
	public void OnComplete(object o)
	{
		BoardPosition p = (BoardPosition)o;
		// Re-enables the Animator on whatever tile is at this position when the tween ends, if a
		// tile is still there (a playtest may already have cleared it).
		if (m_CellMat[p.row, p.col].m_Tile)
			m_CellMat[p.row, p.col].m_Tile.GetComponent<Animator>().enabled = true;
		
	}
	
	public void GetLevelInfo(LevelInfo li)
	{
		// Rebuilds the per-cell lists in row-major order, so cell (i, j) lands at index i *
		// m_Width + j. For example, on a board 9 wide, cell (2, 3) goes to index 21.
		li.m_TileColor.Clear();
		li.m_CellType.Clear();
		li.m_TileType.Clear();
		li.m_UpperTileType.Clear();
		
        // read info from the board
        for (int i = 0; i < m_Height; ++i)
            for (int j = 0; j < m_Width; ++j)
            {
                li.m_CellType.Add(m_CellMat[i, j].cellType);
                // Every cell adds exactly one entry to each of the four lists, using NONE and
                // colour 0 for missing tiles, so the lists stay aligned by index.
                if (m_CellMat[i, j].m_Tile)
                {
                    li.m_TileType.Add(m_CellMat[i, j].m_Tile.m_Type);
                    li.m_TileColor.Add(m_CellMat[i, j].m_Tile.m_Color);
                }
                else
                {
                    li.m_TileType.Add(TileType.NONE);
                    li.m_TileColor.Add(0);
                }
                if (m_CellMat[i, j].m_UpperTile)
                {
                    li.m_UpperTileType.Add(m_CellMat[i, j].m_UpperTile.m_Type);
                }
                else
                {
                    li.m_UpperTileType.Add(UpperTileType.NONE);
                }


            }

		// Each object list is cleared and rebuilt from the board's live list, so the saved info
		// holds exactly what is on the board now.
		li.m_FishLish.Clear();
		for (int i = 0; i < m_FishList.Count; ++i)
		{
			FishInfo fi = new FishInfo();
			fi.row = m_FishList[i].Position.row;
			fi.col = m_FishList[i].Position.col;
			fi.width = m_FishList[i].Width;
			fi.height = m_FishList[i].Height;
			li.m_FishLish.Add(fi);
		}

		li.m_WayList.Clear();
		for (int i = 0; i < m_WayList.Count; ++i)
		{
			WayInfo wi = new WayInfo();
			wi.row = m_WayList[i].Position.row;
			wi.col = m_WayList[i].Position.col;
			wi.id = m_WayList[i].ID;
			wi.isout = m_WayList[i].IsOut;
			wi.visible = m_WayList[i].Visible;
			li.m_WayList.Add(wi);
		}
		
		
		li.m_SpawnerList.Clear();
		for (int i = 0; i < m_SpawnerList.Count; ++i)
		{
			SpawnerInfo si = new SpawnerInfo();
			si.row = m_SpawnerList[i].Position.row;
			si.col = m_SpawnerList[i].Position.col;
			li.m_SpawnerList.Add(si);
			
			si.id = m_SpawnerList[i].ID;
		}

		li.m_ConvayorLIst.Clear();
		for (int i = 0; i < m_ConvayorList.Count; ++i)
		{
			ConvayorInfo ci = new ConvayorInfo();
			ci.row = m_ConvayorList[i].Position.row;
			ci.col = m_ConvayorList[i].Position.col;
			ci.prev = m_ConvayorList[i].m_Prev;
			ci.next = m_ConvayorList[i].m_Next;
			li.m_ConvayorLIst.Add(ci);
		}

		li.m_SaveZoneList.Clear();
		for (int i = 0; i < m_SaveZoneList.Count; ++i)
		{
			SaveZoneInfo szi = new SaveZoneInfo();
			szi.row = m_SaveZoneList[i].Position.row;
			szi.col = m_SaveZoneList[i].Position.col;
			li.m_SaveZoneList.Add(szi);
		}
		
		li.m_StartBoostList.Clear();
		for (int i = 0; i < m_StartBoostList.Count; ++i)
		{
			StartBoostInfo bi = new StartBoostInfo();
			bi.row = m_StartBoostList[i].Position.row;
			bi.col = m_StartBoostList[i].Position.col;
			bi.type = m_StartBoostList[i].Type;
			bi.direction = m_StartBoostList[i].Direction;
			li.m_StartBoostList.Add(bi);
		}
	}
	
	public void OnRebuyConfirmed(bool yes)
	{
		// The choice is reported before anything else, and m_WaitingRebuy is cleared for both
		// answers.
		EventTracker.Instance.ContinueConfirm(m_CurrentLevel, GameManager.Instance.GetLevelTryCount(m_CurrentLevel), yes);
		m_WaitingRebuy = false;
		
		// Declining ends the level as a loss through the tracked path.
		if (!yes)
		{
			OnLevelEnded(false);
			return;
		}
		
		m_ReBuy = true;
		GameManager.Instance.MissionMgrInstance.AddMoves();
		StartCoroutine(coCheckShuffleAfterAddMoves());		
	}
	
	IEnumerator coCheckShuffleAfterAddMoves()
	{
		// After extra moves are bought, the board is shuffled and refilled repeatedly until a good
		// move exists. The loop also stops when no moves are left, which ends it even if no
		// shuffle ever produces a good move.
		while (!IsThereGoodMove() && GameManager.Instance.MissionMgrInstance.IsMovesLeft())
		{
			yield return StartCoroutine(ShuffleBoard());
			yield return StartCoroutine(MatchEndFill());
		}
	}
	
	
	public void OnHomeConfirmed()
	{
		// The give-up event is sent here, and OnLevelEnded is called with track set to false so
		// the same end is not also reported as a loss.
		EventTracker.Instance.OnGiveUp(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetMovesLeft(), m_ReBuy, m_PreBoostUsed, m_BoostUsed);
        OnLevelEnded(false, false);
	}
	
	bool OnLevelEnded(bool win, bool track = true)
	{
		// m_LevelEnded is set before either branch runs. Both branches return false.
		m_LevelEnded = true;
		
		if (win)
		{
			// A win adds lives, reports the win when track is set, plays the boss effect in boss
			// mode, and hands the rest to EndGameBonus.
			GameManager.Instance.AddLives();
		}
		
		if (win)
		{
            if (track)
		        EventTracker.Instance.OnWin(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetMovesLeft(), m_ReBuy, m_PreBoostUsed, m_BoostUsed);
			
			if (GameManager.Instance.MissionMgrInstance.IsBossMode())
				GameManager.Instance.MissionMgrInstance.PlayWinEffect();
			
			StartCoroutine(EndGameBonus());
			return false;
		}

        // A loss reports only when track is set, plays the boss lost effect in boss mode, calls
        // RunOutOfMoves, and shows the end panel after 2 seconds.
        if (track)
		    EventTracker.Instance.OnLose(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetMovesLeft(), m_ReBuy, m_PreBoostUsed, m_BoostUsed);
		
		if (GameManager.Instance.MissionMgrInstance.IsBossMode())
			GameManager.Instance.MissionMgrInstance.PlayLostEffect();
		
		GameManager.Instance.MissionMgrInstance.RunOutOfMoves();
		StartCoroutine(DisplayEndGamePanelAfterSeconds(2.0f));
		return false;
	}

	public void MakeNutellaSquare(BoardPosition p)
	{
		// The effect object is destroyed after 0.5 s. The cell changes happen at once.
		GameObject go = Resources.Load<GameObject>("Effect/FxNutella");
		go = (GameObject)Object.Instantiate(go, m_CellMat[p.row, p.col].transform.position, Quaternion.identity);
		Object.Destroy(go, 0.5f);

		// Changes the 3x3 block centred on p to nutella. Positions that IsBoardPositionValid
		// rejects are skipped, so near an edge fewer than nine cells change.
		for (int i = -1; i <= 1; ++i)
			for (int j = -1; j <= 1; ++j)
			{
				// because i===0, j===0 is also calculated here, it's not neccessary to put one more if  here
				BoardPosition bp = BoardPosition.GetBoardPosition(p.row+i, p.col+j);
				if (IsBoardPositionValid(bp))
					m_CellMat[bp.row, bp.col].SetCell(CellType.CELL_NUTELLA); 
			}

	}
	public void MakeNutellaSquareSmall(BoardPosition p)
	{
		GameObject go = Resources.Load<GameObject>("Effect/FxNutella");
		go = (GameObject)Object.Instantiate(go, m_CellMat[p.row, p.col].transform.position, Quaternion.identity);
		Object.Destroy(go, 0.5f);

		// Changes only the cell at p, after the same validity check used for the square.
		BoardPosition bp = BoardPosition.GetBoardPosition(p.row, p.col);
		if (IsBoardPositionValid(bp))
			m_CellMat[bp.row, bp.col].SetCell(CellType.CELL_NUTELLA); 

	}

	private bool IsBlockAbove(int row, int col)
	{
		// Walks upward from the row above. It returns false at the first non-empty cell that is
		// not a block, true at the first block, and false at a cell holding a spawner. Empty cells
		// are passed over. Example: with rows 3 and 2 empty and a block at row 1, checking from
		// row 4 gives true. A block and a spawner in the same cell give true, because the block
		// test comes first.
		for (int r = row - 1; r >= 0; --r)
		{
			if (!m_CellMat[r,col].IsEmpty() && !m_CellMat[r,col].IsBlock())	// normal tile above
				return false;
			if (m_CellMat[r,col].IsBlock())
				return true;
			for (int j = 0; j < m_SpawnerList.Count; ++j) // spawn
			{
				if (m_SpawnerList[j].Position.row == r)
				{
					if (m_SpawnerList[j].Position.col == col)
						return false;
				}
			}
		}
		
		// Reaching the top row without finding a block gives false.
		return false;
	}
	
	public void ShowScoreText(int score, Vector3 position, float delay = 0.0f)
	{
		StartCoroutine(ShowScoreTextRoutine(score, position, delay));
	}
	
    IEnumerator ShowScoreTextRoutine(int score, Vector3 position, float delay)
    {
		// The score is added only after the delay, when the floating text appears, not when
		// ShowScoreText is called.
		yield return Yielders.Get(delay);
		
		GameManager.Instance.MissionMgrInstance.AddScore(score);
		
		Vector3 pos = Vector3.zero;
		pos.x = position.x;
		pos.y = position.y;
		// z is set to -1 so the text draws in front of tiles, which sit at -0.5 relative to their
		// cells.
		pos.z = -1;
		
        GameObject gs = SimplePool.Spawn("Score", pos, Quaternion.identity);
		gs.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		gs.GetComponent<ScoreText>().SetScore(score);
        // The pooled text goes back to the pool after 4 seconds.
        StartCoroutine(DeSpawnAfterSeconds(gs, 4.0f));
    }
	
	void InitPooling(LevelInfo li = null)
	{
		// Shared pools are filled on every call, with or without level info.
		GameObject g = Resources.Load<GameObject>("Prefab/Score");
		SimplePool.Preload(g, 10, "Score");
		SimplePool.Preload(m_TilePrefab, 80, "Tile");
		SimplePool.Preload(m_CellPrefab, 80, "Cell");

		g = Resources.Load<GameObject>("Effect/Explosion");
		SimplePool.Preload(g, 80, "SingleExplosion");
		
		// The table marks which of the 8 character kinds the level needs. It is filled only when
		// the target type is NONE. Each m_TypeNeed value must be between 0 and 7 or the indexing
		// throws. Duplicate values just set the same flag again.
		int[] table = new int[8];
		for (int i = 0; i < 8; ++i)
			table[i] = 0;
		
		if (li != null && li.m_LevelTarget.m_TargetType == LevelTargetType.NONE)
		{
			for (int i = 0; i < li.m_LevelTarget.m_TypeNeed.Count; ++i)
			{
				int index = li.m_LevelTarget.m_TypeNeed[i];
				table[index] = 1;
			}
		}
		
		for (int i = 0; i < 8; ++i)
		{
			if (table[i] == 1)
			{
				
				switch (i)
				{
				case 0:
					g = Resources.Load<GameObject>("Prefab/BlueAbsolem");
					SimplePool.Preload(g, 3, "BlueAbsolem");
					break;
				case 1:
					g = Resources.Load<GameObject>("Prefab/OrangeFlower");
					SimplePool.Preload(g, 3, "OrangeFlower");
					break;
				case 2:
					g = Resources.Load<GameObject>("Prefab/PurpleDodo");
					SimplePool.Preload(g, 3, "PurpleDodo");
					break;
				case 3:
					g = Resources.Load<GameObject>("Prefab/GreenHatMaker");
					SimplePool.Preload(g, 3, "GreenHatMaker");
					break;
				case 4:
					g = Resources.Load<GameObject>("Prefab/RedRabbit");
					SimplePool.Preload(g, 3, "RedRabbit");
					break;
				case 5:
					g = Resources.Load<GameObject>("Prefab/YellowMouse");
					SimplePool.Preload(g, 3, "YellowMouse");
					break;
				// Indices 6 and 7 both load the same prefab into the same pool.
				case 6:
				case 7:
					g = Resources.Load<GameObject>("Prefab/UglyFrog");
					SimplePool.Preload(g, 3, "UglyFrog");
					break;
				default: break;
				}
			}
		}
		
		
		g = Resources.Load<GameObject>("Effect/ButterFly");
		SimplePool.Preload(g, 5, "ButterFly");
		
		// The cookie pool is filled only for cookie-target levels.
		if (li != null && li.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
		{
			g = Resources.Load<GameObject>("Prefab/Cookie");
			SimplePool.Preload(g, 5, "Cookie");
		}
    
		g = Resources.Load<GameObject>("Prefab/CheeringText");
		SimplePool.Preload(g, 1, "CheeringText");

		g = Resources.Load<GameObject>("Prefab/BoostFX");
		SimplePool.Preload(g, 5, "BoostFX");
    
		g = Resources.Load<GameObject>("Prefab/FxIceBreak");
		SimplePool.Preload(g, 5, "FxIceBreak");
    
		g = Resources.Load<GameObject>("Prefab/FxGroundIce");
		SimplePool.Preload(g, 5, "FxGroundIce");

		g = Resources.Load<GameObject>("Prefab/FxCookie");
		SimplePool.Preload(g, 5, "FxCookie");
		
		g = Resources.Load<GameObject>("Prefab/Spider");
		SimplePool.Preload(g, 5, "Spider");
   
	}
	
	public void Despawn(GameObject go, float delay)
	{
		StartCoroutine(DeSpawnAfterSeconds(go, delay));
	}
	
	IEnumerator DeSpawnAfterSeconds(GameObject go, float delay)
    {
		yield return Yielders.Get(delay);
		SimplePool.Despawn(go);
    }

	IEnumerator EndGameBonus()
	{
		// Waits until the cheering text is gone and the board is no longer locked by a move.
		while (m_CheeringTextOn || IsBoardLockedDuringMove)
		{
			yield return Yielders.EndOfFrame;
		}
		
		SoundManager.Instance.PlayWinEffect();

		m_EndGaneText.gameObject.SetActive(true);
		
		// Collects the positions of colour tiles that can receive a bonus star.
		List<BoardPosition> sl = new List<BoardPosition>();
		for (int i = 0; i < m_Height; ++i)
			for (int j = 0; j < m_Width; ++j)
			{
				if (!m_CellMat[i, j].IsEmpty() && m_CellMat[i, j].m_Tile.IsColor())
					sl.Add(m_CellMat[i,j].m_Pos);
			}
		
		
		RoutineWaiter rw = new RoutineWaiter();
		
		int moveLeft = GameManager.Instance.MissionMgrInstance.GetMovesLeft();

		Vector3 topleft = GameManager.Instance.UIIngameInstance.transform.FindChild("ScoreBar").transform.position + new Vector3(0.5f,-0.5f,0);
		// Each star flies from just inside the ScoreBar toward a random colour tile, sets it to
		// become WRAPPED, and is registered with the RoutineWaiter. Removing the chosen index
		// means no tile gets two stars. For example, with 5 moves left and 3 colour tiles, 3 stars
		// fly and 3 moves are used.
		for (int i = 0; i < moveLeft && sl.Count > 0; ++i)
		{
			// Each remaining move scores MOVE_LEFT and is consumed through DecreseMove, one star
			// every 0.2 s, while a colour tile is left to take a star.
			GameManager.Instance.MissionMgrInstance.AddScore(ScoreConfig.MOVE_LEFT);
			GameObject go = Resources.Load<GameObject>("Prefab/BonusStar");
			GameObject star = (GameObject)Object.Instantiate(go, topleft, Quaternion.identity);
			star.transform.localScale = new Vector3(2,2,2);
			int idx = Random.Range(0, sl.Count);
			
			if (m_CellMat[sl[idx].row, sl[idx].col].m_Tile != null)
			{
				star.GetComponent<BonusStar>().SetTarget(m_CellMat[sl[idx].row, sl[idx].col].m_Tile, TileType.WRAPPED, rw.OnTaskComplete);
				rw.AddTask();
				m_CellMat[sl[idx].row, sl[idx].col].m_Tile.IsInComboList = true;
			}
			sl.RemoveAt(idx);
			
			GameManager.Instance.MissionMgrInstance.DecreseMove();
			
			yield return Yielders.Get(0.2f);
		}	
		
		// Waits until every star has reported back before any tile explodes.
		yield return StartCoroutine(WaitForAllFinish(rw));
		
		int count = 1;
		// Explodes the marked tiles at most three per pass, refilling the board after each pass.
		// The loop ends after a pass in which no marked tile is found.
		while (count > 0)
		{
			count = 0;
			for (int i = 0; i < m_Height; ++i)
			{
				for (int j = 0; j < m_Width; ++j)
				{
					if (m_CellMat[i, j].m_Tile && m_CellMat[i, j].m_Tile.IsInComboList)
					{
						m_CellMat[i, j].m_Tile.IsInComboList = false;
						m_CellMat[i, j].m_Tile.StartExplode(false, Vector3.zero, true);
						++count;
						
						if (count > 2)
							break;
					}		
				}
				if (count > 2)
					break;
			}
			
			yield return StartCoroutine(RefillBoard(true));

			
		}
		
		// ASSUMPTION: SPECIAL TILES ARE ALREADY SET		
		m_Match = true;
		while (m_Match)
		{
			yield return StartCoroutine(CheckMatchAndFill());

			for (int i = 0; i < m_Height; ++i)
			{
				for (int j = 0; j < m_Width; ++j)
				{
					if (m_CellMat[i, j].m_Tile)
					if (m_CellMat[i, j].m_Tile.IsStripped() || m_CellMat[i, j].m_Tile.IsWrapped() || m_CellMat[i, j].m_Tile.IsBomb())
					{
						m_Match = true;
						
						m_CellMat[i, j].m_Tile.StartExplode(false, Vector3.zero, true);
						++count;
						if (count > 2)
							break;
					}
				}
				if (count > 2)
					break;
			}
			
			
			yield return StartCoroutine(RefillBoard(true));
			
			
		}
		
		
		// Waits for m_CanShowEndGame, but for no more than about 3 seconds of frame time.
		float waitTime = 0;
		
		while (!m_CanShowEndGame && waitTime < 3.0f)
		{
			waitTime += Time.deltaTime;
			yield return Yielders.EndOfFrame;
		}
				
		// The quest manager is credited only with stars above the stored best. For example, a
		// stored 1 and a new 3 credit 2. The result and score are then saved regardless.
		int currentStars = GameManager.Instance.GetLevelResult(m_CurrentLevel);
		if (ProfileManager.Instance && currentStars < GameManager.Instance.MissionMgrInstance.GetStar())
		{
			 ProfileManager.Instance.questManager.OnStarCollected(GameManager.Instance.MissionMgrInstance.GetStar()-currentStars);
		}		
		GameManager.Instance.SetLevelResult(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetStar());
		GameManager.Instance.SetLevelScore(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetScore());
		GameManager.Instance.MissionMgrInstance.ShowEndGame(true);
		yield return Yielders.EndOfFrame;
	}
	
	public void AddFish(int row, int col, int width, int height)
	{

		// Instantiates a fish from its prefab instead of taking one from a pool, and records its
		// top-left board position and size.
		GameObject go = Resources.Load<GameObject>("Prefab/Fish");
		GameObject fishGO = (GameObject)Object.Instantiate(go, Vector3.zero, Quaternion.identity);

		Fish fish = fishGO.GetComponent<Fish>();
		fish.SetSize(width, height);
		fish.Position = BoardPosition.GetBoardPosition(row, col);
		
		
		Vector3 topleftCorner = GetTopLeftTilePosition();
		// Centres the fish over its width-by-height block of cells, with rows running down the y
		// axis. For example, col 2 and width 2 with m_CellSize 1 gives an x offset of 2.5.
		topleftCorner.x += col * m_CellSize + ((width - 1) * 1.0f / 2) * m_CellSize;
		topleftCorner.y -= row * m_CellSize + ((height - 1) * 1.0f / 2) * m_CellSize;
		topleftCorner.z = -0.1f;
		
		
		fishGO.transform.position = topleftCorner;
		
		m_FishList.Add(fish);
	}
	
	public void AddConvayor(int row, int col, int prev, int next)
	{
		
		// A conveyor takes one cell and stores its prev and next values as given, placed at that
		// cell's centre slightly in front of the board.
		GameObject go = Resources.Load<GameObject>("Prefab/Convayor");
		GameObject convayorGO = (GameObject)Object.Instantiate(go, Vector3.zero, Quaternion.identity);
		
		Convayor convayor = convayorGO.GetComponent<Convayor>();
		convayor.SetConvayor(prev, next);
		convayor.Position = BoardPosition.GetBoardPosition(row, col);
		
		
		Vector3 topleftCorner = GetTopLeftTilePosition();
		topleftCorner.x += col * m_CellSize;
		topleftCorner.y -= row * m_CellSize;
		topleftCorner.z = -0.1f;
		
		
		convayorGO.transform.position = topleftCorner;
		
		m_ConvayorList.Add(convayor);
	}
	
	public void AddSaveZone(int row, int col)
	{
		
		// A save zone takes one cell and is positioned like a conveyor. It is added to
		// m_SaveZoneList so ReleaseLevel destroys it and GetLevelInfo saves it.
		GameObject go = Resources.Load<GameObject>("Prefab/SaveZone");
		GameObject szGO = (GameObject)Object.Instantiate(go, Vector3.zero, Quaternion.identity);
		
		SaveZone saveZone = szGO.GetComponent<SaveZone>();
		saveZone.Position = BoardPosition.GetBoardPosition(row, col);
		
		
		Vector3 topleftCorner = GetTopLeftTilePosition();
		topleftCorner.x += col * m_CellSize;
		topleftCorner.y -= row * m_CellSize;
		topleftCorner.z = -0.1f;
		
		
		szGO.transform.position = topleftCorner;
		
		m_SaveZoneList.Add(saveZone);
	}
}
