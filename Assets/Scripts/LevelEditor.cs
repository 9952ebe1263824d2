/*
 * Edits levels on the Board that shares this GameObject. UI callbacks set m_CurrentAction and the
 * chosen tile, cell or upper-tile type. Update applies that action to the cell under the mouse on
 * release: the left button adds or cycles, the right button removes or resets, and the middle
 * button toggles way visibility. Levels are read from and written to numbered JSON files under
 * Assets/Resources/level, and a missing file yields a random 9x9 board whose info is captured.
 * OnPlay and OnPlayTest save first, pass the level number through Refrigerator and load PlayScene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;

public class LevelEditor : MonoBehaviour {
	/// <summary>
	/// This is the level number and also the file name. OnBack keeps it at 1 or above, and OnNext
	/// has no upper limit.
	/// </summary>
	private int m_CurrentLevel = 1;

	/// <summary>
	/// Chooses which Apply method a mouse release calls.
	/// </summary>
	private EditorAction m_CurrentAction;

	private TileType m_TileType;
	private int m_TileColor;
	private CellType m_CellType;
	private UpperTileType m_UpperType;

	private Board m_Board;

	public Text m_LevelText;

	public LevelInfo m_CurrentLevelInfo = new LevelInfo();

	public UIEditor m_UIEditor;

	private int m_WayID = 0;

	// Use this for initialization
	void Start () {
		// The Board is taken from this GameObject before the first level loads.
		m_Board = GetComponent<Board>();

		LoadCurrentLevel();
	}
	
	// Update is called once per frame
	void Update () {
		// Each button handler needs editor mode on and the mission page hidden. Positions off the
		// board give a null cell and are skipped.
		if(Input.GetMouseButtonUp(0) && m_Board.m_EditorMode == true && m_UIEditor.m_MissionPage.activeInHierarchy == false) {
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Cell c = m_Board.GetCellByPosition(pos);
			if(c != null) {
				switch(m_CurrentAction) {
				case EditorAction.CELL:
					ApplyCellChange(c);
					// Only cell edits rebuild the board border.
					m_Board.RefreshBoardBorder();
					break;
				case EditorAction.TILE:
					ApplyTileChange(c);
					break;
				case EditorAction.UPPER_TILE:
					ApplyUpperTileChange(c);
					break;
				case EditorAction.WAYIN:
					ApplyWayChange(c, false, 0);
					break;
				case EditorAction.WAYOUT:
					ApplyWayChange(c, true, 0);
					break;
				case EditorAction.FISH:
					ApplyFishChange (c);
					break;
				case EditorAction.SPAWNER:
					ApplySpawnerChange(c, 0);
					break;
				case EditorAction.BOOST_1:
					ApplyBoost1Change(c, 0);
					break;
				case EditorAction.BOOST_2:
					ApplyBoost2Change(c, 0);
					break;
				case EditorAction.BOOST_3:
					ApplyBoost3Change(c, 0);
					break;
				case EditorAction.CANDYBAG:
					ApplyCandyBagChange(c);
					break;
				case EditorAction.CHEHSIRE:
					ApplyCheshireChange(c);
					break;
				case EditorAction.CONVAYOR:
					ApplyConvayorChange(c);
					break;
				case EditorAction.SAVEZONE:
					ApplySaveZoneChange(c);
					break;
				default:
					break;
				}
			}
		}
		// The right button removes or resets spawners, ways and start boosts.
		if(Input.GetMouseButtonUp(1) && m_Board.m_EditorMode == true && m_UIEditor.m_MissionPage.activeInHierarchy == false) {
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Cell c = m_Board.GetCellByPosition(pos);
			if(c != null) {
				switch(m_CurrentAction) {
				case EditorAction.SPAWNER:
					ApplySpawnerChange(c, 1);
					break;
				case EditorAction.WAYIN:
					ApplyWayChange(c, false, 1);
					break;
				case EditorAction.WAYOUT:
					ApplyWayChange(c, true, 1);
					break;
				case EditorAction.BOOST_1:
					ApplyBoost1Change(c, 1);
					break;
				case EditorAction.BOOST_2:
					ApplyBoost2Change(c, 1);
					break;
				case EditorAction.BOOST_3:
					ApplyBoost3Change(c, 1);
					break;
				default:
					break;
				}
			}
		}
		// Both way modes pass isOut false here; the mouse-2 branch of ApplyWayChange does not read
		// isOut.
		if(Input.GetMouseButtonUp(2) && m_Board.m_EditorMode == true && m_UIEditor.m_MissionPage.activeInHierarchy == false) {
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Cell c = m_Board.GetCellByPosition(pos);
			if(c != null) {
				switch(m_CurrentAction) {
				case EditorAction.WAYIN:
					ApplyWayChange(c, false, 2);
					break;
				case EditorAction.WAYOUT:
					ApplyWayChange(c, false, 2);
					break;
				default:
					break;
				}
			}
		}
	}

	public void OnColorTileSelected(int tileColor) {
		m_TileType = TileType.COLOR;
		m_TileColor = tileColor;
		SetTileSeclected();
	}

	public void OnVerticalTileSelected(int tileColor) {
		m_TileType = TileType.VERTICAL;
		m_TileColor = tileColor;
		SetTileSeclected();
	}

	public void OnHorizonalTileSelected(int tileColor) {
		m_TileType = TileType.HORIZONAL;
		m_TileColor = tileColor;
		SetTileSeclected();
	}

	public void OnWrappedTileSelected(int tileColor) {
		m_TileType = TileType.WRAPPED;
		m_TileColor = tileColor;
		SetTileSeclected();
	}

	/// <summary>
	/// Sets the TILE action, so clicks go through ApplyTileChange rather than ApplyCandyBagChange.
	/// </summary>
	public void OnCandyBagSelected(int tileColor) {
		m_TileType = TileType.CANDYBAG;
		m_TileColor = tileColor;
		m_CurrentAction = EditorAction.TILE;
	}

	public void OnCheshireSelected() {
		m_TileType = TileType.CHESIRE;
		m_TileColor = 1;
		m_CurrentAction = EditorAction.CHEHSIRE;
	}

	/// <summary>
	/// Color is reset to 0. Passing TileType.NONE makes ApplyTileChange remove tiles.
	/// </summary>
	public void OnTileSelected(int type) {
		m_TileType = (TileType)type;
		m_TileColor = 0;	
		SetTileSeclected();
	}

	public void OnCellSelcted(int cellType) {
		m_CellType = (CellType)cellType;
		SetCellSelected();
	}

	public void OnUpperTileSelected(int uppertiletype) {
		m_UpperType = (UpperTileType)uppertiletype;
		SetUpperTileSelected();
	}

	private void SetTileSeclected() {
		m_CurrentAction = EditorAction.TILE;
	}

	private void SetCellSelected() {
		m_CurrentAction = EditorAction.CELL;
	}

	private void SetUpperTileSelected() {
		m_CurrentAction = EditorAction.UPPER_TILE;
	}

	/// <summary>
	/// A missing tile is first created with color 0 and then overwritten with the chosen type and
	/// color. NONE returns the tile to the pool and clears the cell's reference.
	/// </summary>
	private void ApplyTileChange(Cell c) {
		if(m_TileType != TileType.NONE) {
			if(c.m_Tile == false) {
				m_Board.AddColor0TileToCell(c);
			}

			c.m_Tile.SetTile(m_TileType, m_TileColor);
		}
		else {
			if(c.m_Tile) {
				SimplePool.Despawn(c.m_Tile.gameObject);
				c.m_Tile = null;
			}
		}
	}

	private void ApplyCellChange(Cell c) {
		c.SetCell(m_CellType);
	}

	private void ApplyUpperTileChange(Cell c) {
		// Clicking with the same upper type removes it; any other type replaces it.
		if(c.m_UpperTile != null && c.m_UpperTile.m_Type == m_UpperType) {
			c.RemoveUpperTile();
		}
		else {
			c.SetUpperTile(m_UpperType);
		}
	}

	public void OnNext() {
		m_CurrentLevel ++;

		LoadCurrentLevel();
	}

	public void OnLevelSelect(int level) {
		m_CurrentLevel = level;

		LoadCurrentLevel();
	}

	public void OnBack() {
		m_CurrentLevel --;

		if(m_CurrentLevel <= 0) {
			m_CurrentLevel = 1;
		}
		LoadCurrentLevel();
	}

	/// <summary>
	/// The old level is released before loading so that boards are not layered. The label, mission
	/// page and border are refreshed afterward.
	/// </summary>
	public void LoadCurrentLevel() {
		m_Board.ReleaseLevel();
		if(File.Exists("Assets/Resources/level/" + m_CurrentLevel + ".json")) {
			m_CurrentLevelInfo = LevelInfo.Load("Assets/Resources/level/" + m_CurrentLevel + ".json");
			m_Board.CreateBoardFromLevelInfo(m_CurrentLevelInfo);	
		}
		else {
			// GetLevelInfo copies the random board into m_CurrentLevelInfo so the mission page and
			// a later save work from it.
			m_Board.CreateRandomBoard(9, 9);
			m_Board.GetLevelInfo(m_CurrentLevelInfo);
		}
		RefreshLevelText();

		m_UIEditor.RefreshMissionPage ();

		m_Board.RefreshBoardBorder();
	}

	public void OnSave() {
		// Captures the live board into the info before writing, and overwrites any existing file.
		m_Board.GetLevelInfo(m_CurrentLevelInfo);
		m_CurrentLevelInfo.Save("Assets/Resources/level/" + m_CurrentLevel + ".json");
	}

	private void RefreshLevelText() {
		m_LevelText.text = "Level: " + m_CurrentLevel;
	}

	/// <summary>
	/// Unlike LoadCurrentLevel, this does not release the board, change m_CurrentLevel or refresh
	/// any UI.
	/// </summary>
	public void LoadLevel(int level) {
		if(File.Exists("Assets/Resources/level/" + level + ".json")) {
			m_CurrentLevelInfo = LevelInfo.Load("Assets/Resources/level/" + level + ".json");
			m_Board.CreateBoardFromLevelInfo(m_CurrentLevelInfo);	
		}
		else {
			m_Board.CreateRandomBoard(9, 9);
			m_Board.GetLevelInfo(m_CurrentLevelInfo);
		}
	}

	public void RefreshMissionTarget() {
	}

	public void OnSelectAddSaveZone() {
		m_CurrentAction = EditorAction.SAVEZONE;
	}

	public void OnSelectAddFish() {
		m_CurrentAction = EditorAction.FISH;
	}

	public void OnSelectRemoveFish() {
		
	}

	/// <summary>
	/// Mouse 0 adds a way with ID 0, or increments the existing way's ID while keeping direction
	/// and visibility. Mouse 1 removes the way, and mouse 2 toggles its visibility. Adds and
	/// removes go through GameManager's BoardInstance, while lookups use m_Board.
	/// </summary>
	public void ApplyWayChange(Cell c, bool isOut, int mouse) {
		if(mouse == 0) {
			Way w = m_Board.GetWayByCell(c);
			if(w == null) {
				GameManager.Instance.BoardInstance.AddWay(c.m_Pos.row, c.m_Pos.col, 0, isOut, true);
			}
			else {
				w.SetID(w.ID + 1, w.IsOut, w.Visible);
			}
		}
		else if(mouse == 1) {
			Way w = m_Board.GetWayByCell(c);
			if(w != null) {
				GameManager.Instance.BoardInstance.RemoveWayByCell(c);
			}
		}
		else if(mouse == 2) {
			Way w = m_Board.GetWayByCell(c);
			if(w != null) {
				bool visible = w.Visible;
				w.SetID(w.ID, w.IsOut, !visible);
			}
		}
	}

	public void ApplyCandyBagChange(Cell c) {
		if(m_TileType != TileType.NONE) {
			if(c.m_Tile == false) {
				m_Board.AddColor0TileToCell(c);
			}
			
			c.m_Tile.SetTile(m_TileType, m_TileColor);
		}
		else {
			if(c.m_Tile) {
				SimplePool.Despawn(c.m_Tile.gameObject);
				c.m_Tile = null;
			}
		}
	}

	/// <summary>
	/// An empty cell gets a Cheshire tile with color 1. An existing Cheshire tile steps its color
	/// from 1 to 15, and one more click past 15 wraps to 0 and despawns it. Any other tile is
	/// turned into Cheshire 1.
	/// </summary>
	public void ApplyCheshireChange(Cell c) {
		if(!c.m_Tile) {
			m_Board.AddColor0TileToCell(c);
			c.m_Tile.SetTile(TileType.CHESIRE, 1);
		}
		else {
			Tile tile = c.m_Tile;
			if(tile.IsChesire()) {
				int curColor = tile.m_Color;
				curColor ++;
				if(curColor > 15) {
					curColor = 0;
				}
				if(curColor == 0) {
					SimplePool.Despawn(c.m_Tile.gameObject);
					c.m_Tile = null;
				}
				else {
					// The color is re-applied with m_TileType, not a fixed Cheshire type.
					tile.SetTile(m_TileType, curColor);
				}
			}
			else {
				tile.SetTile(TileType.CHESIRE, 1);
			}
		}
	}

	/// <summary>
	/// A new conveyor starts at (prev 1, next 2). Each click advances next through 1..4 and carries
	/// into prev, skipping next == prev: (1,4) becomes (2,1), and (2,1) becomes (2,3). At (4,3),
	/// next becomes 4, equals prev, bumps to 5, wraps to 1 and raises prev to 5, so the conveyor is
	/// removed.
	/// </summary>
	private void ApplyConvayorChange(Cell c) {
		Convayor cv = m_Board.GetConvayorByCell(c);
		if(cv == null) {
			m_Board.AddConvayor(c.m_Pos.row, c.m_Pos.col, 1, 2);
		}
		else {
			int prev = cv.m_Prev;
			int next = cv.m_Next;
			bool remove = false;
			if(next <= 3) {
				next ++;
			}
			else {
				next = 1;
				prev ++;
			}

			if(next == prev) {
				next ++;
				if(next > 4) {
					next = 1;
					prev ++;
				}
			}

			if(prev > 4) {
				remove = true;
			}

			if(remove) {
				m_Board.RemoveConvayorByCell(c);
			}
			else {
				cv.SetConvayor(prev, next);
			}
		}
	}

	/// <summary>
	/// Each click toggles a save zone on the cell.
	/// </summary>
	private void ApplySaveZoneChange(Cell c) {
		SaveZone sz = m_Board.GetSaveZoneByCell(c);
		if(sz == null) {
			m_Board.AddSaveZone(c.m_Pos.row, c.m_Pos.col);
		}
		else {
			m_Board.RemoveSaveZoneByCell(c);
		}
	}

	/// <summary>
	/// The left button adds a spawner with ID 0 or increments its ID. The right button adds one
	/// with ID 0 on an empty cell, or otherwise removes it.
	/// </summary>
	public void ApplySpawnerChange(Cell c, int mouse = 0) {
		if(mouse == 0) {
			Spawner sp = m_Board.GetSpawnerByCell(c);
			if(sp == null) {
				sp = GameManager.Instance.BoardInstance.AddSpawner(c.m_Pos.row, c.m_Pos.col, 0);
			}
			else {
				sp.SetID(sp.ID + 1);
			}
		}
		else if(mouse == 1) {
			Spawner sp = m_Board.GetSpawnerByCell(c);
			if(sp == null) {
				sp = GameManager.Instance.BoardInstance.AddSpawner(c.m_Pos.row, c.m_Pos.col, 0);
				sp.SetID(0);
			}
			else {
				GameManager.Instance.BoardInstance.RemoveSpawnerByCell(c);
			}
		}
	}

	/// <summary>
	/// The left button adds a type-1 boost facing direction 0, or rotates its direction 0→1→2→3→0
	/// while keeping its type. The right button removes it.
	/// </summary>
	public void ApplyBoost1Change(Cell c, int mouse = 0) {
		if(mouse == 0) {
			StartBoost st = m_Board.GetStartBoostByCell(c);
			if(st == null) {
				st = GameManager.Instance.BoardInstance.AddStartBoost(c.m_Pos.row, c.m_Pos.col, 1, 0);
			}
			else {
				st.SetType(st.Type, st.Direction < 3 ? st.Direction + 1 : 0);
			}
		}
		else if(mouse == 1) {
			StartBoost st = m_Board.GetStartBoostByCell(c);
			if(st != null) {
				GameManager.Instance.BoardInstance.RemoveStartBoostByCell(c);
			}
		}
	}

	/// <summary>
	/// Same as ApplyBoost1Change, but new boosts get type 2.
	/// </summary>
	public void ApplyBoost2Change(Cell c, int mouse = 0) {
		if(mouse == 0) {
			StartBoost st = m_Board.GetStartBoostByCell(c);
			if(st == null) {
				st = GameManager.Instance.BoardInstance.AddStartBoost(c.m_Pos.row, c.m_Pos.col, 2, 0);
			}
			else {
				st.SetType(st.Type, st.Direction < 3 ? st.Direction + 1 : 0);
			}
		}
		else if(mouse == 1) {
			StartBoost st = m_Board.GetStartBoostByCell(c);
			if(st != null) {
				GameManager.Instance.BoardInstance.RemoveStartBoostByCell(c);
			}
		}
	}

	/// <summary>
	/// Same as ApplyBoost1Change, but new boosts get type 3.
	/// </summary>
	public void ApplyBoost3Change(Cell c, int mouse = 0) {
		if(mouse == 0) {
			StartBoost st = m_Board.GetStartBoostByCell(c);
			if(st == null) {
				st = GameManager.Instance.BoardInstance.AddStartBoost(c.m_Pos.row, c.m_Pos.col, 3, 0);
			}
			else {
				st.SetType(st.Type, st.Direction < 3 ? st.Direction + 1 : 0);
			}
		}
		else if(mouse == 1) {
			StartBoost st = m_Board.GetStartBoostByCell(c);
			if(st != null) {
				GameManager.Instance.BoardInstance.RemoveStartBoostByCell(c);
			}
		}
	}

	/// <summary>
	/// Fish size cycles 1x1 → 1x2 → 2x1 → 3x2 → 2x3 → 2x2 → removed. Any other size is resized to
	/// its current dimensions.
	/// </summary>
	private void ApplyFishChange(Cell c) {
		Fish f = m_Board.GetFishByCell(c);
		if(f == null) {
			m_Board.AddFish(c.m_Pos.row, c.m_Pos.col, 1, 1);
		}
		else {
			int w = f.Width;
			int h = f.Height;
			bool remove = false;
			if(w == 1 && h == 1) {
				w = 1;
				h = 2;
			}
			else if(w == 1 && h == 2) {
				w = 2;
				h = 1;
			}
			else if(w == 2 && h == 1) {
				w = 3;
				h = 2;
			}
			else if(w == 3 && h == 2) {
				w = 2;
				h = 3;
			}
			else if(w == 2 && h == 3) {
				w = 2;
				h = 2;
			}
			else if(w == 2 && h == 2) {
				remove = true;
			}

			if(remove) {
				m_Board.RemoveFishByCell(c);
			}
			else {
				m_Board.ChangeFishSizeByCell(c, w, h);
			}
		}
	}

	public void OnSelectAddWayIn() {
		m_CurrentAction = EditorAction.WAYIN;
	}

	public void OnSelectAddWayOut() {
		m_CurrentAction = EditorAction.WAYOUT;
	}

	public void OnSelectAddSpawner() {
		m_CurrentAction = EditorAction.SPAWNER;
	}

	public void OnSelectAddBoost1() {
		m_CurrentAction = EditorAction.BOOST_1;
	}

	public void OnSelectAddBoost2() {
		m_CurrentAction = EditorAction.BOOST_2;
	}

	public void OnSelectAddBoost3() {
		m_CurrentAction = EditorAction.BOOST_3;
	}

	public void OnSelectAddConvayor() {
		m_CurrentAction = EditorAction.CONVAYOR;
	}

	/// <summary>
	/// Saving first makes the level file match the current edits before the scene changes.
	/// </summary>
	public void OnPlay() {
		OnSave();

		Refrigerator.Instance.LevelToPlay = m_CurrentLevel;

		SceneManager.LoadScene("PlayScene");
	}

	/// <summary>
	/// Same as OnPlay, but also sets Refrigerator's PlaytestEnabled flag.
	/// </summary>
	public void OnPlayTest() {
		OnSave();

		Refrigerator.Instance.PlaytestEnabled = true;
		Refrigerator.Instance.LevelToPlay = m_CurrentLevel;

		SceneManager.LoadScene("PlayScene");
	}
}
