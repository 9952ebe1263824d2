/*
 * Booster effects, refill loops and assorted board queries for the match-three board. A booster
 * runs as a coroutine chain. OnBoosterSelecte records the chosen type, then OnUseBoost locks the
 * board, consumes the booster and runs one DoBoost coroutine. Each DoBoost coroutine explodes
 * tiles, clears the selection and waits on MatchEndFill, which refills and re-checks matches until
 * none remain. OnUseBoost then shuffles while no good move exists and unlocks the board. The
 * helpers further down read or change the shared m_CellMat grid, scanning it row by row for
 * counts, spawn choices and effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public partial class Board : MonoBehaviour
{
	//************************
	// SETTERS AND HELPERS ***
	//************************

	public int GetCookieScore(Fomation fm)
	{
		// Counts formation cells that sit on cookie cells by checking every cookie cell against
		// every entry of m_CellList, so a position listed twice in the formation is counted twice.
		int count = 0;
		for (var i = 0; i < m_Height; i++)
		{
			for (var j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i, j].IsCookie() == true) // is a cookie
				{
					for (var k = 0; k < fm.m_CellList.Count; k++)
					{
						if (fm.m_CellList[k].row == i)
						{
							if (fm.m_CellList[k].col == j)
							{
								count++;
							}
						}
					}
				}
			}
		}

		return count;
	}

	/// <summary>
	/// The int is cast straight to BoosterType without a range check; the choice takes effect only
	/// when OnUseBoost later reads m_CurrentBoost.
	/// </summary>
	public void OnBoosterSelecte(int type)
	{
		m_IsBoostSelected = true;
		m_CurrentBoost = (BoosterType)type;
	}

	public void ClearBoostSelect()
	{
		m_IsBoostSelected = false;
		m_CurrentBoost = BoosterType.BOOSTER_NONE;
		GameManager.Instance.UIIngameInstance.DeSelectBoost();
		SetFXSelect(false);
	}

	/// <summary>
	/// Order matters here: the usage is counted first, then the board is locked and the booster
	/// consumed before its effect plays, and the lock is released only after every shuffle pass has
	/// finished.
	/// </summary>
	private IEnumerator OnUseBoost(Cell c)
	{
		if (m_CurrentBoost != BoosterType.BOOSTER_NONE)
		{
			// m_BoostUsed is indexed by the booster value minus one, which is why BOOSTER_NONE is
			// excluded from this step.
			m_BoostUsed[(int)m_CurrentBoost - 1]++;
			EventTracker.Instance.UseBoost(m_CurrentLevel, GameManager.Instance.GetLevelTryCount(m_CurrentLevel), (int)m_CurrentBoost - 1);
		}

		BeginUseBoost();

		GameManager.Instance.UseBooster((int)m_CurrentBoost);
		GameManager.Instance.UIIngameInstance.RefreshBoost();

		switch (m_CurrentBoost)
		{
			case BoosterType.BOOSTER_SINGLE:
				yield return StartCoroutine(DoBoostSingle(c));
				break;
			case BoosterType.BOOSTER_ROW:
				yield return StartCoroutine(DoBoostRow(c));
				break;
			case BoosterType.BOOSTER_COLUMN:
				yield return StartCoroutine(DoBoostColumn(c));
				break;
			case BoosterType.BOOSTER_COLOR:
				yield return StartCoroutine(DoBoostColor(c));
				break;
		}

		ClearBoostSelect();

		// Each shuffle is followed by MatchEndFill so matches formed by the shuffle are cleared
		// before good moves are checked again; once no moves are left, the loop stops even without
		// a good move.
		while (!IsThereGoodMove() && GameManager.Instance.MissionMgrInstance.IsMovesLeft())
		{
			yield return StartCoroutine(ShuffleBoard());
			yield return StartCoroutine(MatchEndFill());
		}

		EndUseBoost();
	}

	private IEnumerator DoBoostSingle(Cell c)
	{
		SoundManager.Instance.PlayUseBoost();
		if (c.m_Tile && c.m_Tile.IsAffectedByBoost())
		{
			var go = SimplePool.Spawn("BoostFX", c.transform.position, Quaternion.identity);
			// Selects effect variant 1 for cells right of the world origin and variant 0
			// otherwise.
			if (c.transform.position.x > 0)
			{
				go.GetComponent<BoostFX>().Play(c.transform.position, 1);
			}
			else
			{
				go.GetComponent<BoostFX>().Play(c.transform.position, 0);
			}

			yield return Yielders.Get(1.3f);

			SoundManager.Instance.PlayBoostBounce();
			c.m_Tile.StartExplode(false, Vector3.zero, true);

			ClearBoostSelect();
			yield return StartCoroutine(MatchEndFill());
		}
	}

	private IEnumerator DoBoostRow(Cell c)
	{
		SoundManager.Instance.PlayUseBoost();
		SoundManager.Instance.PlayRollingBall();

		var cc = m_CellMat[c.m_Pos.row, 5];
		var go = SimplePool.Spawn("BoostFX", cc.transform.position, Quaternion.identity);
		go.GetComponent<BoostFX>().Play(cc.transform.position, 2);

		// Two frames pass before the ball position is first sampled, so the animation triggered by
		// Play has started moving the ball.
		yield return Yielders.EndOfFrame;
		yield return Yielders.EndOfFrame;

		// i advances only on frames where the ball's x has passed cell i, so tiles explode left to
		// right as the ball rolls over them, at most one per frame.
		for (var i = 0; i < m_Width;)
		{
			var p = go.GetComponent<BoostFX>().GetRealPosition();
			var cell = m_CellMat[c.m_Pos.row, i];
			if (p.x > cell.transform.position.x)
			{
				if (cell && cell.m_Tile && cell.m_Tile.IsAffectedByBoost())
				{
					cell.m_Tile.StartExplode(false, Vector3.zero, true);
				}
				i++;
			}

			yield return Yielders.EndOfFrame;
		}

		ClearBoostSelect();

		SoundManager.Instance.StopRollingBall();
		yield return StartCoroutine(MatchEndFill());
	}

	private IEnumerator DoBoostColumn(Cell c)
	{
		SoundManager.Instance.PlayUseBoost();
		SoundManager.Instance.PlayRollingBall();

		// The effect is spawned at row 5 of the chosen column, much as the row booster spawns at
		// column 5.
		var cc = m_CellMat[5, c.m_Pos.col];
		var go = SimplePool.Spawn("BoostFX", cc.transform.position, Quaternion.identity);
		go.GetComponent<BoostFX>().Play(cc.transform.position, 3);

		yield return Yielders.EndOfFrame;
		yield return Yielders.EndOfFrame;

		// Rows are visited from index 0, and each tile explodes once the ball's y drops below its
		// cell, at most one cell per frame.
		for (var i = 0; i < m_Height;)
		{
			var p = go.GetComponent<BoostFX>().GetRealPosition();
			var cell = m_CellMat[i, c.m_Pos.col];
			if (p.y < cell.transform.position.y)
			{
				if (cell && cell.m_Tile && cell.m_Tile.IsAffectedByBoost())
				{
					cell.m_Tile.StartExplode(false, Vector3.zero, true);
				}
				i++;
			}

			yield return Yielders.EndOfFrame;
		}

		ClearBoostSelect();

		SoundManager.Instance.StopRollingBall();
		yield return StartCoroutine(MatchEndFill());
	}

	/// <summary>
	/// Differs from DoBoostSingle in playing no use sound and triggering no refill, so several can
	/// run at once inside DoBoostColor.
	/// </summary>
	private IEnumerator DoBoostSingleNoFill(Cell c)
	{
		if (c.m_Tile)
		{
			var go = SimplePool.Spawn("BoostFX", c.transform.position, Quaternion.identity);
			go.GetComponent<BoostFX>().Play(c.transform.position, 0);
			yield return Yielders.Get(1.3f);
			// The tile is checked again after the 1.3 s wait because another explosion may have
			// emptied the cell in the meantime.
			if (c.m_Tile)
			{
				SoundManager.Instance.PlayBoostBounce();
				c.m_Tile.StartExplode(false, Vector3.zero, true);
			}
		}
	}

	private IEnumerator DoBoostColor(Cell c)
	{
		SoundManager.Instance.PlayUseBoost();

		// The colour comes from the tapped tile, so c must hold a tile.
		var color = c.m_Tile.m_Color;
		var step = .2f;
		var delay = 0.0f;
		for (var i = 0; i < m_Height; i++)
		{
			for (var j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i, j].m_Tile && m_CellMat[i, j].m_Tile.m_Color == color)
				{
					// The single-tile effects are started without waiting for them and are spaced
					// 0.2 s apart; three matching tiles therefore start at 0, 0.2 and 0.4 s.
					StartCoroutine(DoBoostSingleNoFill(m_CellMat[i, j]));
					delay += step;
					yield return Yielders.Get(step);
				}
			}
		}

		yield return Yielders.Get(1.0f);

		ClearBoostSelect();

		yield return StartCoroutine(MatchEndFill());
	}

	private IEnumerator MatchEndFill()
	{
		// m_Match is set first to force at least one refill pass; the loop ends only when
		// CheckMatchAndFill leaves m_Match false.
		m_Match = true;
		while (m_Match)
		{
			yield return StartCoroutine(RefillBoard(true));
			yield return StartCoroutine(CheckMatchAndFill());
		}
		yield break;
	}

	private IEnumerator DisplayEndGamePanelAfterSeconds(float sec)
	{
		yield return Yielders.Get(sec);
		SoundManager.Instance.PlayLoseAnimation();
		GameManager.Instance.MissionMgrInstance.ShowEndGame(false);
	}

	public int GetTurn()
	{
		return m_Turn;
	}

	private void SetFXSelect(bool active, Cell target = null, bool isBoost = false)
	{
		if (active)
		{
			m_FXSelect.gameObject.SetActive(true);
			if (target != null)
			{
				// The marker is parented to the target and placed one unit nearer the camera on z
				// so it draws in front of the tile; the scale is reset because the boost branch
				// below shrinks it.
				m_FXSelect.transform.parent = target.transform;
				m_FXSelect.transform.position = target.transform.position + new Vector3(0.0f, 0.0f, -1.0f);
				m_FXSelect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				m_FXSelect.transform.rotation = Quaternion.identity;
			}

			if (isBoost)
			{
				m_FXSelect.GetComponent<Animator>().SetTrigger("Target");
				m_FXSelect.transform.localScale = new Vector3(0.65f, 0.65f, 0.65f);
			}
		}
		else
		{
			m_FXSelect.gameObject.SetActive(false);
		}
	}

	public void PutIngameObjectDown()
	{
		for (int i = 0; i < m_Height; i++)
		{
			for (var j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i, j].m_Tile != null)
				{
					m_CellMat[i, j].m_Tile.PutItDown();
				}
			}
		}
	}

	private IEnumerator BossModeWin()
	{
		GameManager.Instance.MissionMgrInstance.PlayWinEffect();
		GameManager.Instance.SetLevelResult(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetStar());
		GameManager.Instance.SetLevelScore(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetScore());
		yield return Yielders.EndOfFrame;
	}

	private IEnumerator BossModeLose()
	{
		GameManager.Instance.MissionMgrInstance.PlayLostEffect();
		yield return Yielders.EndOfFrame;
	}

	private IEnumerator DoAfterSeconds(float secs, System.Action action)
	{
		yield return Yielders.Get(secs);
		action();
	}

	private IEnumerator ShowCheeringText()
	{
		m_CheeringTextOn = true;
		var go = SimplePool.Spawn("CheeringText", Vector3.zero, Quaternion.identity);
		go.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
		yield return Yielders.Get(2.0f);
		SimplePool.Despawn(go);
		m_CheeringTextOn = false;
	}

	/// <summary>
	/// Accumulates into m_MoveScore with no bound or reset here.
	/// </summary>
	public void AddMoveScore(int amount)
	{
		m_MoveScore += amount;
	}

	private void GetDropTileByRule(ref TileType type, ref int color, int spawnerID)
	{
		m_DropRule.GetDropTileByRule(ref type, ref color, spawnerID);
	}

	/// <summary>
	/// Picks the next spawned tile, leaning toward the mission demand with the largest shortfall
	/// and damping repeats. Demand codes 0–5 are colours, 6 is chocolate and 7 is cream cake; other
	/// codes leave type and color as passed in.
	/// </summary>
	private void GetRandomTile(ref TileType type, ref int color)
	{
		var demands = new List<int>();
		var counts = new List<int>();
		GameManager.Instance.MissionMgrInstance.GetCurrentDemand(ref demands, ref counts);

		var maxRemain = 0;
		var maxIndex = -1;
		var remains = new List<int>();
		// remains holds each demand's shortfall, floored at 0. With counts [10, 4] and board
		// counts [3, 6], remains becomes [7, 0] and maxIndex is 0; the strict comparison keeps the
		// first index on ties.
		for (var i = 0; i < demands.Count; i++)
		{
			var currentCount = GetCountOfTile(demands[i]);
			if (currentCount < counts[i])
			{
				remains.Add(counts[i] - currentCount);
			}
			else
			{
				remains.Add(0);
			}

			if (maxRemain < remains[remains.Count - 1])
			{
				maxRemain = remains[remains.Count - 1];
				maxIndex = i;
			}
		}

		var current = 0;
		// Random.Range with int arguments excludes the upper bound, so 0–4 is drawn and the demand
		// branch is taken 4 times in 5; with no shortfall, maxIndex stays -1 and a random colour
		// 0–5 is used.
		if (maxIndex >= 0 && Random.Range(0, 5) <= 3)
		{
			if (demands[maxIndex] <= 5) // normal
			{
				type = TileType.COLOR;
				color = demands[maxIndex];
			}
			else if (demands[maxIndex] == 6) // chocolate
			{
				// For a chocolate demand, 1 draw in 10 spawns a nutella tile and the rest spawn a
				// random colour.
				if (Random.Range(0, 10) == 0)
				{
					type = TileType.NUTELLA;
					color = 0;
				}
				else
				{
					type = TileType.COLOR;
					color = Random.Range(0, 6);
				}
			}
			else if (demands[maxIndex] == 7) // cream cake
			{
				type = TileType.CREAMCAKE_3;
				color = 0;
			}

			current = demands[maxIndex];
		}
		else
		{
			type = TileType.COLOR;
			color = Random.Range(0, 6);
			current = color;
		}

		// m_LastSpawn keeps at most the last three spawn codes. With history [2, 2, 4] and current
		// 2, same is 2, so a random colour replaces the choice.
		var same = 0;
		for (var i = 0; i < m_LastSpawn.Count; i++)
		{
			if (m_LastSpawn[i] == current)
			{
				same++;
			}
		}
		if (same >= 2)
		{
			type = TileType.COLOR;
			color = Random.Range(0, 6);
			current = color;
		}
		m_LastSpawn.Add(current);
		if (m_LastSpawn.Count >= 4)
		{
			m_LastSpawn.RemoveAt(0);
		}
	}

	private int GetCountOfTile(int color)
	{
		// Maps a demand code onto the tile type counted for it; any code above 7 counts as 0.
		if (color <= 5)
		{
			return GetCountOfTile(TileType.COLOR, color);
		}
		else if (color == 6)
		{
			return GetCountOfTile(TileType.CHOCOLATE, 0);
		}
		else if (color == 7)
		{
			return GetCountOfTile(TileType.CREAMCAKE_3, 0);
		}

		return 0;
	}

	private int GetCountOfTile(TileType type, int color)
	{
		var count = 0;
		for (var i = 0; i < m_Height; i++)
		{
			for (var j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i, j].m_Tile && m_CellMat[i, j].m_Tile.m_Type == type)
				{
					// Colour tiles count only when their colour matches; tiles of any other type
					// count whatever their colour field holds.
					if (m_CellMat[i, j].m_Tile.IsColor())
					{
						if (color == m_CellMat[i, j].m_Tile.m_Color)
						{
							count++;
						}
					}
					else
					{
						count++;
					}
				}
			}
		}

		return count;
	}

	public int GetCurrentLevel()
	{
		return m_CurrentLevel;
	}

	private Tile GetRandomSpider()
	{
		var l = new List<Tile>();
		for (var i = 0; i < m_Height; i++)
		{
			for (var j = 0; j < m_Width; j++)
			{
				if (!m_CellMat[i, j].IsEmpty())
				{
					if (m_CellMat[i, j].m_Tile.IsSpider())
					{
						l.Add(m_CellMat[i, j].m_Tile);
					}
				}
			}
		}

		if (l.Count > 0)
		{
			return l[Random.Range(0, l.Count)];
		}

		return null;
	}

	public int[] GetTheMostColorInBoard()
	{
		var count = new int[6] { 0, 0, 0, 0, 0, 0 };
		var color = new int[6] { 0, 1, 2, 3, 4, 5 };
		var topColors = new int[4];
		for (var i = 0; i < 6; i++)
		{
			count[i] = GetCountOfTile(i);
			color[i] = i;
		}

		// Exchange sort by descending count, swapping colours alongside, so the first four entries
		// are the most common colours; if colour 4 has the most tiles, the result starts with 4.
		for (var i = 0; i < 5; i++)
		{
			for (var j = i + 1; j < 6; j++)
			{
				if (count[i] < count[j])
				{
					var temp = count[i];
					count[i] = count[j];
					count[j] = temp;

					temp = color[i];
					color[i] = color[j];
					color[j] = temp;
				}
			}
		}

		for (var i = 0; i < 4; i++)
		{
			topColors[i] = color[i];
		}

		return topColors;
	}

	public void SetCanShowEndGame(bool val)
	{
		m_CanShowEndGame = val;
	}

	public int GetFairyCount()
	{
		var c = 0;
		for (var i = 0; i < m_Height; i++)
		{
			for (var j = 0; j < m_Width; j++)
			{
				if (!m_CellMat[i, j].IsEmpty())
				{
					if (m_CellMat[i, j].m_Tile.IsFairy())
					{
						c++;
					}
				}
			}
		}

		return c;
	}

	public int GetCurrentMove()
	{
		return m_Move;
	}

	private bool IsThereAnyCellDown(int i, int j)
	{
		// Returns true when some non-invalid cell lies below row i in column j, but returns false
		// at once if any outgoing way sits in column j below row i. For the bottom row nothing is
		// scanned and the result is false.
		var found = false;

		for (var k = i + 1; k < m_Height; k++)
		{
			if (!m_CellMat[k, j].IsInvalid())
			{
				found = true;
			}
			for (var d = 0; d < m_WayList.Count; d++)
			{
				if (m_WayList[d].IsOut)
				{
					if (m_WayList[d].Position.col == j)
					{
						if (m_WayList[d].Position.row > i)
						{
							return false;
						}
					}
				}
			}
		}

		return found;
	}

	public void OnCheatClick()
	{
		m_CheatCount++;
		// After ten clicks this records the current star result and score, advances the stored
		// level and loads the ProgMap scene; m_CheatCount is never reset here.
		if (m_CheatCount >= 10)
		{
			GameManager.Instance.SetCurrentLevel(GameManager.Instance.GetCurrentLevel() + 1);
			Refrigerator.Instance.HaveNewLevel = true;
			GameManager.Instance.SetLevelResult(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetStar());
			GameManager.Instance.SetLevelScore(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetScore());
			SceneManager.LoadScene("ProgMap");
		}
	}

	public void StartPlay()
	{
		m_LevelStarted = true;
	}

	private IEnumerator RandomCellExecute()
	{
		bool found = false;

		yield return Yielders.EndOfFrame;
		for (var i = 0; i < m_Height; i++)
		{
			for (var j = 0; j < m_Width; j++)
			{
				var c = m_CellMat[i, j];
				if (c.cellType != CellType.CELL_RANDOM)
				{
					continue;
				}
				if (c.IsEmpty())
				{
					continue;
				}
				// found is set for any random cell holding a tile, colour or not, so the sound and
				// 0.25 s pause happen even when no tile changes colour.
				found = true;
				var tile = m_CellMat[i, j].m_Tile;
				if (tile.IsColor())
				{
					// The colour changes start together and are not awaited, so they may still be
					// running when this coroutine ends.
					StartCoroutine(tile.coChangeColor());
				}
			}
		}

		if (found)
		{
			SoundManager.Instance.PlayRandomTile();
			yield return Yielders.Get(0.25f);
		}
	}

	private void BeginMove()
	{
		m_BoardLockedDuringMove = true;
	}

	private void EndMove()
	{
		m_BoardLockedDuringMove = false;
		CheckBoardPosition();
	}

	private void BeginUseBoost()
	{
		m_BoardLockedDuringBoost = true;
		SoundManager.Instance.PlayStartuseBooster();
	}

	private void EndUseBoost()
	{
		m_BoardLockedDuringBoost = false;
	}

	private void CheckBoardPosition()
	{
		for (var i = 0; i < 10; i++)
		{
			for (var j = 0; j < 10; j++)
			{
				var pos = BoardPosition.GetBoardPosition(i, j);
				if (pos.row != i)
				{
					continue;
				}
				if (pos.col != j)
				{
					continue;
				}
			}
		}
	}

	public IEnumerator PlayFxStarEffect()
	{
		var hh = Camera.main.orthographicSize;
		// hh is the half height of the orthographic view in world units, and hw scales it by the
		// screen aspect to give the half width.
		var hw = hh / Screen.height * Screen.width;
		var lastPos = Vector3.zero;
		while (true)
		{
			var v = lastPos;
			// v starts equal to lastPos, so a fresh position is always drawn, and drawing repeats
			// until it lies at least 4 units from the previous star.
			while ((v - lastPos).magnitude < 4.0f)
			{
				v = new Vector3(
					Random.Range(-hw + 1.0f, hw + 1.0f),
					Random.Range(0.0f, hh - 2.0f),
					0.0f);
			}

			var go = Instantiate(m_FxStarPrefab, v, Quaternion.identity) as GameObject;

			Destroy(go, 3.0f);

			// Random.Range(3, 4) on ints always returns 3, so stars appear every 0.9 s. The loop
			// never exits, so the caller must stop this coroutine.
			yield return Yielders.Get(.3f * Random.Range(3, 4));
		}
	}

	public void OnDestroy()
	{
		SimplePool.Release();

		// The Unity object check skips the clear when GameManager is already gone, as during scene
		// teardown.
		if (GameManager.Instance)
		{
			GameManager.Instance.BoardInstance = null;
		}
	}

	public IEnumerator coSlowMotion()
	{
		var timeScale = 1.0f;

		yield return Yielders.Get(.1f);
		var time = 0.0f;
		// Time.deltaTime is scaled, so each ramp slows as the time scale drops. Half way through
		// the first ramp, time is 0.5 and the time scale is 1 − 0.5 × 0.8 = 0.6; it ends at 0.2.
		while (time < 1.0f)
		{
			time += Time.deltaTime * 10.0f;
			time = Mathf.Clamp(time, 0.0f, 1.0f);
			timeScale = 1.0f - time * .8f;
			Time.timeScale = timeScale;
			yield return Yielders.EndOfFrame;
		}

		yield return Yielders.Get(0.2f);
		time = 0.0f;
		// Ramps the time scale from 0.2 back to 1.0 at half the rate of the slow-down.
		while (time < 1.0f)
		{
			time += Time.deltaTime * 5.0f;
			time = Mathf.Clamp(time, 0.0f, 1.0f);
			timeScale = .2f + time * .8f;
			Time.timeScale = timeScale;
			yield return Yielders.EndOfFrame;
		}
	}

	public void PlaySlowMotion()
	{
		StartCoroutine(coSlowMotion());
	}
}
