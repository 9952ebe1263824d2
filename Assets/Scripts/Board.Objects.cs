/*
 * Manages the objects that sit on Board cells and several per-turn rules that read the m_CellMat
 * grid. Way, Spawner and StartBoost markers are built from Resources prefabs and placed using
 * GetTopLeftTilePosition and m_CellSize. They are kept in lists that the lookup and removal
 * methods search by comparing Position with a cell's m_Pos. Grid scans count jellies, free fish
 * whose area holds no ice, spread jam, and link each cell to the cells it falls into. Hint and
 * autoplay swaps are chosen by trial-swapping with SwapCellLogic and undoing it, and CheckEndGame
 * asks the mission manager whether to end the level or offer a rebuy.
 */
using UnityEngine;

using System.Linq;

using System.Collections;

using System.Collections.Generic;




public partial class Board : MonoBehaviour {



    /// <summary>
    /// Creates a Way marker from the Prefab/Way resource, gives it its id and in/out and visibility
    /// flags, and registers it in m_WayList. CreateCellMapping later pairs each outgoing way with
    /// the incoming way that has the same ID.
    /// </summary>
    public void AddWay(int row, int col, int id, bool isout, bool visible) {

        GameObject pfWay = Resources.Load<GameObject>("Prefab/Way");

        GameObject go = (GameObject)GameObject.Instantiate(pfWay, Vector3.zero, Quaternion.identity);



        Way w = go.GetComponent<Way>();

        w.SetID(id, isout, visible);

        // The logical cell is stored separately from the world position, and the lookup and
        // removal methods below compare against this Position.
        w.Position = BoardPosition.GetBoardPosition(row, col);



        // World position starts at the top-left tile and moves right by col cells and down by row
        // cells. For example, m_CellSize 1, row 2 and col 3 give the top-left point plus (3, -2).
        // The z is then fixed at -0.1 whatever the top-left tile's z was.
        Vector3 pos = GetTopLeftTilePosition();

        pos.x += col * m_CellSize;

        pos.y -= row * m_CellSize;

        pos.z = -0.1f;



        // An outgoing way is nudged down by a third of a cell and an incoming one up by a third.
        // With m_CellSize 0.9 the shift is 0.3 either way.
        if (isout) {

            pos += new Vector3(0, -m_CellSize / 3, 0);

        }

        else {

            pos += new Vector3(0, m_CellSize / 3, 0);

        }

        // Outside editor mode the Score and Image children are hidden, and a way created with
        // visible false is deactivated entirely. In editor mode all of them stay shown.
        if (!m_EditorMode) {

            go.transform.FindChild("Score").gameObject.SetActive(false);

            go.transform.FindChild("Image").gameObject.SetActive(false);

            if (!visible) {

                go.SetActive(false);

            }

        }

        go.transform.position = pos;

        // Nothing here stops two ways being added on the same cell. In that case the lookup and
        // removal methods act only on the first one in the list.
        m_WayList.Add(w);

    }



    /// <summary>
    /// Instantiates a Spawner, places it one full cell above its cell's centre, registers it in
    /// m_SpawnerList and returns it to the caller. Outside editor mode the object is deactivated
    /// before SetID runs, so SetID is applied to an inactive object during play.
    /// </summary>
    public Spawner AddSpawner(int row, int col,int id) {

        GameObject pfSpawner = Resources.Load<GameObject>("Prefab/Spawner");

        GameObject go = (GameObject)GameObject.Instantiate(pfSpawner, Vector3.zero, Quaternion.identity);



        Spawner s = go.GetComponent<Spawner>();

        s.Position = BoardPosition.GetBoardPosition(row, col);



        Vector3 pos = GetTopLeftTilePosition();

        pos.x += col * m_CellSize;

        pos.y -= row * m_CellSize;

        pos.z = -0.1f;

        // The whole-cell upward offset puts a row 0 spawner with m_CellSize 1 one unit above the
        // centre of the top row.
        pos += new Vector3(0, m_CellSize, 0);

        go.transform.position = pos;

        m_SpawnerList.Add(s);

        if (!m_EditorMode) {

            go.SetActive(false);

        }

        s.SetID(id);

        return s;



    }

    /// <summary>
    /// Works like AddSpawner, but the marker sits on the cell centre with no offset. Type and
    /// direction reach SetType only after the marker is registered and, outside editor mode, after
    /// it is deactivated.
    /// </summary>
    public StartBoost AddStartBoost(int row, int col, int type, int direction) {

        GameObject pfStartBoost = Resources.Load<GameObject>("Prefab/StartBoost");

        GameObject go = (GameObject)GameObject.Instantiate(pfStartBoost, Vector3.zero, Quaternion.identity);



        StartBoost s = go.GetComponent<StartBoost>();

        s.Position = BoardPosition.GetBoardPosition(row, col);



        Vector3 pos = GetTopLeftTilePosition();

        pos.x += col * m_CellSize;

        pos.y -= row * m_CellSize;

        pos.z = -0.1f;

        go.transform.position = pos;

        m_StartBoostList.Add(s);

        if (!m_EditorMode) {

            go.SetActive(false);

        }

        s.SetType(type, direction);

        return s;



    }



    /// <summary>
    /// Linear search that returns the first fish whose Position equals the cell's m_Pos, or null. A
    /// fish covering several cells is found only from its Position cell, the top-left of the area
    /// CheckFishFree examines, and not from its other cells.
    /// </summary>
    public Fish GetFishByCell(Cell c) {

        for (int i = 0; i < m_FishList.Count; i++) {

            if (m_FishList[i].Position == c.m_Pos) {

                return m_FishList[i];

            }

        }

        return null;

    }



