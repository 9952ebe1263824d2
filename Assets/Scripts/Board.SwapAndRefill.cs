/*
 * Runs one player move from the swap to a settled board. SwapCell animates two tiles trading cells
 * and then either runs a plain match check or a combo. If nothing matched, it swaps the tiles
 * back; otherwise it repeats refill and match checks until no match remains. After that it runs
 * conveyor movement, jam spawning, the Cheshire and random-cell steps, and reshuffles while no
 * good move exists and moves remain. RefillBoard builds a waypoint route for each tile, round by
 * round, so that falling tiles, leaving fairies, exiting Cheshire tiles and new spawns animate
 * together, and then launches butterflies at color tiles. ConvayorMove shifts tiles and cell types
 * along the conveyor path, and ShuffleBoard redeals shuffleable tiles, first forcing one pattern
 * that is a single swap away from three in a row.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class Board : MonoBehaviour
{
    IEnumerator SwapCell(Cell a, Cell b)
    {
        // Holds the swap until at least half a second has passed since lastTimeSuggest, checking
        // once per frame.
        while(Time.time - lastTimeSuggest < 0.5f) 
            yield return Yielders.EndOfFrame;
        
        SoundManager.Instance.PlaySwapCandy();
        BeginMove();

        // Per-move flags and the move score are cleared here, so the jam check and the cheering
        // threshold further down read only this move's results.
        m_bSpiderHit = false;
        m_MoveScore = 0;
        IsJamExploded = false;
        GameManager.Instance.MissionMgrInstance.OnTileMoved();

        // Blocks input for the whole cascade, conveyor and shuffle sequence; it is set back to
        // true only near the end of this coroutine.
        m_CanMove = false;

        m_MoveCellA = a;
        m_MoveCellB = b;

        Tile tileA = a.m_Tile;
        Tile tileB = b.m_Tile;

        // Both tiles are snapped onto their cells at z -0.5, in front of the cells, so each lerp
        // starts and ends on exact cell positions.
        tileA.transform.position = a.transform.position + new Vector3(0, 0, -0.5f);
        tileB.transform.position = b.transform.position + new Vector3(0, 0, -0.5f);

        Vector3 startA = tileA.transform.position;
        Vector3 targetA = tileB.transform.position;

        Vector3 startB = tileB.transform.position;
        Vector3 targetB = tileA.transform.position;

        float time = 0;
        while(time < 1f) 
        {
            // Playtest adds 1 per frame, so the animation finishes in one frame; otherwise the
            // speed of 8 per second gives about 1/8 s, roughly 8 frames at 60 fps.
            if(IsPlaytest)
                time = time + 1f;
            else
                time = time + Time.deltaTime * 8;
            
            tileA.transform.position = Vector3.Lerp(startA, targetA, time);
            tileB.transform.position = Vector3.Lerp(startB, targetB, time);

            yield return Yielders.EndOfFrame;
        }

        // Ownership is swapped in both directions, cell to tile and tile to cell, only after the
        // animation has finished, which keeps the two links consistent.
        a.m_Tile = tileB;
        tileB.m_CellOwner = a;

        b.m_Tile = tileA;
        tileA.m_CellOwner = b;

        // The countdown step is skipped while Cheshire mode is active.
        if(!GameManager.Instance.MissionMgrInstance.IsInChesireMode())
            yield return StartCoroutine(CheshireCountDown());

        bool combo = false;

        // A normal match check is used when at least one tile is a plain color and neither tile is
        // a bomb; any other pair, such as two specials or anything with a bomb, goes to ComboMove
        // and is treated as a match.
        if((tileA.IsColor() || tileB.IsColor()) && !tileA.IsBomb() && !tileB.IsBomb())
        {
            yield return StartCoroutine(CheckMatchAndFill(a, b));
        }
        else
        {
            m_Match = true;
            combo = true;
            yield return StartCoroutine(ComboMove(a, b));
        }

        // With no match and no combo, the two tiles are animated back and ownership is restored,
        // so no cascade, score or end-game check happens for this move.
        if(!m_Match && !combo)
        {
            // Re-read from the cells, because after the first swap each cell holds the other's
            // tile.
            tileA = a.m_Tile;
            tileB = b.m_Tile;

            startA = tileA.transform.position;
            targetA = tileB.transform.position;

            startB = tileB.transform.position;
            targetB = tileA.transform.position;

            time = 0;
            while (time < 1f)
            {
                if (IsPlaytest)
                    time = time + 1f;
                else
                    time = time + Time.deltaTime * 8;
                
                tileA.transform.position = Vector3.Lerp(startA, targetA, time);
                tileB.transform.position = Vector3.Lerp(startB, targetB, time);

                yield return Yielders.EndOfFrame;
            }

            a.m_Tile = tileB;
            tileB.m_CellOwner = a;

            b.m_Tile = tileA;
            tileA.m_CellOwner = b;
        }
        else
        {
            // Each cascade pass adds 5 to the move score, refills, and rechecks the whole board by
            // passing null cells; the loop stops once CheckMatchAndFill leaves m_Match false.
            while (m_Match)
            {
                AddMoveScore(5);
                yield return StartCoroutine(RefillBoard(true));
                yield return StartCoroutine(CheckMatchAndFill(null, null));
            }

            // The 5 added per cascade pass counts toward this threshold, so four passes alone
            // reach 20.
            if (m_MoveScore >= 20)
            {
                StartCoroutine(ShowCheeringText());
            }

            // The end-game check is skipped in playtest and while m_LevelStarted is false.
            if(!IsPlaytest)
            {
                if (m_LevelStarted == true)
                    CheckEndGame();
            }
        }
        
        
        // The conveyor, jam, Cheshire and random-cell steps run after every swap, including one
        // that was swapped back.
        yield return StartCoroutine(ConvayorMove());

        // A jam is spawned only when no jam exploded and no spider was hit during this move; both
        // flags were cleared at the start.
        if (!IsJamExploded && !m_bSpiderHit)
        {
            yield return SpawnJamIfNeeded();
        }

        yield return StartCoroutine(CheckCheshireExplode());
        yield return StartCoroutine(RandomCellExecute());
        yield return StartCoroutine(MatchEndFill());

        
        // Reshuffles repeat as long as no good move exists and moves remain, and each shuffle is
        // followed by MatchEndFill to resolve whatever the new layout produced.
        while (!IsThereGoodMove() && GameManager.Instance.MissionMgrInstance.IsMovesLeft())
        {
            yield return StartCoroutine(ShuffleBoard());
            yield return StartCoroutine(MatchEndFill());
        }

        // Input is re-enabled and the suggestion timer restarts from m_TimeToSuggest.
        m_CanMove = true;
        m_SuggestMoveTimer = m_TimeToSuggest;
        // m_Move counts completed moves, so the tutorial appears only after the first move on
        // level 4.
        m_Move++;
        if(m_Move == 1 && m_CurrentLevel == 4)
        {
            GameManager.Instance.UIIngameInstance.ShowTutorial43();
        }

        EndMove();
    }

    /// <summary>
    /// Fills empty cells by simulating gravity in rounds. Each round, fairies on save zones leave,
    /// Cheshire tiles at the bottom exit, tiles drop straight down, tiles slide diagonally, and
    /// spawners create new tiles. Every tile touched in any round gets exactly one waypoint per
    /// round from then on, so all routes line up step by step. Rounds stop when one finds nothing
    /// to move, and only then are the routes played.
    /// </summary>
    IEnumerator RefillBoard(bool wait)
    {
        // m_IsRefilling stays true until every route and butterfly has reported completion at the
        // end.
        m_IsRefilling = true;
        if (IsPlaytest)
            yield return Yielders.EndOfFrame;
        else
            yield return Yielders.Get(0.3f);

        // tileList and routedThisRound are parallel lists: routedThisRound[ii] marks whether
        // tileList[ii] got a waypoint in the current round.
        List<int> padCount = new List<int>() { };
        // Butterfly objects spawned from removed butterfly tiles; they are launched once the tile
        // routes have started.
        List<GameObject> listBF = new List<GameObject>() { };
        List<Tile> tileList = new List<Tile>() { };
        List<bool> routedThisRound = new List<bool>() { };
        List<Tile> freedFairies = new List<Tile>() { };

        // Holds one entry per column; it is read when a new tile is placed above its spawner.
        for(int i = 0; i < m_Width; i++)
            padCount.Add(0);

        RoutineWaiter rw = new RoutineWaiter();
        for(int i = 0; i < m_Height; i++)
        {
            for(int j = 0; j < m_Width; j++)
            {
                // Each butterfly tile is detached from its cell and replaced by a free-flying
                // pooled ButterFly at z -6, so the emptied cell takes part in the refill rounds
                // below.
                if (m_CellMat[i, j].IsEmpty() == false && m_CellMat[i, j].m_Tile.IsButterFly())
                {
                    Tile tile = m_CellMat[i, j].m_Tile;
                    tile.m_CellOwner.m_Tile = null;
                    tile.m_CellOwner = null;

                    Vector3 pos = tile.transform.position;
                    pos.z = -6;

                    GameObject go = SimplePool.Spawn("ButterFly", pos, Quaternion.Euler(0f, 270f, 180f));
                    listBF.Add(go);

                    SimplePool.Despawn(tile.gameObject);
                    // The quest notification is sent only when a ProfileManager instance exists.
                    if (ProfileManager.Instance)
                    {
                        ProfileManager.Instance.questManager.OnButterFlyCollected();
                    }                    
                }
            }
        }

        // Non-playtest routes start staggered by step, so the tiles in tileList begin moving 0.01
        // s apart.
        float delay = 0;
        float step = 0.01f;

        RoutineWaiter rw1 = new RoutineWaiter();

        // round counts completed rounds. A tile first touched in round n gets n padding waypoints
        // at its current position, so its k-th waypoint plays together with every other tile's
        // k-th; a tile first moved in round 2 gets two copies of its position and then its real
        // move.
        int round = 0;

        bool found = true;
        while(found)
        {
            // moved marks cells filled this round, so no destination receives two tiles in one
            // round. Its fixed 9 by 9 size means rows and columns must stay below 9.
            bool[,] moved = new bool[9, 9];
            for (int i = 0; i < 9; i++)
                for (int j = 0; j < 9; j++)
                    moved[i, j] = false;        

            found = false;

            // Every flag is reset each round; any tile still false at the end of the round gets a
            // hold waypoint.
            for(int i = 0; i < routedThisRound.Count; i++)
                routedThisRound[i] = false;

            for(int i = 0; i < m_Height; i++)
            {
                for(int j = 0; j < m_Width; j++)
                {
                    // A fairy on a save-zone cell is detached and routed to a point 0.15 below its
                    // cell's centre, which frees the cell for refill in this same round.
                    if(m_CellMat[i, j].IsEmpty() == false && m_CellMat[i, j].m_Tile.IsFairy())
                    {
                        for(int k = 0; k < m_SaveZoneList.Count; k++)
                        {
                            if(m_SaveZoneList[k].Position == m_CellMat[i, j].m_Pos)
                            {
                                Tile tile = m_CellMat[i, j].m_Tile;
                                freedFairies.Add(m_CellMat[i, j].m_Tile);
                                m_CellMat[i, j].m_Tile.m_CellOwner = null;
                                m_CellMat[i, j].m_Tile = null;
                                tile.AddRoute(m_CellMat[i, j].transform.position + new Vector3(0, -0.15f, -0.5f), false);
 
                                bool tileFound = false;
 
                                // Each branch shares this lookup: a tile already in tileList is
                                // flagged as routed this round, while a new one is appended and
                                // padded with round waypoints.
                                for (int ii = 0; ii < tileList.Count; ii++)
                                {
                                    if (tileList[ii] == tile)
                                    {
                                        routedThisRound[ii] = true;
                                        tileFound = true;
                                        break;
                                    }
                                }

                                if (tileFound == false)
                                {
                                    tileList.Add(tile);
                                    routedThisRound.Add(true);

                                    for (int ii = 0; ii < round; ii++)
                                        tile.AddRoute(tile.transform.position, false);
                                }

                                found = true;
                            }
                        }
                    }
                }
            }

            // Cheshire exits and straight drops repeat until a full scan moves nothing, so chains
            // of falls that open up within the round are picked up.
            bool haveNewMoveDown = true;
            while (haveNewMoveDown)
            {
                haveNewMoveDown = false;
                for(int i = 0; i < m_Height; i++)
                {
                    for(int j = 0; j < m_Width; j++)
                    {
                        // A Cheshire tile leaves the board when its cell has no Down neighbour and
                        // IsThereAnyCellDown reports none; it is routed one cell size below its
                        // cell, and its source cell must not have been filled this round.
                        if (m_CellMat[i, j].IsEmpty() == false && m_CellMat[i, j].m_Tile.IsChesire() && !moved[i, j]
                              && m_CellMat[i, j].Down == null && !IsThereAnyCellDown(i, j))
                        {
                            Tile tile = m_CellMat[i, j].m_Tile;
                            tile.m_CellOwner.m_Tile = null;
                            tile.m_CellOwner = null;

                            tile.AddRoute(m_CellMat[i, j].transform.position + new Vector3(0, -m_CellSize, -0.5f), false);

                            bool tileFound = false;

                            for (int ii = 0; ii < tileList.Count; ii++)
                            {
                                if (tileList[ii] == tile)
                                {
                                    routedThisRound[ii] = true;
                                    tileFound = true;
                                    break;
                                }
                            }

                            if (tileFound == false)
                            {
                                tileList.Add(tile);
                                routedThisRound.Add(true);

                                for (int ii = 0; ii < round; ii++)
                                    tile.AddRoute(tile.transform.position, false);
                            }

                            found = true;

                            haveNewMoveDown = true;                            
                        }
                    }
                }

                // Scanning bottom-up lets a whole column step down in one pass: the lower tile
                // vacates its cell before the tile above checks it. Only the destination is
                // checked against moved.
                for(int i = m_Height - 1; i >= 0; i--)
                {
                    delay = 0;
                    for(int j = 0; j < m_Width; j++)
                    {
                        Cell d = m_CellMat[i, j].Down;

                        // A drop needs a tile in a non-block source, plus a Down cell that is not
                        // a block, is empty, and was not filled earlier in this round.
                        if (m_CellMat[i, j].IsEmpty() == false && !m_CellMat[i, j].IsBlock() && d != null && !moved[d.m_Pos.row, d.m_Pos.col] &&
                            d != null && !d.IsBlock() && d.m_Tile == null)
                        {
                            Tile tile = m_CellMat[i, j].m_Tile;
                            m_CellMat[i, j].m_Tile = null;
                            tile.m_CellOwner = d;
                            d.m_Tile = tile;

                            bool tileFound = false;

                            for (int ii = 0; ii < tileList.Count; ii++)
                            {
                                if (tileList[ii] == tile)
                                {
                                    routedThisRound[ii] = true;
                                    tileFound = true;
                                    break;
                                }
                            }

                            if (tileFound == false)
                            {
                                tileList.Add(tile);
                                routedThisRound.Add(true);

                                for (int ii = 0; ii < round; ii++)
                                    tile.AddRoute(tile.transform.position, false);
                            }

                            // The second AddRoute argument is true only when Down leads into a
                            // different column.
                            if (d.m_Pos.col != j)
                                tile.AddRoute(d.transform.position + new Vector3(0, 0, -0.5f), true);
                            else
                                tile.AddRoute(d.transform.position + new Vector3(0, 0, -0.5f), false);

                            found = true;

                            // Marking the destination stops another tile from landing there during
                            // this round.
                            moved[d.m_Pos.row, d.m_Pos.col] = true;
                            haveNewMoveDown = true;
                        }
                    }
                }
            }

            // Diagonal slides run after straight drops have stopped and skip the bottom row, which
            // has no row below. The source cell must not have been filled this round, left is
            // tried before right, and IsBlockAbove must report true for the target cell.
            for (int i = 0; i < m_Height - 1; i++)
            {
                for(int j = 0; j < m_Width; j++)
                {
                    if(m_CellMat[i, j].IsEmpty() == false && !m_CellMat[i, j].IsBlock() && !moved[i, j])
                    {
                        Cell dl = m_CellMat[i, j].DownLeft;
                        Cell dr = m_CellMat[i, j].DownRight;

                        // j > 0 keeps the m_CellMat[i + 1, j - 1] index in range; the tile is
                        // written through m_CellMat at that index.
                        if(j > 0 && dl && !dl.IsBlock() && dl.m_Tile == null && IsBlockAbove(i + 1, j - 1))
                        {
                            Tile tile = m_CellMat[i, j].m_Tile;
                            m_CellMat[i, j].m_Tile = null;
                            tile.m_CellOwner = m_CellMat[i + 1, j - 1];
                            m_CellMat[i + 1, j - 1].m_Tile = tile;

                            bool tileFound = false;

                            for(int ii = 0; ii < tileList.Count; ii++)
                            {
                                if(tileList[ii] == tile)
                                {
                                    routedThisRound[ii] = true;
                                    tileFound = true;
                                    break;
                                }
                            }

                            if(tileFound == false)
                            {
                                tileList.Add(tile);
                                routedThisRound.Add(true);

                                for(int ii = 0; ii < round; ii++)
                                    tile.AddRoute(tile.transform.position, false);
                            } 

                            tile.AddRoute(m_CellMat[i + 1, j - 1].transform.position + new Vector3(0, 0, -0.5f), false);

                            found = true;

                            moved[i + 1, j - 1] = true;
                        }
                        else if(j < m_Width - 1 && dr && !dr.IsBlock() && dr.m_Tile == null && IsBlockAbove(i + 1, j + 1))
                        {
                            Tile tile = m_CellMat[i, j].m_Tile;
                            m_CellMat[i, j].m_Tile = null;
                            tile.m_CellOwner = m_CellMat[i + 1, j + 1];
                            m_CellMat[i + 1, j + 1].m_Tile = tile;

                            bool tileFound = false;

                            for(int ii = 0; ii < tileList.Count; ii++)
                            {
                                if(tileList[ii] == tile)
                                {
                                    routedThisRound[ii] = true;
                                    tileFound = true;
                                    break;
                                }
                            }

                            if(tileFound == false)
                            {
                                tileList.Add(tile);
                                routedThisRound.Add(true);

                                for(int ii = 0; ii < round; ii++)
                                    tile.AddRoute(tile.transform.position, false);
                            } 

                            tile.AddRoute(m_CellMat[i + 1, j + 1].transform.position + new Vector3(0, 0, -0.5f), false);

                            found = true;

                            moved[i + 1, j + 1] = true;
                        }
                    }
                }
            }

            int spawnCount = 0;
            for(int k = 0; k < m_SpawnerList.Count; k++)
            {
                int i = m_SpawnerList[k].Position.row;
                int j = m_SpawnerList[k].Position.col;
                // A spawner creates a tile only when its cell type is not EMPTY and the cell holds
                // no tile. GetRandomTile chooses the type when there is no drop rule; otherwise
                // the rule chooses it using the spawner's ID.
                if(m_CellMat[i, j].cellType != CellType.EMPTY && m_CellMat[i, j].m_Tile == null)
                {
                    TileType type = TileType.COLOR;
                    int color = 0;

                    if (m_DropRule == null)
                    {
                        GetRandomTile(ref type, ref color);
                    }
                    else
                    {
                        GetDropTileByRule(ref type, ref color, m_SpawnerList[k].ID);
                    }

                    GameObject tile = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);
                    // A new tile starts (padCount[j] + 1) cell heights above its spawner, which
                    // is one cell above when the count is 0.
                    tile.transform.position = m_CellMat[i, j].transform.position + new Vector3(0, 0, -0.5f) + new Vector3(0, m_CellSize * (padCount[j] + 1), 0);
                    // Ownership goes to the spawner cell immediately, so later rounds see it
                    // filled and can drop this tile further down.
                    tile.GetComponent<Tile>().m_CellOwner = m_CellMat[i, j];
                    tile.GetComponent<Tile>().SetTile(type, color);
                    m_CellMat[i, j].m_Tile = tile.GetComponent<Tile>();

                    bool tileFound = false;

                    for (int ii = 0; ii < tileList.Count; ii++)
                    {
                        if (tileList[ii] == tile)
                        {
                            routedThisRound[ii] = true;
                            tileFound = true;
                            break;
                        }
                    }

                    // A fresh tile is appended and padded with round copies of its start position
                    // above the spawner, so it waits there until the earlier rounds have played.
                    if (tileFound == false)
                    {
                        tileList.Add(tile.GetComponent<Tile>());
                        routedThisRound.Add(true);

                        for (int ii = 0; ii < round; ii++)
                            tile.GetComponent<Tile>().AddRoute(tile.transform.position, false);
                    }

                    // The tile's move for this round is onto its spawner cell, at the usual z of
                    // -0.5.
                    tile.GetComponent<Tile>().AddRoute(m_CellMat[i, j].transform.position + new Vector3(0f, 0f, -0.5f), false);

                    // After every fifth spawn the coroutine yields a frame, so a round with 12
                    // spawns spans two extra frames.
                    spawnCount++;

                    if (spawnCount >= 5)
                    {
                        spawnCount = 0;
                        yield return Yielders.EndOfFrame;
                    }

                    found = true;
                }
            }   

            // A tile untouched this round repeats its last waypoint, which keeps every route the
            // same length as the number of rounds; a tile that moved in round 0 and idled in round
            // 1 holds its round-0 target twice.
            for(int i = 0; i < routedThisRound.Count; i++)
            {
                if(routedThisRound[i] == false)
                {
                    tileList[i].AddRoute(tileList[i].GetLastRoute(), false);
                }
            }

            round++;
            // Rounds continue while any step found work, with a frame yielded after each round.
            yield return Yielders.EndOfFrame;
        }

        // Routes play only after every round is built. Outside playtest the delays grow as 0.01,
        // 0.02, 0.03 in tileList order, and each tile registers one task with rw1.
        for(int i = 0; i < tileList.Count; i++)
        {
            if (IsPlaytest)
                tileList[i].StartMoveToOwner(delay, rw1.OnTaskComplete);
            else
                tileList[i].StartMoveToOwner(delay += step, rw1.OnTaskComplete);
            rw1.AddTask();
        }

        // The first pass of targets takes color tiles that are not moving; each pick is random and
        // is removed from the list, so no tile receives two butterflies.
        List<Tile> targetTileList = new List<Tile>() { };
        for(int i = 0; i < m_Height; i++)
        {
            for(int j = 0; j < m_Width; j++)
            {
                if (!m_CellMat[i, j].IsEmpty() && !m_CellMat[i, j].m_Tile.IsMoving && m_CellMat[i, j].m_Tile.IsColor())
                {
                    targetTileList.Add(m_CellMat[i, j].m_Tile);
                }
            }
        }

        while (listBF.Count > 0 && targetTileList.Count > 0)
        {
            int idx = UnityEngine.Random.Range(0, targetTileList.Count);
            Tile target = targetTileList[idx];
            targetTileList.RemoveAt(idx);

            SoundManager.Instance.PlayButterFlyStart();
            // The butterfly aims at a point 1 unit in front of the target's cell, carries
            // TileType.HORIZONAL, and reports to rw1 when done.
            listBF[0].GetComponent<ButterFly>().SetTarget(target, target.m_CellOwner.transform.position + new Vector3(0, 0, -1), TileType.HORIZONAL, rw1.OnTaskComplete);
            listBF[0].GetComponent<ButterFly>().StartFly();
            listBF.RemoveAt(0);
            rw1.AddTask();
        }

        // Butterflies left over when the first list runs out pick from every color tile, including
        // moving ones.
        if (listBF.Count > 0)
        {
            targetTileList.Clear();
            for (int i = 0; i < m_Height; i++)
            {
                for (int j = 0; j < m_Width; j++)
                {
                    if (!m_CellMat[i, j].IsEmpty() && m_CellMat[i, j].m_Tile.IsColor())
                    {
                        targetTileList.Add(m_CellMat[i, j].m_Tile);
                    }
                }
            }
            while (listBF.Count > 0 && targetTileList.Count > 0)
            {
                int idx = UnityEngine.Random.Range(0, targetTileList.Count);
                Tile target = targetTileList[idx];
                targetTileList.RemoveAt(idx);

                SoundManager.Instance.PlayButterFlyStart();
                listBF[0].GetComponent<ButterFly>().SetTarget(target, target.m_CellOwner.transform.position + new Vector3(0, 0, -1), TileType.HORIZONAL, rw1.OnTaskComplete);
                listBF[0].GetComponent<ButterFly>().StartFly();
                listBF.RemoveAt(0);
                rw1.AddTask();
            }
        }

        // m_IsRefilling is cleared only after rw1 and then rw report that all their tasks are
        // finished.
        yield return StartCoroutine(WaitForAllFinish(rw1));
        yield return StartCoroutine(WaitForAllFinish(rw));
        m_IsRefilling = false;
        yield return null;
    }

    /// <summary>
    /// Moves each conveyor tile to the cell its m_Next index points at and gives each conveyor cell
    /// the type of the cell its m_Prev index points at. Both indices select an offset from the
    /// dx/dy tables. Tile ownership in the cells is rewritten only after the move animation.
    /// </summary>
    IEnumerator ConvayorMove()
    {
        List<Cell> sourceCells = new List<Cell>();
        List<Tile> movedTiles = new List<Tile>();

        // Direction table: index 0 is no offset, 1 is column -1, 2 is row -1, 3 is column +1, 4 is
        // row +1. For example, m_Next of 3 moves a tile from (2,4) to (2,5).
        int[] dx = new int[] { 0, 0, -1, 0, 1 };
        int[] dy = new int[] { 0, -1, 0, 1, 0 };

        List<CellType> newTypes = new List<CellType>() { };

        bool move = false;

        for(int i = 0; i < m_ConvayorList.Count; i++)
        {
            int r = m_ConvayorList[i].Position.row;
            int c = m_ConvayorList[i].Position.col;
            int prev = m_ConvayorList[i].m_Prev;
            int next = m_ConvayorList[i].m_Next;

            // Each tile is retargeted and starts moving at once with no delay. Cell m_Tile links
            // stay unchanged here, so later entries still see each cell's original occupant.
            if(!m_CellMat[r, c].IsEmpty())
            {
                Tile tile = m_CellMat[r, c].m_Tile;
                tile.m_CellOwner = m_CellMat[r + dx[next], c + dy[next]];
                tile.AddRoute(m_CellMat[r + dx[next], c + dy[next]].transform.position + new Vector3(0, 0, -0.5f), false);
                tile.StartMoveToOwner(0f, null);
                movedTiles.Add(tile);

                sourceCells.Add(m_CellMat[r, c]);

                move = true;
            }

            // Types are read from the previous cells before any SetCell call runs, so each
            // conveyor cell takes its predecessor's original type, even around a closed loop.
            newTypes.Add(m_CellMat[r + dx[prev], c + dy[prev]].cellType);
        }

        for(int i = 0; i < m_ConvayorList.Count; i++)
        {
            int r = m_ConvayorList[i].Position.row;
            int c = m_ConvayorList[i].Position.col;

            m_CellMat[r, c].SetCell(newTypes[i]);
        }

        if(move)
        {
            // After 0.3 s and a frame, all source cells are cleared first and then each moved tile
            // is written into its new owner. Doing it the other way round would erase a tile that
            // arrived in a cell that was also a source.
            yield return Yielders.Get(0.3f);
            yield return Yielders.EndOfFrame;

            for(int i = 0; i < sourceCells.Count; i++)
                sourceCells[i].m_Tile = null;

            for(int i = 0; i < movedTiles.Count; i++)
                movedTiles[i].m_CellOwner.m_Tile = movedTiles[i];

            // MatchEndFill runs only when at least one tile actually moved.
            yield return StartCoroutine(MatchEndFill());
        }
    }

    /// <summary>
    /// Advances the countdown on every Cheshire tile on the board, then yields a single frame.
    /// </summary>
    IEnumerator CheshireCountDown()
    {
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                if (m_CellMat[i, j].IsEmpty() == false && m_CellMat[i, j].m_Tile.IsChesire())
                {
                    m_CellMat[i, j].m_Tile.CheshireCountdown();
                }
            }
        }

        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Linear search by position only. Out-of-range coordinates such as row -1 just return false,
    /// which the shuffle relies on at the board edges.
    /// </summary>
    bool IsCellInList(List<Cell> l, int row, int col)
    {
        for(int a = 0; a < l.Count; a++)
        {
            if (l[a].m_Pos.row == row && l[a].m_Pos.col == col)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Lifts every tile from shuffleable cells, tries to find three cells one swap away from a line
    /// and fills them with one color, deals the remaining tiles at random, then animates all lifted
    /// tiles flying to Vector3.zero and back to their new cells. Ownership is final before any
    /// animation starts.
    /// </summary>
    IEnumerator ShuffleBoard()
    {
        List<Cell> saveList = new List<Cell>();

        List<Cell> lp = new List<Cell>() { }; //not empty cell   
        List<Tile> lt = new List<Tile>() { }; //not empty tile
        List<Tile> saveTiles = new List<Tile>() { };

        m_Scrabler.SetActive(true);
        SoundManager.Instance.PlayNoMove();

        yield return Yielders.Get(0.5f);

        for(int i = 0; i < m_Height; i++)
        {
            for(int j = 0; j < m_Width; j++)
            {
                // lp and lt are filled in step, so both lists have the same length and each
                // shuffleable cell is emptied.
                if(m_CellMat[i, j].IsAbleToShuffle())
                {
                    lp.Add(m_CellMat[i, j]);
                    lt.Add(m_CellMat[i, j].m_Tile);
                    m_CellMat[i, j].m_Tile.m_CellOwner = null;
                    m_CellMat[i, j].m_Tile = null;
                }
            }
        }

        bool found = false;

        // Cells are visited in random order by sorting indices on random keys, so the forced
        // pattern appears in a different place on each shuffle.
        System.Random r = new System.Random();
        foreach(int i in Enumerable.Range(0, lp.Count).OrderBy(x => r.Next()))
        {
            int row = lp[i].m_Pos.row;
            int col = lp[i].m_Pos.col;
            // Vertical case: shuffleable cells sit above and below. A side neighbour at row + k,
            // column col - 1 (then col + 1) is looked for. The saved cells are the column trio
            // minus the one at row + k, plus that neighbour, which is one swap from a vertical
            // three. For k = 0 the saved cells are (row-1,col), (row+1,col) and (row,col-1).
            if(IsCellInList(lp, row - 1, col) && IsCellInList(lp, row + 1, col))
            {
                for(int k = -1; k <= 1; k++)
                {
                    if(IsCellInList(lp, row + k, col - 1))
                    {
                        if(k != 0)
                            saveList.Add(m_CellMat[row, col]);

                        if(k != -1)
                            saveList.Add(m_CellMat[row - 1, col]);

                        if(k != 1)
                            saveList.Add(m_CellMat[row + 1, col]);

                        saveList.Add(m_CellMat[row + k, col - 1]);
                        found = true;
                        break;
                    }
                    else if(IsCellInList(lp, row + k, col + 1))
                    {
                        if(k != 0)
                            saveList.Add(m_CellMat[row, col]);

                        if(k != -1)
                            saveList.Add(m_CellMat[row - 1, col]);

                        if(k != 1)
                            saveList.Add(m_CellMat[row + 1, col]);

                        saveList.Add(m_CellMat[row + k, col + 1]);
                        found = true;
                        break;
                    }
                }
            }

            if(found)
                break;

            // Horizontal case, the same pattern rotated: the row trio minus the cell at column col
            // + k, plus a neighbour above or below at that column.
            if(IsCellInList(lp, row, col - 1) && IsCellInList(lp, row, col + 1))
            {
                for(int k = -1; k <= 1; k++)
                {
                    if(IsCellInList(lp, row - 1, col + k))
                    {
                        if(k != 0)
                            saveList.Add(m_CellMat[row, col]);

                        if(k != -1)
                            saveList.Add(m_CellMat[row, col - 1]);

                        if(k != 1)
                            saveList.Add(m_CellMat[row, col + 1]);

                        saveList.Add(m_CellMat[row - 1, col + k]);
                        found = true;
                        break;
                    }
                    else if(IsCellInList(lp, row + 1, col + k))
                    {
                        if(k != 0)
                            saveList.Add(m_CellMat[row, col]);

                        if(k != -1)
                            saveList.Add(m_CellMat[row, col - 1]);

                        if(k != 1)
                            saveList.Add(m_CellMat[row, col + 1]);

                        saveList.Add(m_CellMat[row + 1, col + k]);
                        found = true;
                        break;
                    }
                }
            }

            if(found)
                break;
        }

        // Forcing happens only when a pattern was saved and some color has at least three color
        // tiles among the lifted tiles; the first color to reach three is used. colorCount has 6
        // entries, so m_Color indexes 0 to 5.
        if(saveList.Count >= 3)
        {
            int[] colorCount = new int[6];
            int color = -1;
            for(int i = 0; i < lt.Count; i++)
            {
                if(lt[i].IsColor())
                {
                    colorCount[lt[i].m_Color]++;

                    if(colorCount[lt[i].m_Color] >= 3)
                    {
                        color = lt[i].m_Color;
                        break;
                    }
                }
            }

            if(color != -1)
            {
                // Each saved cell leaves lp and receives the first remaining lt tile of that
                // color. That tile moves to saveTiles, so the random deal below excludes both the
                // saved cells and their tiles.
                while(saveList.Count > 0)
                {
                    Cell c = saveList[0];
                    saveList.RemoveAt(0);

                    for(int i = 0; i < lp.Count; i++)
                    {
                        if(lp[i] == c)
                        {
                            lp.RemoveAt(i);
                            break;
                        }
                    }

                    for(int i = 0; i < lt.Count; i++)
                    {
                        if(lt[i].m_Color == color)
                        {
                            Tile tile = lt[i];
                            tile.m_CellOwner = c;
                            c.m_Tile = tile;
                            saveTiles.Add(tile);
                            lt.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        // Each remaining cell draws a random remaining tile. Every forced placement removed one
        // entry from lp and one from lt, so the two lists stay the same length.
        for(int i = 0; i < lp.Count; i++)
        {
            int idx = UnityEngine.Random.Range(0, lt.Count);
            Tile tile = lt[idx];
            lt.RemoveAt(idx);

            tile.m_CellOwner = lp[i];
            lp[i].m_Tile = tile;
        }

        // Tiles already have their new owners; the two fly phases only show the change, first to
        // Vector3.zero and then, after a 1 s pause and a wait for all tasks, to each owner cell at
        // z -0.5.
        yield return Yielders.Get(0.5f);

        RoutineWaiter rw = new RoutineWaiter();
        for(int i = 0; i < lp.Count; i++)
        {
            lp[i].m_Tile.StartFlyToBottle(Vector3.zero, rw.OnTaskComplete);
            rw.AddTask();
        }

        for(int i = 0; i < saveTiles.Count; i++)
        {
            saveTiles[i].StartFlyToBottle(Vector3.zero, rw.OnTaskComplete);
            rw.AddTask();
        }

        yield return Yielders.Get(1f);
        yield return StartCoroutine(WaitForAllFinish(rw));

        rw = new RoutineWaiter();
        for(int i = 0; i < lp.Count; i++)
        {
            lp[i].m_Tile.StartFlyToBottle(lp[i].transform.position + new Vector3(0, 0, -0.5f), rw.OnTaskComplete);
            rw.AddTask();
        }

        for(int i = 0; i < saveTiles.Count; i++)
        {
            saveTiles[i].StartFlyToBottle(saveTiles[i].m_CellOwner.transform.position + new Vector3(0, 0, -0.5f), rw.OnTaskComplete);
            rw.AddTask();
        }

        yield return StartCoroutine(WaitForAllFinish(rw));

        // The scrambler plays its End trigger and is hidden after 0.5 s, or after one frame in
        // playtest.
        m_Scrabler.GetComponent<Animator>().SetTrigger("End");

        if(!IsPlaytest)
            yield return Yielders.Get(0.5f);
        else
            yield return Yielders.EndOfFrame;
        m_Scrabler.SetActive(false);
        yield return Yielders.EndOfFrame;
    }
}
