/*
 * Runs a match-three board as a Unity component: it builds a grid of pooled Cell objects, each
 * optionally holding a Tile, either from a LevelInfo or at random, and turns mouse clicks and
 * drags into swaps between neighbouring cells. A swap is first tried as a logical exchange and
 * checked for formations; a good swap starts the SwapCell coroutine, and a bad one plays a
 * bounce-back animation that clears m_CanMove for half a second. Awake must run before Start,
 * since Start's level loading relies on the lists Awake creates. Update reads the shared selection
 * and lock flags every frame and, when the board is idle, drives move suggestion and end-game
 * checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class Board : MonoBehaviour {
    /// <summary>
    /// World-space distance between neighbouring cell centres; it sets the grid spacing, the
    /// half-cell drag threshold in Update and the position-to-cell mapping in GetCellByPosition.
    /// </summary>
    public static float m_CellSize = 1.168f;

	public GameObject m_CellPrefab;
	public GameObject m_TilePrefab;

	public int m_Width;  // width of the board
	public int m_Height; // height of the board

	/// <summary>
	/// Indexed [row, col] and sized m_Height by m_Width; row 0 is the top row, because each row is
	/// placed one m_CellSize lower than the one before.
	/// </summary>
	private Cell[,] m_CellMat;
	
	/// <summary>
	/// Set when a cell is selected and cleared on mouse release or once a drag turns into a move;
	/// while it is set, Update measures drag distance from m_TouchStartPos.
	/// </summary>
	private bool m_IsTouching;
	private Vector3 m_TouchStartPos;
	/// <summary>
	/// The first cell of a two-click swap; it stays set between clicks until a neighbouring cell is
	/// clicked or a drag resolves it.
	/// </summary>
	private Cell m_SelectedCell;
    private bool m_IsRefilling;

    static Row m_Row = new Row();
    static Column m_Column = new Column();

    // moving
    private Cell m_MoveCellA = null;
    private Cell m_MoveCellB = null;

    public GameObject m_CellBorderPrefab;
    public bool m_EditorMode = false;

    public bool m_AutoPlay = false;
    private bool m_Match = false;
    private int m_CurrentLevel;
    public int CurrentLevel
    {
        get { return m_CurrentLevel; }
    }
    private List<Fish> m_FishList;
    private List<Way> m_WayList;
    private List<Spawner> m_SpawnerList;
    private List<StartBoost> m_StartBoostList;
    private List<Convayor> m_ConvayorList;
    private List<SaveZone> m_SaveZoneList;

    /// <summary>
    /// Update accepts a new click only while this is 0.
    /// </summary>
    private int m_Turn;
    private bool m_BossMoving = false;
    private bool m_IsJamExploded = false;
    public bool IsJamExploded {
        get { return m_IsJamExploded; }
        set { m_IsJamExploded = value; }
    }

    private bool m_IsPlaytest = false;
    public bool IsPlaytest
    {
        get { return m_IsPlaytest; }
        set { m_IsPlaytest = value; }
    }

    private Vector3 m_BoardCenter ;

    /// <summary>
    /// Starts at m_TimeToSuggest when the component wakes.
    /// </summary>
    private float m_SuggestMoveTimer;

    /// <summary>
    /// Fixed simulation step in seconds, set in Awake to 1/35.
    /// </summary>
    public float fixedDT {
        get; set;
    }

	private bool m_LevelStarted = false;
    private bool m_LevelEnded = false;

    public TestingDashboard m_TestingDashboard;

    private bool m_IsBoostSelected = false;
    private BoosterType m_CurrentBoost = BoosterType.BOOSTER_NONE;
    public GameObject m_FXSelect;

    /// <summary>
    /// Reset to zero nowhere in this part of the class.
    /// </summary>
    private int m_MoveScore = 0;

    private GameObject m_Scrabler;

    /// <summary>
    /// Update runs suggestion and end-game checks only while this count is zero.
    /// </summary>
    private int m_FishFlying = 0;

    public int FishFlying
    {
        get { return m_FishFlying; }
        set { m_FishFlying = value; }
    }
    private bool m_CanShowEndGame = true;

    private DropRule m_DropRule;

    private bool m_ReBuy = false;
    private bool m_WaitingRebuy = false;

    /// <summary>
    /// Nothing in this part of the class reads or writes this list.
    /// </summary>
    private List<int> m_LastSpawn = new List<int>();

    private int m_Move = 0;
    /// <summary>
    /// One counter per pre-boost type; ChangeStartBoost increments entry Type - 1, so types 1 to 3
    /// map to entries 0 to 2.
    /// </summary>
    private int[] m_PreBoostUsed = new int[3];
    private int[] m_BoostUsed = new int[4];

    private Vector3 m_BoardRoot = Vector3.zero;
    /// <summary>
    /// Cleared by the bounce-back coroutines for 0.5 s; while it is false, Update ignores clicks,
    /// auto play and suggestions.
    /// </summary>
    private bool m_CanMove = true;
    public SpriteRenderer m_Background;
    public SpriteRenderer m_MiniMap;
    public string[] m_MiniMapSprite;

    private int m_CheatCount = 0;
    public GameObject m_EndGaneText;
    private bool m_CheeringTextOn = false;
    public GameObject m_FxStarPrefab;

    private bool m_bSpiderHit = false;
    public bool SpiderHit {
        get { return m_bSpiderHit; }
        set { m_bSpiderHit = value; }
    }

    private bool m_BoardLockedDuringMove = false;
    private bool m_BoardLockedDuringBoost = false;
    /// <summary>
    /// Seconds of idleness before the first move hint; the field below holds the interval between
    /// repeated hints.
    /// </summary>
    private float m_TimeToSuggest = 10.0f;
    private float m_TimeToRepeatSuggest = 5.0f;

    private float lastTimeSuggest = 0;

	// Awake is called when the script instance is being loaded.
	void Awake () {
        // Registers this board with the manager only when a manager instance already exists; the
        // SelfCreate call at the end covers the case where none does.
        if (GameManager.Instance)
        {
            GameManager.Instance.BoardInstance = this;
        }

        // 1/35 of a second, written out as a literal.
        fixedDT = 0.02857143f;//(1.0f / 35.0f);

        // These lists are created here so they exist before Start loads the level and the Add
        // calls fill them.
        m_FishList = new List<Fish>();
        m_WayList = new List<Way>();
        m_SpawnerList = new List<Spawner>();
        m_StartBoostList = new List<StartBoost>();
        m_ConvayorList = new List<Convayor>();
        m_SaveZoneList = new List<SaveZone>();

        m_SuggestMoveTimer = m_TimeToSuggest;

        // The Scrambler child is looked up only in play mode, so play-mode boards need a child
        // with that name.
        if (!m_EditorMode)
            m_Scrabler = transform.FindChild("Scrambler").gameObject;

        GameManager.SelfCreate();
    }
	
	// Use this for initialization
	void Start () {
        // Outside the editor, PlayScene is made active so that objects created from now on belong
        // to it; in editor mode only the in-game textures are loaded.
        if (!m_EditorMode)
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("PlayScene"));
        }
        else
        {
            SpineTextureManager.Instance.LoadIngameTexture(null);
        }

        Debug.Log("Level To Play: " + Refrigerator.Instance.LevelToPlay);

        if (Refrigerator.Instance.PlaytestEnabled)
        {
            m_IsPlaytest = true;
        }

        if (!m_EditorMode)
        {
            // A life is deducted before the level is loaded. m_CurrentLevel is also set before
            // LoadLevel because ChangeStartBoost reports that level number to the tracker while
            // the board is being built.
            GameManager.Instance.DeduceLives();

            m_CurrentLevel = Refrigerator.Instance.LevelToPlay;
            GameManager.Instance.OnLevelPlay(m_CurrentLevel);
            LoadLevel(Refrigerator.Instance.LevelToPlay);
            RefreshBoardBorder();
            EventTracker.Instance.PlayLevel(m_CurrentLevel, GameManager.Instance.GetLevelTryCount(m_CurrentLevel));
        }
        else
        {
            // Editor mode loads no level and only prepares the object pools.
            InitPooling();
        }

        GameManager.SelfCreate();

        if (Refrigerator.Instance.PlaytestEnabled)
        {
            StartCoroutine(PlayTesting());
        }

        if (GameManager.Instance && GameManager.Instance.IsStressTest)
        {
            StartCoroutine(StressTest());
        }
    }

    /// <summary>
    /// Waits three seconds on the loaded level, then records the current scene as previous and goes
    /// to the map through the loading scene.
    /// </summary>
    IEnumerator StressTest()
    {
        Debug.Log("Level: " + Refrigerator.Instance.LevelToPlay);
        yield return Yielders.Get(3.0f);
        Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
        Refrigerator.Instance.NextScene = "ProgMap";
        SceneManager.LoadScene("LoadingScene");
    }
	
	// Update is called once per frame
	void Update () {
        // A click is taken only when every gate is open: no bounce-back running, not in editor
        // mode, turn counter 0, level started and not ended, pointer not over UI, no tutorial
        // showing, board not locked by a booster, and moves remaining.
        if (Input.GetMouseButtonDown(0) && m_CanMove && !m_EditorMode && m_Turn == 0 && !m_LevelEnded && m_LevelStarted
            && !EventSystem.current.IsPointerOverGameObject() && !GameManager.Instance.UIIngameInstance.IsTutorialOn() && !IsBoardLockedDuringBoost
            && GameManager.Instance.MissionMgrInstance.IsMovesLeft())
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Cell cell = GetCellByPosition(pos);
            // Without a selected booster, a click either selects a cell or completes a swap with
            // the previous selection.
            if (!m_IsBoostSelected)
            {
                // Block cells and empty cells cannot be selected, so the cell passed to the move
                // methods always holds a tile.
                if (cell != null && !cell.IsBlock() && !cell.IsEmpty())
                {
                    if (m_SelectedCell == null)
                    {
                        m_IsTouching = true;
                        m_SelectedCell = cell;
                        m_TouchStartPos = pos;

                        SetFXSelect(true, cell);
                    }
                    else
                    {
                        // Manhattan distance 1 means the two cells are orthogonal neighbours. For
                        // example, (3,4) and (3,5) give 0 + 1 = 1 and trigger a swap, while the
                        // diagonal (3,4) and (4,5) give 2 and simply move the selection to the new
                        // cell.
                        if (Mathf.Abs(cell.m_Pos.row - m_SelectedCell.m_Pos.row) + Mathf.Abs(cell.m_Pos.col - m_SelectedCell.m_Pos.col) == 1)
                        {
                            // determine move directions
                            if (cell.m_Pos.row == m_SelectedCell.m_Pos.row)
                            {
                                if (m_SelectedCell.m_Pos.col < cell.m_Pos.col)
                                {
                                    MoveCellRight(m_SelectedCell);
                                    SetFXSelect(false, null);
                                    m_SelectedCell = null;
                                }
                                else
                                {
                                    MoveCellLeft(m_SelectedCell);
                                    SetFXSelect(false, null);
                                    m_SelectedCell = null;
                                }
                            }
                            else if (m_SelectedCell.m_Pos.row < cell.m_Pos.row)
                            {
                                // A larger row index lies lower on screen, so a target below the
                                // selection is a downward move.
                                MoveCellDown(m_SelectedCell);
                                SetFXSelect(false, null);
                                m_SelectedCell = null;
                            }
                            else
                            {
                                MoveCellUp(m_SelectedCell);
                                SetFXSelect(false, null);
                                m_SelectedCell = null;
                            }

                            // The touch ends here, so the drag code below does not move the
                            // already handled cell a second time.
                            m_IsTouching = false;
                        }
                        else
                        {
                            m_IsTouching = true;
                            m_SelectedCell = cell;
                            m_TouchStartPos = pos;

                            SetFXSelect(true, cell);
                        }
                    }
                }
            }
            else
            {
                // In booster mode any valid cell can be the target; the booster flag is cleared
                // before OnUseBoost starts, so the next click is handled as a normal selection.
                if (cell != null && !cell.IsInvalid() && !EventSystem.current.IsPointerOverGameObject())
                {
                    if (m_CurrentBoost == BoosterType.BOOSTER_COLOR)
                    {
                        // The colour booster is applied only to tiles that accept a candy-bag
                        // replacement; clicks on other cells leave the booster selected.
                        if (cell.m_Tile && cell.m_Tile.IsReplaceAbleByCandyBag())
                        {
                            m_IsBoostSelected = false;
                            StartCoroutine(OnUseBoost(cell));

                            SetFXSelect(true, cell, true);
                        }
                    }
                    else
                    {
                        m_IsBoostSelected = false;
                        StartCoroutine(OnUseBoost(cell));

                        SetFXSelect(true, cell, true);
                    }
                }
            }

        }

		// Drag handling: releasing the button cancels the drag, and moving more than half a cell
		// (0.584 world units) from the start point triggers a move.
		if (m_IsTouching){
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector3 dis = pos - m_TouchStartPos;
            if (Input.GetMouseButtonUp(0))
            {
                m_IsTouching = false;
            }
            else if (dis.magnitude > (m_CellSize / 2.0f))
            {
                // The larger axis decides the direction. A drag of (0.7, -0.3) moves right; a drag
                // of (0.2, -0.6) moves down, since world y grows upward while row indices grow
                // downward.
                if (Mathf.Abs(dis.x) > Mathf.Abs(dis.y))
                {
                    if (dis.x > 0){
                        MoveCellRight(m_SelectedCell);
                        SetFXSelect(false, null);
                    }
                    else{
                        MoveCellLeft(m_SelectedCell);
                        SetFXSelect(false, null);
                    }
                }
                else
                {
                    if (dis.y > 0){
                        MoveCellUp(m_SelectedCell);
                        SetFXSelect(false, null);
                    }
                    else{
                        MoveCellDown(m_SelectedCell);
                        SetFXSelect(false, null);
                    }
                }
                m_IsTouching = false;
                m_SelectedCell = null;
			}
		}

        if (m_CanMove && m_AutoPlay)
            AutoMove();

        // Suggestions and end-game checks run only on an idle play board: no playtest, no
        // bounce-back, no fish in flight, level started and not ended, and no lock from a move or
        // a booster.
        if (!IsPlaytest && m_CanMove && m_FishFlying == 0 && !m_EditorMode
            && m_LevelStarted && !IsBoardLockedDuringBoost && !IsBoardLockedDuringMove && !m_LevelEnded)
        {
            UpdateSuggestMove();
            CheckEndGame();
        }

        // The Space key starts the star effect and a board shuffle without checking any of the
        // gates above.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            StartCoroutine(PlayFxStarEffect());
            StartCoroutine(ShuffleBoard());
        }
    }
    /// <summary>
    /// Fills a width by height grid with normal cells, each holding a colour tile with a random
    /// colour from 0 to 5; Random.Range with int arguments excludes the upper bound.
    /// </summary>
    public void CreateRandomBoard(int width, int height)
	{
		m_Width = width;
		m_Height = height;
        // The matrix is allocated only when none exists yet; otherwise the existing one is reused.
        if (m_CellMat == null)
            m_CellMat= new Cell[height, width];

        m_BoardCenter = Vector3.zero;

		Vector3 topLeftTilePos = GetTopLeftTilePosition();

        for (int row = 0; row < height; ++row)
        {
            for (int col = 0; col < width; ++col)
            {
                int factor = UnityEngine.Random.Range(0, 2);
                if ((factor == 0) || (factor == 1))
                {
                    Vector3 cellPos = topLeftTilePos + new Vector3(col * m_CellSize, -row * m_CellSize, 0);
                    GameObject cell = SimplePool.Spawn("Cell", cellPos, Quaternion.identity);
                    m_CellMat[row, col] = cell.GetComponent<Cell>();
                    cell.GetComponent<Cell>().m_Pos = BoardPosition.GetBoardPosition(row, col);
                    cell.GetComponent<Cell>().SetCell(CellType.CELL_NORMAL);

                    int color = UnityEngine.Random.Range(0, 6);

					GameObject tile = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);
					// Tiles sit 0.5 units in front of their cell on z, so they draw over it.
					tile.transform.position = cell.transform.position + new Vector3(0, 0, -0.5f);
					tile.GetComponent<Tile>().m_CellOwner = m_CellMat[row, col];
                    tile.GetComponent<Tile>().SetTile(TileType.COLOR, color);
					cell.GetComponent<Cell>().m_Tile = tile.GetComponent<Tile>();
					cell.gameObject.name = "Cell(" + row + "," + col + ")";
				}
                else
                {
                    GameObject cell = SimplePool.Spawn("Cell", Vector3.zero, Quaternion.identity);
                    m_CellMat[row, col] = cell.GetComponent<Cell>();
                    Vector3 cellPos = topLeftTilePos + new Vector3(col * m_CellSize, -row * m_CellSize, 0);
                    cell.transform.position = cellPos;
                    cell.GetComponent<Cell>().m_Pos = BoardPosition.GetBoardPosition(row, col);
                    cell.GetComponent<Cell>().SetCell(CellType.CELL_INVALID);
                    cell.gameObject.name = "Cell(" + row + "," + col + ")";
                }
            }
        }
	}

    /// <summary>
    /// Gives every random tile a concrete colour. Colours are tried in random order until one forms
    /// neither a line nor a square with its neighbours; if all of them form one, the last colour
    /// tried stays. Because all the work comes before the only yield, it finishes inside the
    /// StartCoroutine call.
    /// </summary>
    private IEnumerator ChangeRandom()
    {            
        for (int row = 0; row < m_Height; ++row)
        {
            for (int col = 0; col < m_Width; ++col)
            {
                if (!m_CellMat[row, col].IsEmpty() && m_CellMat[row, col].m_Tile.IsRandom())
                {
                    List<int> candies = new List<int>();
                    // With a board rule, only its IDs below 6 are used, shuffled by random
                    // picking; without one, the candidates are colours 0 to 5.
                    if (m_DropRule.m_BoardRule != null)
                    {
                        List<int> tmp = new List<int>();
                        for (int i = 0; i < m_DropRule.m_BoardRule.m_ID.Count; ++i)
                        {
                            if (m_DropRule.m_BoardRule.m_ID[i] < 6)
                            {
                                tmp.Add(m_DropRule.m_BoardRule.m_ID[i]);
                            }
                        }

                        while (tmp.Count > 0)
                        {
                            int index = Random.Range(0, tmp.Count);
                            if (tmp[index] < 6)
                            {
                                candies.Add(tmp[index]);
                            }

                            tmp.RemoveAt(index);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 6; ++i)
                        {
                            candies.Add(i);
                        }
                    }

                    // Every cell's formation flag is cleared before each trial colour, so marks
                    // from the previous trial do not remain.
                    while (candies.Count > 0)
                    {
                        for (int lR = 0; lR < m_Height; ++lR)
                        {
                            for (int lC = 0; lC < m_Width; ++lC)
                            {
                                m_CellMat[lR, lC].IsSelectedInFomation = false;
                            }
                        }

                        int index = Random.Range(0, candies.Count);
                        int color = candies[index];
                        candies.RemoveAt(index);

                        m_CellMat[row, col].m_Tile.SetTile(TileType.COLOR, color);

                        Fomation line = new Fomation();
                        Fomation square = new Fomation();
                        GetNoneSquareFormationFromCell(row, col, ref line);
                        GetSquareFormationFromCell(row, col, ref square);

                        // Stop at the first colour that makes no formation. For example, with
                        // candidates {0, 2, 5}, if 2 completes a line and 5 does not, the tile
                        // keeps 5.
                        if (!square.m_Valid && !line.m_Valid)
                        {
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
        }

        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Places the pre-boost tiles the player selected: type 1 puts a vertical tile at Position and
    /// a horizontal one at Position2, type 2 puts a bomb at Position, and type 3 puts a wrapped
    /// tile at Position and a horizontal one at Position2. Each placement is counted, tracked and
    /// reported to the GameManager.
    /// </summary>
    private IEnumerator ChangeStartBoost()
    {            
        for (int i = 0; i < m_StartBoostList.Count; ++i)
        {
            // PreboostSelect is indexed by Type - 1, matching the three entries of m_PreBoostUsed;
            // entries of any other type are skipped.
            if (m_StartBoostList[i].Type == 1 && Refrigerator.Instance.PreboostSelect[m_StartBoostList[i].Type - 1])
            {
                // The target cell must already hold a tile, since SetTile is called on m_Tile
                // directly.
                Tile tile = m_CellMat[m_StartBoostList[i].Position.row, m_StartBoostList[i].Position.col].m_Tile;

                tile.SetTile(TileType.VERTICAL, 0);

                tile = m_CellMat[m_StartBoostList[i].Position2.row, m_StartBoostList[i].Position2.col].m_Tile;

                tile.SetTile(TileType.HORIZONAL, 0);

                m_PreBoostUsed[m_StartBoostList[i].Type - 1]++;

                EventTracker.Instance.UsePrebooster(m_CurrentLevel, GameManager.Instance.GetLevelTryCount(m_CurrentLevel), m_StartBoostList[i].Type);

                GameManager.Instance.UseStartBoost(m_StartBoostList[i].Type);
            }
            else if (m_StartBoostList[i].Type == 2 && Refrigerator.Instance.PreboostSelect[m_StartBoostList[i].Type - 1])
            {
                Tile tile = m_CellMat[m_StartBoostList[i].Position.row, m_StartBoostList[i].Position.col].m_Tile;

                tile.SetTile(TileType.BOMB, 0);

                m_PreBoostUsed[m_StartBoostList[i].Type - 1]++;

                EventTracker.Instance.UsePrebooster(m_CurrentLevel, GameManager.Instance.GetLevelTryCount(m_CurrentLevel), m_StartBoostList[i].Type);

                GameManager.Instance.UseStartBoost(m_StartBoostList[i].Type);
            }
            else if (m_StartBoostList[i].Type == 3 && Refrigerator.Instance.PreboostSelect[m_StartBoostList[i].Type - 1])
            {
                Tile tile = m_CellMat[m_StartBoostList[i].Position.row, m_StartBoostList[i].Position.col].m_Tile;

                tile.SetTile(TileType.WRAPPED, 0);

                tile = m_CellMat[m_StartBoostList[i].Position2.row, m_StartBoostList[i].Position2.col].m_Tile;

                tile.SetTile(TileType.HORIZONAL, 0);

                m_PreBoostUsed[m_StartBoostList[i].Type - 1]++;

                EventTracker.Instance.UsePrebooster(m_CurrentLevel, GameManager.Instance.GetLevelTryCount(m_CurrentLevel), m_StartBoostList[i].Type);

                GameManager.Instance.UseStartBoost(m_StartBoostList[i].Type);
            }
        }

        yield return Yielders.EndOfFrame;
    }
    /// <summary>
    /// Rebuilds the grid from level data. Old cells go back to the pool, then new cells and tiles
    /// are spawned from the flat arrays, random colours are resolved, and fish, ways, spawners,
    /// save zones, conveyors and start boosts are added. Start-boost tiles are placed next, and
    /// cell mapping comes last.
    /// </summary>
    public void CreateBoardFromLevelInfo(LevelInfo li)
    {
        m_Width = li.m_Width;
        m_Height = li.m_Height;

        if (m_CellMat != null)
        {
            for (int row = 0; row < m_CellMat.GetLength(0); ++row)
            {
                for (int col = 0; col < m_CellMat.GetLength(1); ++col)
                {
                    SimplePool.Despawn(m_CellMat[row, col].gameObject);
                }
            }
        }

        m_CellMat = new Cell[m_Height, m_Width];

        // The column and row spans of all cells that are not invalid. The minimums start at 9, so
        // the span is exact only while those indices stay at or below 9.
        int colMax = 0;
        int colMin = 9;
        int rowMin = 9;
        int rowMax = 0;

        for (int row = 0; row < m_Height; ++row)
        {
            for (int col = 0; col < m_Width; ++col)
            {
                // The level arrays are flat and row-major: with width 9, row 2 and column 3 read
                // index 2 * 9 + 3 = 21.
                CellType type = li.m_CellType[row * m_Width + col];
                if (type != CellType.CELL_INVALID)
                {
                    if (colMax < col)
                    {
                        colMax = col;
                    }

                    if (colMin > col)
                    {
                        colMin = col;
                    }

                    if (rowMin > row)
                    {
                        rowMin = row;
                    }

                    if (rowMax < row)
                    {
                        rowMax = row;
                    }
                }
            }
        }

        // Shifts the board so the span of valid cells is centred. For valid columns 1 to 7 and
        // rows 0 to 8, x = 4 - 4 = 0 and y = 4 - 4.35 = -0.35. The offset is in raw index units,
        // not scaled by m_CellSize. Editor mode keeps the board at the origin.
        if (!m_EditorMode)
            m_BoardCenter = new Vector3(4.0f - (colMin + colMax) / 2.0f, (rowMin + rowMax) / 2.0f - 4.35f, 0);
        else
            m_BoardCenter = Vector3.zero;

        Vector3 topLeftTilePos = GetTopLeftTilePosition();

        for (int row = 0; row < m_Height; ++row)
        {
            for (int col = 0; col < m_Width; ++col)
            {
                CellType type = li.m_CellType[row * m_Width + col];
                if(type != CellType.CELL_INVALID)
                {
                    GameObject cell = SimplePool.Spawn("Cell", Vector3.zero, Quaternion.identity);
                    m_CellMat[row, col] = cell.GetComponent<Cell>();
                    // The neighbour links are cleared because a spawned cell may be a pooled one
                    // that still holds links from earlier use; CreateCellMapping is called at the
                    // end, after every cell exists.
                    m_CellMat[row, col].Down = null;
                    m_CellMat[row, col].DownLeft = null;
                    m_CellMat[row, col].DownRight = null;
                    Vector3 cellPos = topLeftTilePos + new Vector3(col * m_CellSize, -row * m_CellSize, 0);
                    cell.transform.position = cellPos;
                    cell.GetComponent<Cell>().m_Pos = BoardPosition.GetBoardPosition(row, col);
                    cell.GetComponent<Cell>().SetCell(type);
                    // Cleared first so that cells whose tile type is NONE end up with no tile
                    // rather than one left from a previous spawn.
                    cell.GetComponent<Cell>().m_Tile = null;

                    int color   = li.m_TileColor[row * m_Width + col];
                    TileType tileType = li.m_TileType[row * m_Width + col];
                    if (tileType != TileType.NONE)
                    {
                        GameObject tile = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);
                        tile.transform.position = cell.transform.position + new Vector3(0, 0, -0.5f);
                        tile.GetComponent<Tile>().m_CellOwner = m_CellMat[row, col];
                        tile.GetComponent<Tile>().SetTile(tileType, color);
                        cell.GetComponent<Cell>().m_Tile = tile.GetComponent<Tile>();
                    }

                    UpperTileType upperType = li.m_UpperTileType[row * m_Width + col];
                    if(upperType != UpperTileType.NONE)
                    {
                        cell.GetComponent<Cell>().SetUpperTile(upperType);
                    }

                    cell.gameObject.name = "Cell(" + row + "," + col +")";
                }
                else
                {
                    GameObject cell = SimplePool.Spawn("Cell", Vector3.zero, Quaternion.identity);
                    m_CellMat[row, col] = cell.GetComponent<Cell>();
                    Vector3 cellPos = topLeftTilePos + new Vector3(col * m_CellSize, -row * m_CellSize, 0);
                    cell.transform.position = cellPos;
                    cell.GetComponent<Cell>().m_Pos = BoardPosition.GetBoardPosition(row, col);
                    cell.GetComponent<Cell>().SetCell(CellType.CELL_INVALID);
                    cell.gameObject.name = "Cell(" + row + "," + col + ")";
                    cell.GetComponent<Cell>().m_Tile = null;
                }
            }
        }

        if (!m_EditorMode)
        {
            // Random colours are resolved before start boosts, so the boost tiles overwrite
            // whatever colour their cells received.
            StartCoroutine(ChangeRandom());
        }

        for (int i = 0; i < li.m_FishLish.Count; ++i)
        {
            AddFish(li.m_FishLish[i].row, li.m_FishLish[i].col, li.m_FishLish[i].width, li.m_FishLish[i].height);
        }

        for (int i = 0; i < li.m_WayList.Count; ++i)
        {
            AddWay(li.m_WayList[i].row, li.m_WayList[i].col, li.m_WayList[i].id, li.m_WayList[i].isout, li.m_WayList[i].visible);
        }

        for (int i = 0; i < li.m_SpawnerList.Count; ++i)
        {
            AddSpawner(li.m_SpawnerList[i].row, li.m_SpawnerList[i].col, li.m_SpawnerList[i].id);
        }

        for (int i = 0; i < li.m_SaveZoneList.Count; ++i)
        {
            AddSaveZone(li.m_SaveZoneList[i].row, li.m_SaveZoneList[i].col);
        }

        for (int i = 0; i < li.m_ConvayorLIst.Count; ++i)
        {
            AddConvayor(li.m_ConvayorLIst[i].row, li.m_ConvayorLIst[i].col, li.m_ConvayorLIst[i].prev, li.m_ConvayorLIst[i].next);
        }

        for (int i = 0; i < li.m_StartBoostList.Count; ++i)
        {
            AddStartBoost(li.m_StartBoostList[i].row, li.m_StartBoostList[i].col, li.m_StartBoostList[i].type, li.m_StartBoostList[i].direction);
        }

        if (!m_EditorMode)
        {
            // Like ChangeRandom, this runs up to its only yield at once, so the boost tiles exist
            // before CreateCellMapping runs.
            StartCoroutine(ChangeStartBoost());
        }

        CreateCellMapping();
    }

	/// <summary>
	/// Centre of cell (0,0) in world space. For a 9 by 9 board with a zero centre, x = -5.256 +
	/// 0.584 = -4.672 and y = 5.256 - 0.584 - 2.07 = 2.602.
	/// </summary>
	private Vector3 GetTopLeftTilePosition()
	{
		return new Vector3(-m_Width * m_CellSize / 2f + m_CellSize / 2f, m_Height * m_CellSize / 2f - m_CellSize / 2f, 0) + new Vector3(0, -1.24f - 0.83f, 0) + m_BoardCenter;
	}

	/// <summary>
	/// No bounds check: indices outside the grid throw.
	/// </summary>
	public Cell GetCellByRowAndColumn(int row, int col)
	{
		return m_CellMat[row, col];
	}

	/// <summary>
	/// Shifting by half a cell turns cell centres into cell corners, so flooring gives the index. A
	/// point exactly on the centre of (0,0) gives x = 0.584 and y = -0.584, which map to column 0,
	/// row 0. Points left of or above the grid, and any index of 9 or more, return null even if the
	/// board is larger.
	/// </summary>
	public Cell GetCellByPosition(Vector3 pos)
	{
		Vector3 dis = pos - GetTopLeftTilePosition();

		float x = dis.x + m_CellSize / 2f;
		float y = dis.y - m_CellSize / 2f;

        if ((x > 0) && (y < 0))
        {
            x = x / m_CellSize;
            y = Mathf.Abs(y / m_CellSize);

            int col = (int)Mathf.Floor(x);
            int row = (int)Mathf.Floor(y);
            if ((col < 9) && (row < 9) && (col < m_Width) && (row < m_Height))
            {
                return m_CellMat[row, col];
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
	}

	// the result of the move will be check and apply in the next turn
	public bool MoveCellUp(Cell cell)
	{
        // Moving up means swapping with the cell one row above. Nothing happens at the top edge or
        // when that neighbour is empty or blocked. The result is always false; the outcome arrives
        // later through SwapCell or the bounce-back coroutine.
        int row = cell.m_Pos.row;
        int col = cell.m_Pos.col;
        if (row > 0 && !m_CellMat[row - 1, col].IsEmpty() && !m_CellMat[row - 1, col].IsBlock())
        {
            if (IsGoodMove(cell, m_CellMat[row - 1, col]))
            {
                StartCoroutine(SwapCell(cell, m_CellMat[row - 1, col]));
            }
            else
            {
                StartCoroutine(BounceBackUp(cell, m_CellMat[row - 1, col]));
            }
        }
		return false;
	}

	public bool MoveCellDown(Cell cell)
	{
        // Mirror of MoveCellUp for row + 1, bounded by the last row.
        int row = cell.m_Pos.row;
        int col = cell.m_Pos.col;
        if (row < m_Height - 1 && !m_CellMat[row + 1, col].IsEmpty() && !m_CellMat[row + 1, col].IsBlock())
        {
            if (IsGoodMove(cell, m_CellMat[row + 1, col]))
            {
                StartCoroutine(SwapCell(cell, m_CellMat[row + 1, col]));
            }
            else
            {
                StartCoroutine(BounceBackDown(cell, m_CellMat[row + 1, col]));      
            }
        }
		return false;
	}

	public bool MoveCellLeft(Cell cell)
	{
        // Mirror of MoveCellUp for column - 1, bounded by the first column.
        int row = cell.m_Pos.row;
        int col = cell.m_Pos.col;
        if (col > 0 && !m_CellMat[row, col - 1].IsEmpty() && !m_CellMat[row, col - 1].IsBlock())
        {
            if (IsGoodMove(cell, m_CellMat[row, col - 1]))
            {
                StartCoroutine(SwapCell(cell, m_CellMat[row, col - 1]));
            }
            else
            {
                StartCoroutine(BounceBackLeft(cell, m_CellMat[row, col - 1]));           
            }
        }
		return false;
	}

	public bool MoveCellRight(Cell cell)
	{
        // Mirror of MoveCellUp for column + 1, bounded by the last column.
        int row = cell.m_Pos.row;
        int col = cell.m_Pos.col;
        if (col < m_Width - 1 && !m_CellMat[row, col + 1].IsEmpty() && !m_CellMat[row, col + 1].IsBlock())
        {
            if (IsGoodMove(cell, m_CellMat[row, col + 1]))
            {
                StartCoroutine(SwapCell(cell, m_CellMat[row, col + 1]));
            }
            else
            {
                StartCoroutine(BounceBackRight(cell, m_CellMat[row, col + 1]));
            }
        }
		return false;
	}

    /// <summary>
    /// Decides whether a swap is allowed. A combo pair always is; otherwise the two tiles are
    /// swapped logically, and each cell is checked for a line formation and then, if none, a
    /// square. The swap is then undone, so the board is unchanged. The move is good if either cell
    /// forms anything.
    /// </summary>
    private bool IsGoodMove(Cell a, Cell b)
    {
        // Formation flags are cleared on every cell first, so no mark from an earlier check is
        // present when the searches run.
        for(int i=0;i<m_Height;++i)
        {
            for(int j=0;j<m_Width;++j)
            {
                m_CellMat[i,j].IsSelectedInFomation=false;
            }
        }
        bool bRet = false;

        if (!IsCombo(a.m_Tile, b.m_Tile))
        {
            SwapCellLogic(a, b);                    
            Fomation f = new Fomation();
            GetNoneSquareFormationFromCell(a.m_Pos.row, a.m_Pos.col, ref f);
            if (f.m_Valid)
            {
                bRet = true;
            }
            else
            {
                GetSquareFormationFromCell(a.m_Pos.row, a.m_Pos.col, ref f);
                if (f.m_Valid)
                    bRet = true;
            }

            GetNoneSquareFormationFromCell(b.m_Pos.row, b.m_Pos.col, ref f);
            if (f.m_Valid)
            {
                bRet = true;
            }
            else
            {
                GetSquareFormationFromCell(b.m_Pos.row, b.m_Pos.col, ref f);
                if (f.m_Valid)
                    bRet = true;
            }
            // The second logical swap restores the original tiles before the real, animated swap
            // starts.
            SwapCellLogic(a, b);
        }
        else
        {
            bRet = true;
        }
        return bRet;
    }

    /// <summary>
    /// Plays opposite miss animations on both tiles and blocks input through m_CanMove for 0.5 s;
    /// both cells hold tiles, since Update and MoveCellUp only reach here with non-empty cells.
    /// </summary>
    private IEnumerator BounceBackUp(Cell a, Cell b)
    {
        m_CanMove = false;
        Tile tileA = a.m_Tile;
        Tile tileB = b.m_Tile;

        tileA.PlayMissUp();
        tileB.PlayMissDown();
        
        yield return Yielders.Get(.5f);
        m_CanMove = true;
    }
    
    /// <summary>
    /// Same as BounceBackUp with the directions mirrored for a downward attempt.
    /// </summary>
    private IEnumerator BounceBackDown(Cell a, Cell b)
    {
        m_CanMove = false;
        Tile tileA = a.m_Tile;
        Tile tileB = b.m_Tile;

        tileA.PlayMissDown();
        tileB.PlayMissUp();

        yield return Yielders.Get(.5f);
        m_CanMove = true;
    }
    
    /// <summary>
    /// Same lock and timing as the other bounce-backs, with the animations for a leftward attempt.
    /// </summary>
    private IEnumerator BounceBackLeft(Cell a, Cell b)
    {
        m_CanMove = false;
        Tile tileA = a.m_Tile;
        Tile tileB = b.m_Tile;

        tileA.PlayMissLeft();
        tileB.PlayMissRight();

        yield return Yielders.Get(.5f);
        m_CanMove = true;
    }
    
    /// <summary>
    /// Same lock and timing as the other bounce-backs, with the animations for a rightward attempt.
    /// </summary>
    private IEnumerator BounceBackRight(Cell a, Cell b)
    {
        m_CanMove = false;
        Tile tileA = a.m_Tile;
        Tile tileB = b.m_Tile;

        tileA.PlayMissRight();
        tileB.PlayMissLeft();

        yield return Yielders.Get(.5f);
        m_CanMove = true;
    }
}