    /// <summary>
    /// Same first-match linear search as GetFishByCell, over m_ConvayorList. Returns null when no
    /// conveyor sits on the cell.
    /// </summary>
    public Convayor GetConvayorByCell(Cell c) {

        for (int i = 0; i < m_ConvayorList.Count; i++) {

            if (m_ConvayorList[i].Position == c.m_Pos) {

                return m_ConvayorList[i];

            }

        }

        return null;

    }



    /// <summary>
    /// Same first-match search over m_SaveZoneList; null when the cell has no save zone.
    /// </summary>
    public SaveZone GetSaveZoneByCell(Cell c) {

        for (int i = 0; i < m_SaveZoneList.Count; i++) {

            if (m_SaveZoneList[i].Position == c.m_Pos) {

                return m_SaveZoneList[i];

            }

        }

        return null;

    }



    /// <summary>
    /// Same first-match search over m_WayList. With two ways on one cell, only the earlier-added
    /// one is returned.
    /// </summary>
    public Way GetWayByCell(Cell c) {

        for (int i = 0; i < m_WayList.Count; i++) {

            if (m_WayList[i].Position == c.m_Pos) {

                return m_WayList[i];

            }

        }

        return null;

    }



    /// <summary>
    /// Same first-match search over m_SpawnerList; null when the cell has no spawner.
    /// </summary>
    public Spawner GetSpawnerByCell(Cell c) {

        for (int i = 0; i < m_SpawnerList.Count; i++) {

            if (m_SpawnerList[i].Position == c.m_Pos) {

                return m_SpawnerList[i];

            }

        }

        return null;

    }



    /// <summary>
    /// Same first-match search over m_StartBoostList; null when the cell has no start boost.
    /// </summary>
    public StartBoost GetStartBoostByCell(Cell c) {

        for (int i = 0; i < m_StartBoostList.Count; i++) {

            if(m_StartBoostList[i].Position == c.m_Pos) {

                return m_StartBoostList[i];

            }

        }

        return null;

    }



    /// <summary>
    /// Destroys the first fish whose Position matches the cell and removes it from m_FishList.
    /// Returning right after RemoveAt keeps the forward loop from going on with shifted indices.
    /// When nothing matches, the call does nothing.
    /// </summary>
    public void RemoveFishByCell(Cell c) {

        for (int i = 0; i < m_FishList.Count; i++) {

            if (m_FishList[i].Position == c.m_Pos) {

                Destroy(m_FishList[i].gameObject);

                m_FishList.RemoveAt(i);

                return;

            }

        }

    }



    /// <summary>
    /// Same destroy-and-remove-first-match pattern, applied to save zones.
    /// </summary>
    public void RemoveSaveZoneByCell(Cell c) {

        for (int i = 0; i < m_SaveZoneList.Count; i++) {

            if (m_SaveZoneList[i].Position == c.m_Pos) {

                Destroy(m_SaveZoneList[i].gameObject);

                m_SaveZoneList.RemoveAt(i);

                return;

            }

        }

    }



    /// <summary>
    /// Same destroy-and-remove-first-match pattern, applied to conveyors.
    /// </summary>
    public void RemoveConvayorByCell(Cell c) {

        for (int i = 0; i < m_ConvayorList.Count; i++) {

            if (m_ConvayorList[i].Position == c.m_Pos) {

                Destroy(m_ConvayorList[i].gameObject);

                m_ConvayorList.RemoveAt(i);

                return;

            }

        }

    }



    /// <summary>
    /// Same pattern for ways. Removing one end of a pair does not undo a Down link already set by
    /// CreateCellMapping.
    /// </summary>
    public void RemoveWayByCell(Cell c) {

        for (int i = 0; i < m_WayList.Count; i++) {

            if (m_WayList[i].Position == c.m_Pos) {

                Destroy(m_WayList[i].gameObject);

                m_WayList.RemoveAt(i);

                return;

            }

        }

    }



    /// <summary>
    /// Same destroy-and-remove-first-match pattern, applied to spawners.
    /// </summary>
    public void RemoveSpawnerByCell(Cell c) {

        for (int i = 0; i < m_SpawnerList.Count; i++) {

            if (m_SpawnerList[i].Position == c.m_Pos) {

                Destroy(m_SpawnerList[i].gameObject);

                m_SpawnerList.RemoveAt(i);

                return;

            }

        }

    }



    /// <summary>
    /// Same destroy-and-remove-first-match pattern, applied to start boosts.
    /// </summary>
    public void RemoveStartBoostByCell(Cell c) {

        for (int i = 0; i < m_StartBoostList.Count; i++) {

            if (m_StartBoostList[i].Position == c.m_Pos) {

                Destroy(m_StartBoostList[i].gameObject);

                m_StartBoostList.RemoveAt(i);

                return;

            }

        }

    }



    /// <summary>
    /// Resizes the fish whose Position is this cell and recentres it over its new area. Position
    /// stays on the top-left cell, so the fish grows right and down.
    /// </summary>
    public void ChangeFishSizeByCell(Cell c,int width,int height) {

        for (int i = 0; i < m_FishList.Count; i++) {

            if (m_FishList[i].Position == c.m_Pos) {

                m_FishList[i].SetSize(width, height);

                Vector3 pos = GetTopLeftTilePosition();



                // The centre of a width-by-height block lies (size-1)/2 cells past its top-left
                // cell. For example, width 3 and height 2 at col 4, row 1 with m_CellSize 1 give x
                // offset 5 and y offset 1.5 downward. The float cast keeps the half cell for even
                // sizes.
                pos.x += c.m_Pos.col * m_CellSize + ((float)width - 1) / 2 * m_CellSize;

                pos.y -= c.m_Pos.row * m_CellSize + ((float)height - 1) / 2 * m_CellSize;

                pos.z = -0.1f;



                m_FishList[i].transform.position = pos;

                return;

            }

        }

    }



    /// <summary>
    /// Walks m_FishList backwards, so RemoveAt(i) only shifts fish that were already checked. A
    /// fish is freed when none of the Height by Width cells starting at its Position is ice. It is
    /// then removed from the list, handed to the mission manager, and the collect sound plays. Each
    /// fish's area must lie inside m_CellMat, or the array access throws.
    /// </summary>
    public void CheckFishFree() {

        for (int i = m_FishList.Count-1; i >=0 ; i--) {

            bool isFree = true;

            int row = m_FishList[i].Position.row;

            int col = m_FishList[i].Position.col;

            for (int r = 0; r < m_FishList[i].Height; r++) {

                for (int j = 0; j < m_FishList[i].Width; j++) {

                    // The loops do not stop at the first ice cell. A single hit is enough to keep
                    // isFree false for that fish.
                    if (m_CellMat[row+r, col+j].IsIce()) {

                        isFree = false;

                    }

                }

            }



            if (isFree) {

                var f = m_FishList[i];

                m_FishList.RemoveAt(i);

                // The fish's GameObject is not destroyed here. Only the list entry is dropped
                // before the mission manager receives it.
                GameManager.Instance.MissionMgrInstance.HandleFishFree(f);

                SoundManager.Instance.PlayCollectFish();

            }

        }

    }



    /// <summary>
    /// Counts cells whose IsGreenJelly is true across the full m_Height by m_Width grid. Returns 0
    /// when none are left.
    /// </summary>
    public int GetGreenJellyLeft() {

        int count = 0;



        for (int i = 0; i < m_Height; i++) {

            for (int j = 0; j < m_Width; j++) {

                if (m_CellMat[i, j].IsGreenJelly()) {

                    count++;

                }

            }

        }

        return count;

    }



    /// <summary>
    /// Same full-grid count as GetGreenJellyLeft, using IsRedJelly.
    /// </summary>
    public int GetRedJellyLeft() {

        int count = 0;



        for (int i = 0; i < m_Height; i++) {

            for (int j = 0; j < m_Width; j++) {

                if (m_CellMat[i, j].IsRedJelly()) {

                    count++;

                }

            }

        }

        return count;

    }



    public IEnumerator SpawnRandomJelly(Vector3 start) {

        yield return Yielders.EndOfFrame;

    }



    /// <summary>
    /// Collects candidate cells for new jam. A candidate is valid, has no net lock, is empty or
    /// holds a non-jam tile that spiders can affect, and has a spider tile directly above, below,
    /// left or right of it. One candidate is picked at random. A pooled Spider plays its appear
    /// animation for one second, then the cell's tile becomes JAM, or an empty cell gets a new
    /// pooled JAM tile.
    /// </summary>
    public IEnumerator SpawnRandomJam() {

        List<Cell> listCell = new List<Cell>();

        for (int i = 0; i < m_Height; i++) {

            for (int j = 0; j < m_Width; j++) {

                if (!m_CellMat[i, j].IsInvalid() && !m_CellMat[i, j].HasNetLock()) {

                    // The || short-circuits, so m_Tile's methods are called only when IsEmpty is
                    // false.
                    if (m_CellMat[i, j].IsEmpty() || (!m_CellMat[i, j].m_Tile.IsJam() && m_CellMat[i, j].m_Tile.IsAffectedBySpider())) {

                        // The else-if chain adds a cell at most once, even when several neighbours
                        // are spiders. IsBoardPositionValid is checked before each index, so row
                        // i-1 = -1 on the top row is rejected before m_CellMat is read.
                        if (IsBoardPositionValid(new BoardPosition(i - 1, j)) && !m_CellMat[i - 1, j].IsEmpty() && m_CellMat[i - 1, j].m_Tile.IsSpider()) {

                            listCell.Add(m_CellMat[i, j]);

                        }

                        else if (IsBoardPositionValid(new BoardPosition(i + 1, j)) && !m_CellMat[i + 1, j].IsEmpty() && m_CellMat[i + 1, j].m_Tile.IsSpider()) {

                            listCell.Add(m_CellMat[i, j]);

                        }

                        else if (IsBoardPositionValid(new BoardPosition(i , j-1)) && !m_CellMat[i , j-1].IsEmpty() && m_CellMat[i , j-1].m_Tile.IsSpider()) {

                            listCell.Add(m_CellMat[i, j]);

                        }

                        else if (IsBoardPositionValid(new BoardPosition(i, j + 1)) && !m_CellMat[i, j + 1].IsEmpty() && m_CellMat[i, j + 1].m_Tile.IsSpider()) {

                            listCell.Add(m_CellMat[i, j]);

                        }

                    }



                }

            }

        }



        if (listCell.Count > 0) {

            // Unity's integer Random.Range excludes its upper bound, so the index lies in
            // 0..Count-1.
            Cell c = listCell[Random.Range(0, listCell.Count)];

            GameObject go = SimplePool.Spawn("Spider", c.transform.position + new Vector3(0, 0, -0.5f), Quaternion.identity);

            go.GetComponent<Spider>().PlayAppearAnimation();

            yield return Yielders.Get(1.0f);

            SimplePool.Despawn(go);



            // Unity's object-to-bool conversion treats a destroyed tile the same as a missing one
            // here.
            if (c.m_Tile) {

                c.m_Tile.SetTile(TileType.JAM, 0);

            }

            else {

                // The new tile is placed at the cell's tile depth and linked both ways, with
                // m_CellOwner on the tile and m_Tile on the cell. It is then set to JAM with color
                // 0.
                GameObject go1 = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);

                go1.transform.position = c.transform.position + new Vector3(0, 0, -0.5f);

                go1.GetComponent<Tile>().m_CellOwner = c;

                go1.GetComponent<Tile>().SetTile(TileType.JAM, 0);

                c.m_Tile = go1.GetComponent<Tile>();

            }

            SoundManager.Instance.PlaySpawnJam();



        }

    }





    /// <summary>
    /// Scores a formation for the boss: each red jelly cell adds 1, each green jelly cell subtracts
    /// 1, and other cells add nothing. For example, 3 red and 1 green give 2. The result can be
    /// negative.
    /// </summary>
    public int GetFormationScoreForBoss(Fomation fm) {

        int score = 0;

        for (int i = 0; i < fm.m_CellList.Count; i++) {

            Cell c = m_CellMat[fm.m_CellList[i].row, fm.m_CellList[i].col];

            if (c.IsRedJelly()) {

                score += 1;

            }

            else if (c.IsGreenJelly()) {

                score -= 1;

            }

        }



        return score;

    }





    /// <summary>
    /// Uses the same candidate search as SpawnRandomJam, but the qualifying neighbour is existing
    /// jam, so jam spreads to an adjacent cell. The two branches below differ only in turning an
    /// existing tile into jam versus spawning a new tile.
    /// </summary>
    private IEnumerator SpawnJamIfNeeded() {

        List<Cell> listCell = new List<Cell>();

        for (int i = 0; i < m_Height; i++) {

            for (int j = 0; j < m_Width; j++) {

                if (!m_CellMat[i, j].IsInvalid() && !m_CellMat[i, j].HasNetLock()) {

                    if (m_CellMat[i, j].IsEmpty() || (!m_CellMat[i, j].m_Tile.IsJam() && m_CellMat[i, j].m_Tile.IsAffectedBySpider())) {

                        if (IsBoardPositionValid(new BoardPosition(i - 1, j)) && !m_CellMat[i - 1, j].IsEmpty() && m_CellMat[i - 1, j].m_Tile.IsJam()) {

                            listCell.Add(m_CellMat[i, j]);

                        }

                        else if (IsBoardPositionValid(new BoardPosition(i + 1, j)) && !m_CellMat[i + 1, j].IsEmpty() && m_CellMat[i + 1, j].m_Tile.IsJam()) {

                            listCell.Add(m_CellMat[i, j]);

                        }

                        else if (IsBoardPositionValid(new BoardPosition(i, j - 1)) && !m_CellMat[i, j - 1].IsEmpty() && m_CellMat[i, j - 1].m_Tile.IsJam()) {

                            listCell.Add(m_CellMat[i, j]);

                        }

                        else if (IsBoardPositionValid(new BoardPosition(i, j + 1)) && !m_CellMat[i, j + 1].IsEmpty() && m_CellMat[i, j + 1].m_Tile.IsJam()) {

                            listCell.Add(m_CellMat[i, j]);

                        }

                    }



                }



            }

        }



        if (listCell.Count > 0) {

            Cell c = listCell[Random.Range(0, listCell.Count)];

            if (c.m_Tile) {

                GameObject go = SimplePool.Spawn("Spider", c.transform.position + new Vector3(0, 0, -0.5f), Quaternion.identity);

                go.GetComponent<Spider>().PlayAppearAnimation();

                // The one-second wait lets the appear animation play before the spider returns to
                // the pool and the jam appears.
                yield return Yielders.Get(1.0f);

                SimplePool.Despawn(go);

                c.m_Tile.SetTile(TileType.JAM, 0);

                SoundManager.Instance.PlaySpawnJam();



            }

            else {

                GameObject go = SimplePool.Spawn("Spider", c.transform.position + new Vector3(0, 0, -0.5f), Quaternion.identity);

                go.GetComponent<Spider>().PlayAppearAnimation();

                yield return Yielders.Get(1.0f);

                SimplePool.Despawn(go);

                GameObject go1 = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);

                go1.transform.position = c.transform.position + new Vector3(0, 0, -0.5f);

                go1.GetComponent<Tile>().m_CellOwner = c;

                go1.GetComponent<Tile>().SetTile(TileType.JAM, 0);

                c.m_Tile = go1.GetComponent<Tile>();

                SoundManager.Instance.PlaySpawnJam();



            }





        }

        else {

            // When no jam can spread, a random spider plays its spawn animation and SpawnRandomJam
            // runs, and this coroutine waits for it to finish. If GetRandomSpider returns null,
            // nothing happens this turn.
            Tile t = GetRandomSpider();

            if (t != null) {

                t.PlaySpiderSpawn();

                yield return StartCoroutine(SpawnRandomJam());

            }

        }



    }





    /// <summary>
    /// Builds the fall links. Each valid cell above the bottom row gets Down, DownLeft and
    /// DownRight set to the valid cells in the next row. Links to invalid cells are not assigned
    /// here. The bottom row is skipped because i stops at m_Height-2.
    /// </summary>
    public void CreateCellMapping() {

        for (int i = 0; i < m_Height - 1; i++) {

            for (int j = 0; j < m_Width; j++) {

                Cell current = m_CellMat[i, j];

                if (!current.IsInvalid()) {

                    Cell down = m_CellMat[i + 1, j];

                    if (!down.IsInvalid()) {

                        current.Down = down;

                    }

                    // The j > 0 and j < m_Width-1 checks keep the diagonal lookups inside the grid
                    // at the left and right edges.
                    if (j > 0) {

                        Cell dl = m_CellMat[i + 1, j - 1];

                        if (!dl.IsInvalid()) {

                            current.DownLeft = dl;

                        }

                    }

                    if (j < m_Width - 1) {

                        Cell dr = m_CellMat[i + 1, j + 1];

                        if (!dr.IsInvalid()) {

                            current.DownRight = dr;

                        }

                    }

                }

            }

        }



        // Each outgoing way is joined to every incoming way with the same ID by overwriting the
        // out cell's Down with the in cell. Anything that follows Down from the out cell therefore
        // reaches the partner cell, however far apart the two are. If several incoming ways share
        // an ID, the last one in the list wins.
        for (int i = 0; i < m_WayList.Count; i++) {

            for (int j = 0; j < m_WayList.Count; j++) {

                if (i != j) {

                    if (m_WayList[i].ID == m_WayList[j].ID) {

                        if (m_WayList[i].IsOut == true && m_WayList[j].IsOut == false) {

                            m_CellMat[m_WayList[i].Position.row, m_WayList[i].Position.col].Down =

                            m_CellMat[m_WayList[j].Position.row, m_WayList[j].Position.col];

                        }

                    }

                }

            }

        }

    }



    /// <summary>
    /// Triggers obstacles next to a formation. A cell qualifies if it holds a tile, is not itself
    /// in the formation, and holds nutella, jelly splash, ice cube, jam or spider. StartExplode
    /// runs on it if any of its four neighbours has IsSelectedInFomation set, checked in the order
    /// up, right, down, left. The else-if chain makes each obstacle explode at most once per call.
    /// </summary>
    public void ExplodeNearby() {

        for (int i = 0; i < m_Height; i++) {

            for (int j = 0; j < m_Width; j++) {

                if (IsBoardPositionValidAndContainTile(i, j)) {

                    if (m_CellMat[i, j].IsSelectedInFomation == false) {



                        if (m_CellMat[i, j].m_Tile.IsNutella()

                            || m_CellMat[i, j].m_Tile.IsJellySplash()

                             || m_CellMat[i, j].m_Tile.IsIceCube()

                              || m_CellMat[i, j].m_Tile.IsJam()

                                || m_CellMat[i, j].m_Tile.IsSpider()

                            ) {



                            // The trailing m_CellMat operand uses Unity's object-to-bool
                            // conversion, so the neighbouring Cell must be non-null and not
                            // destroyed.
                            if (IsBoardPositionValid(new BoardPosition(i - 1, j)) && m_CellMat[i - 1, j].IsSelectedInFomation == true && m_CellMat[i - 1, j]) {

                                m_CellMat[i, j].m_Tile.StartExplode(false, Vector3.zero, true);

                            }

                            else if (IsBoardPositionValid(new BoardPosition(i, j + 1)) && IsBoardPositionValidAndContainTile(i, j) && m_CellMat[i, j + 1].IsSelectedInFomation == true && m_CellMat[i, j + 1]) {

                                m_CellMat[i, j].m_Tile.StartExplode(false, Vector3.zero, true);

                            }

                            else if (IsBoardPositionValid(new BoardPosition(i + 1, j)) && IsBoardPositionValidAndContainTile(i, j) && m_CellMat[i + 1, j].IsSelectedInFomation == true && m_CellMat[i + 1, j]) {

                                m_CellMat[i, j].m_Tile.StartExplode(false, Vector3.zero, true);

                            }

                            else if (IsBoardPositionValid(new BoardPosition(i, j - 1)) && IsBoardPositionValidAndContainTile(i, j) && m_CellMat[i, j - 1].IsSelectedInFomation == true && m_CellMat[i, j - 1]) {

                                m_CellMat[i, j].m_Tile.StartExplode(false, Vector3.zero, true);

                            }

                        }

                    }



                }

            }

        }

    }



    /// <summary>
    /// Fills the four diagonal neighbours of pos with color tiles of the given color; di and dj
    /// pair up as (-1,-1), (-1,1), (1,-1) and (1,1). A neighbour is filled when it is on the board
    /// and is either empty or holds a tile that allows candy-bag replacement. The replaced tile is
    /// despawned 0.1 seconds later.
    /// </summary>
    public void BagSpawn(BoardPosition pos, int color) {

        int[] di = new int[] { -1, -1, 1, 1 };

        int[] dj = new int[] { -1, 1, -1, 1 };



        for (int i = 0; i < 4; i++) {

            BoardPosition bp = pos + new BoardPosition(di[i], dj[i]);

            if (IsBoardPositionValid(bp)) {

                Tile tile = m_CellMat[bp.row, bp.col].m_Tile;

                if (tile == null || tile.IsReplaceAbleByCandyBag()) {

                    if (tile != null) {

                        StartCoroutine(DeSpawnAfterSeconds(tile.gameObject, 0.1f));

                    }

                    GameObject go = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);

                    // New tiles start at the bag's own cell and get a route to their target cell,
                    // so they move out of the bag. The target cell's m_Tile is assigned at once,
                    // before the move finishes.
                    go.transform.position = m_CellMat[pos.row, pos.col].transform.position + new Vector3(0, 0, -0.5f);

                    go.GetComponent<Tile>().m_CellOwner = m_CellMat[bp.row, bp.col];

                    go.GetComponent<Tile>().SetTile(TileType.COLOR, color);

                    m_CellMat[bp.row, bp.col].m_Tile = go.GetComponent<Tile>();

                    go.GetComponent<Tile>().AddRoute(m_CellMat[bp.row, bp.col].transform.position + new Vector3(0, 0, -0.5f));

                    go.GetComponent<Tile>().StartMoveToOwner();

                }

            }

        }



    }





    /// <summary>
    /// Explodes every Cheshire tile whose m_Color is 0. If any exploded, it repeats RefillBoard and
    /// CheckMatchAndFill while m_Match is true. m_Match is set to true first, so at least one pass
    /// runs, and the loop ends only when one of those coroutines clears the flag.
    /// </summary>
    private IEnumerator CheckCheshireExplode() {

        bool found = false;

        for (int i = 0; i < m_Height; i++) {

            for (int j = 0; j < m_Width; j++) {

                if (!m_CellMat[i, j].IsEmpty()) {

                    if (m_CellMat[i, j].m_Tile.IsChesire()) {

                        if (m_CellMat[i, j].m_Tile.m_Color == 0) {

                            found = true;

                            m_CellMat[i, j].m_Tile.StartExplode(false, Vector3.zero + new Vector3(0, 7, 0), true);

                        }



                    }



                }



            }



        }

        if (found) {

            m_Match = true;

            while (m_Match) {



                yield return StartCoroutine(RefillBoard(true));

                yield return StartCoroutine(CheckMatchAndFill(null, null));





            }

        }

        yield return Yielders.EndOfFrame;

    }



    /// <summary>
    /// Frame-time countdown. When m_SuggestMoveTimer drops below 0, a hint is shown and the timer
    /// restarts at m_TimeToRepeatSuggest. For example, a value of 5 repeats the hint about every 5
    /// seconds while this keeps being called.
    /// </summary>
    void UpdateSuggestMove() {

        m_SuggestMoveTimer -= Time.deltaTime;

        if (m_SuggestMoveTimer < 0) {

            SuggestMove();

            m_SuggestMoveTimer = m_TimeToRepeatSuggest;

        }

    }

    /// <summary>
    /// Picks the swap to hint at; di and dj give the left, up, right and down neighbours. Formation
    /// flags are cleared first. The scan runs from the bottom row up and skips block cells. An
    /// adjacent pair that IsCombo wins immediately. Otherwise each pair is trial-swapped, the
    /// formations at both cells are measured, and the pair with the largest cell count is kept.
    /// </summary>
    void SuggestMove() {

        int[] di = new int[] { 0, -1, 0, 1 };

        int[] dj = new int[] { -1, 0, 1, 0 };

        int maxCount = -1;

        Cell bestA = null;

        Cell bestB = null;

        for (int i = 0; i < m_Height; i++) {

            for (int j = 0; j < m_Width; j++) {

                m_CellMat[i, j].IsSelectedInFomation = false;

            }

        }

        bool found = false;

        for (int i = m_Height - 1; i >= 0; i--) {

            for (int j = 0; j < m_Width; j++) {

                if (m_CellMat[i, j].m_Tile) {

                    if (!m_CellMat[i, j].IsBlock()) {

                        Cell c = m_CellMat[i, j];

                        for (int k = 0; k < 4; k++) {

                            int sum = 0;

                            BoardPosition bp = BoardPosition.GetBoardPosition(c.m_Pos.row + di[k], c.m_Pos.col + dj[k]);

                            if (IsBoardPositionValidAndContainTile(bp)) {

                                if (!m_CellMat[bp.row, bp.col].IsBlock()) {

                                    Cell b = m_CellMat[bp.row, bp.col];

                                    if (IsCombo(c.m_Tile, b.m_Tile)) {

                                        bestA = c;

                                        bestB = b;

                                        found = true;

                                        break;

                                    }

                                    else {



                                        bool rightMove = false;



                                        // SwapCellLogic is called again after measuring, and the
                                        // board is expected to be back as it was afterwards.
                                        // Dropping the second call would leave the board altered
                                        // just by computing a hint.
                                        SwapCellLogic(c, b);

                              



                                        Fomation fm = new Fomation();

                                        GetNoneSquareFormationFromCell(c.m_Pos.row, c.m_Pos.col, ref fm);

                                        if (fm.m_Valid) {

                                            sum += fm.m_CellList.Count;

                                            rightMove = true;

                                        }

                                        GetNoneSquareFormationFromCell(b.m_Pos.row, b.m_Pos.col, ref fm);



                                        if (fm.m_Valid) {

                                            sum += fm.m_CellList.Count;

                                            rightMove = true;

                                        }

                                        // The rightMove check keeps a swap that makes no formation from
                                        // winning. Without it, sum 0 would beat the starting
                                        // maxCount of -1. The strict ">" keeps the first best swap
                                        // found, and because the scan starts at the bottom row,
                                        // ties go to the lowest row. Example: a 3-cell line at c
                                        // and a 4-cell line at b give sum 7.
                                        if (sum > maxCount && rightMove) {

                                            maxCount = sum;

                                            bestA = c;

                                            bestB = b;





                                        }



                                        SwapCellLogic(c, b);

                              

             



                                    }

                                }

                            }

                            // The three found checks break out of the direction, column and row
                            // loops in turn, because break leaves only the innermost loop.
                            if (found) { break; }

                        }

                    }

                }

                if (found) { break; }

            }

            if (found) { break; }

        }

        // Uses Unity's object-to-bool conversion. When no pair qualifies, both cells stay null and
        // no hint plays.
        if (bestA && bestB) {

            PlaySuggestMoveAnimation(bestA, bestB);

        }



    }



    /// <summary>
    /// Stores the hint time in lastTimeSuggest and snaps both tiles to their cells at the tile z
    /// offset of -0.5. It then plays paired nudges toward each other. Rows grow downward, so when a
    /// has the larger row, a plays up and b plays down. For a same-row pair, the cell with the
    /// larger col plays left.
    /// </summary>
    void PlaySuggestMoveAnimation(Cell a, Cell b) {

            lastTimeSuggest = Time.time;



        a.m_Tile.transform.position = a.transform.position + new Vector3(0, 0, -0.5f);

        b.m_Tile.transform.position = b.transform.position + new Vector3(0, 0, -0.5f);

        if (a.m_Pos.row == b.m_Pos.row) {

            if (a.m_Pos.col > b.m_Pos.col) {

                a.m_Tile.PlayMissLeft();

                b.m_Tile.PlayMissRight();

            }

            else {

                a.m_Tile.PlayMissRight();

                b.m_Tile.PlayMissLeft();

            }

        }

        else {

            if (a.m_Pos.row > b.m_Pos.row) {

                a.m_Tile.PlayMissUp();

                b.m_Tile.PlayMissDown();

            }

            else {

                a.m_Tile.PlayMissDown();

                b.m_Tile.PlayMissUp();

            }

        }



    }



    /// <summary>
    /// Returns the occupied, non-block cells in the same bottom-to-top, left-to-right order that
    /// SuggestMove scans. Returns an empty list when there are none.
    /// </summary>
    private List<Cell> GetCellListWithTile() {

        List<Cell> listCell = new List<Cell>();

        for (int i = m_Height - 1; i >= 0; i--) {

            for (int j = 0; j < m_Width; j++) {

                if (m_CellMat[i, j].m_Tile) {

                    if (!m_CellMat[i, j].IsBlock()) {

                        listCell.Add(m_CellMat[i, j]);

                    }

                }

            }

        }

        return listCell;

    }



    /// <summary>
    /// Plays the selfie animation on every tile that matches both type and color. Any color greater
    /// than 5 skips the scan entirely.
    /// </summary>
    public void PlaySelfie(TileType type, int color) {

        if (color <= 5) {

            for (int i = 0; i < m_Height; i++) {

                for (int j = 0; j < m_Width; j++) {

                    if (!m_CellMat[i, j].IsEmpty()) {

                        if (m_CellMat[i, j].m_Tile.m_Type == type && m_CellMat[i, j].m_Tile.m_Color == color) {

                            m_CellMat[i, j].m_Tile.PlaySelfie();

                        }

                    }

                }

            }



        }



    }



    /// <summary>
    /// Acts only while the level has not ended, a mission manager exists, no fish are flying
    /// (m_FishFlying 0) and no rebuy prompt is pending. The mission manager fills endGame and
    /// isLose through ref. An end with m_ReBuy set, or with isLose true, goes straight to
    /// OnLevelEnded. Otherwise m_WaitingRebuy is set, which blocks further checks, and the rebuy
    /// prompt is shown.
    /// </summary>
    private void CheckEndGame() {

        if (!m_LevelEnded && GameManager.Instance.MissionMgrInstance != null) {

            if (m_FishFlying == 0) {

                if (!m_WaitingRebuy) {

                    bool endGame = false;

                    bool isLose = false;

                    GameManager.Instance.MissionMgrInstance.CheckEndGame(ref endGame, ref isLose);



                    if (endGame) {

                        if (m_ReBuy) {

                            OnLevelEnded(isLose, true);

                        }

                        else {

                            if (isLose) {

                                OnLevelEnded(isLose, true);

                            }

                            else {

                                m_WaitingRebuy = true;

                                GameManager.Instance.UIIngameInstance.AskForRebuy();

                            }

                        }

                    }

                }

            }

        }

    }



    /// <summary>
    /// Shows the testing dashboard and runs 100 autoplay games, reloading the level two frames
    /// after each one. The dashboard shows the run count and the min, max and integer average of
    /// moves. For example, 23, 30 and 31 moves give 84/3 = 28.
    /// </summary>
    IEnumerator PlayTesting() {



        m_TestingDashboard.gameObject.SetActive(true);

        yield return Yielders.EndOfFrame;

        int run = 0;

        // moveMin starts at 100, the most moves AutoplayUntilWin can report, so the first run
        // always replaces it.
        int moveMin = 100;

        int moveMax = 0;

        int scoreMin = 100000000;

        int scoreMax = 0;

        int moveSum = 0;

        int scoreSum = 0;

        while (run < 100) {

            TestResult tr = new TestResult();

            yield return StartCoroutine(AutoplayUntilWin(tr));

            yield return Yielders.EndOfFrame;

            yield return Yielders.EndOfFrame;

       

            ResetLevel();

            run++;

            moveMin = Mathf.Min(moveMin, tr.moves);

            moveMax = Mathf.Max(moveMax, tr.moves);

            scoreMin = Mathf.Min(scoreMin, tr.score);

            scoreMax = Mathf.Max(scoreMax, tr.score);

            moveSum += tr.moves;

            scoreSum += tr.score;



            string s = "RUN: "+run + "\r\nMoves min: " + moveMin + "\r\nMoves max: " + moveMax + "\r\nMoves average: " + (moveSum / run) + "\r\n";

            m_TestingDashboard.SetText(s);

        }



    }



    /// <summary>
    /// Reloads the level held in Refrigerator.Instance.LevelToPlay through LoadLevel.
    /// </summary>
    public void ResetLevel() {

        LoadLevel(Refrigerator.Instance.LevelToPlay);

    }



    /// <summary>
    /// Plays up to 100 moves. Each move chooses a swap like SuggestMove, except that block cells
    /// are not skipped and pairs are ranked by mission formation score. The chosen swap is
    /// performed with SwapCell, which this coroutine waits for. It stops early once the mission is
    /// complete. result.moves receives the move count, which includes moves where no swap was
    /// found.
    /// </summary>
    IEnumerator AutoplayUntilWin(TestResult result) {

        int[] di = new int[] { 0, -1, 0, 1 };

        int[] dj = new int[] { -1, 0, 1, 0 };



        int move = 0;



        while (move < 100) {

            move++;

            Cell saveA = null;

            Cell saveB = null;

            for (int i = 0; i < m_Height; i++) {

                for (int j = 0; j < m_Width; j++) {

                    m_CellMat[i, j].IsSelectedInFomation = false;

                }

            }



            bool done = false;

            int best = -1;



            for (int i = m_Height - 1; i >= 0; i--) {

                for (int j = 0; j < m_Width; j++) {



                    if (m_CellMat[i, j].m_Tile) {



                        Cell a = m_CellMat[i, j];



                        for (int k = 0; k < 4; k++) {

                            int sum = 0;

                            BoardPosition bp = BoardPosition.GetBoardPosition(a.m_Pos.row + di[k], a.m_Pos.col + dj[k]);



                            if (IsBoardPositionValidAndContainTile(bp)) {

                                Cell b = m_CellMat[bp.row, bp.col];

                                if (IsCombo(a.m_Tile, b.m_Tile)) {

                                    saveA = a;

                                    saveB = b;

                                    done = true;

                                    break;

                                }

                                else {

                                    SwapCellLogic(a, b);



                                    Fomation fm = new Fomation();

                                    GetNoneSquareFormationFromCell(a.m_Pos.row, a.m_Pos.col, ref fm);

                                    bool valid = false;

                                    if (fm.m_Valid) {

                                        sum += GetFormationScore(fm);

                                        valid = true;

                                    }



                                    GetNoneSquareFormationFromCell(b.m_Pos.row, b.m_Pos.col, ref fm);

                                    if (fm.m_Valid) {

                                        sum+= GetFormationScore(fm);

                                        valid = true;



                                    }



                                    // Here sum comes from GetFormationScore, not cell counts, and
                                    // valid plays the role that rightMove has in SuggestMove. The
                                    // strict > keeps the first best pair, and the bottom-up scan
                                    // means that pair is the lowest one.
                                    if (sum > best&& valid) {



                                        best = sum;

                                        saveA = a;

                                        saveB = b;

                                    }



                                    SwapCellLogic(a, b);

                                }

                            }

                        }





                        if (done) break;



                    }



                }



                if (done) break;



            }



            // When no pair scored, saveA stays null and the move passes without a swap but still
            // counts toward the limit.
            if (saveA && saveB) {

                yield return StartCoroutine(SwapCell(saveA, saveB));



            }

            if (GameManager.Instance.MissionMgrInstance.IsMissionComplete()) {

                result.moves = move;

                break;

            }

        }



        result.moves = move;



    }



    /// <summary>
    /// Calls CheshireCountdown on every Cheshire tile on the board, going row by row.
    /// </summary>
    void CheshireCountDownTest() {

        for (int i = 0; i < m_Height; i++) {

            for (int j = 0; j < m_Width; j++) {

                if (!m_CellMat[i, j].IsEmpty()) {

                    if (m_CellMat[i, j].m_Tile.IsChesire()) {

                        m_CellMat[i, j].m_Tile.CheshireCountdown();

                    }



                }



            }



        }



    }



    /// <summary>
    /// Formation scoring is delegated entirely to the mission manager.
    /// </summary>
    int GetFormationScore(Fomation fm) {

        return GameManager.Instance.MissionMgrInstance.GetFomationScore(fm);



    }



    /// <summary>
    /// Counts formation cells that cover an ice cell inside some fish's area, which spans m_Height
    /// by m_Width from its Position. Each ice cell adds 1 for every formation entry with the same
    /// row and col, so duplicate entries count again. For example, a 2x2 fish with 3 ice cells, 2
    /// of them in the formation, scores 2.
    /// </summary>
    public int GetFishScore(Fomation fm) {



        int count = 0;

        for (int i = 0; i < m_FishList.Count; i++) {

            Fish f = m_FishList[i];

            for (int j = 0; j < f.m_Height; j++) {

                for (int k = 0; k < f.m_Width; k++) {

                    if (m_CellMat[j + f.Position.row, k + f.Position.col].IsIce()) {

                        for (int p = 0; p < fm.m_CellList.Count; p++) {

                            if (fm.m_CellList[p].row == j + f.Position.row) {

                                if (fm.m_CellList[p].col == k + f.Position.col) {

                                    

                                    count++;



                                }

                            }

                        }

                    }



                }



            }



        }



        return count;

    }

}
