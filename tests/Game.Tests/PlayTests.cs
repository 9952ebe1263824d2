using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class PlayTests
	{
		const string Tutorial1 = "frames 120\ncall UIIngame/Tutorial UITutorial.OnEnd11\ncall UIIngame/Tutorial UITutorial.OnEnd12\n" +
			"call UIIngame/Tutorial UITutorial.OnEnd13\ncall UIIngame/Tutorial UITutorial.OnEnd14\nwait 3";

		static string Tap(int r, int c)
		{
			return FormattableString.Invariant($"tap {-4.672 + 1.168 * c} {2.252 - 1.168 * r}\n");
		}

		static string Swap(int r1, int c1, int r2, int c2) { return Tap(r1, c1) + Tap(r2, c2); }

		static Board Board { get { return GameManager.Instance.BoardInstance; } }
		static Cell At(int r, int c) { return Board.GetCellByRowAndColumn(r, c); }
		static Tile TileAt(int r, int c) { return At(r, c).m_Tile; }
		static int Count(TileType type) { return Enumerable.Range(0, 81).Count(i => TileAt(i / 9, i % 9) && TileAt(i / 9, i % 9).m_Type == type); }
		static string Text(GameRun game, string path) { return game.Find<Text>(path).text; }

		// Writes level n from level 5 (ORDER, 9x9): colours (row + 2 col) mod 6 make no line and no square; cells
		// ice or normal; then "r,c=X" tiles: X a colour, or V, H, W, B and a colour, or R (random).
		static string WriteLevel(int n, bool ice, string tiles)
		{
			string path = Path.Combine(GameRun.Root, "Assets/Resources/level/");
			LevelInfo li = LevelInfo.Load(path + "5.json");
			for (int i = 0; i < 81; i++)
			{
				li.m_CellType[i] = ice ? CellType.CELL_ICE1 : CellType.CELL_NORMAL;
				li.m_TileType[i] = TileType.COLOR;
				li.m_UpperTileType[i] = UpperTileType.NONE;
				li.m_TileColor[i] = (i / 9 + 2 * (i % 9)) % 6;
			}
			li.m_LevelTarget.m_Moves = 10;
			li.m_LevelTarget.m_Quantity = new System.Collections.Generic.List<int> { 30, 30 };
			foreach (string t in tiles.Split(' '))
			{
				int i = (t[0] - '0') * 9 + t[2] - '0';
				char k = t[4];
				li.m_TileType[i] = k == 'V' ? TileType.VERTICAL : k == 'H' ? TileType.HORIZONAL : k == 'W' ? TileType.WRAPPED
					: k == 'B' ? TileType.BOMB : k == 'R' ? TileType.RANDOM : TileType.COLOR;
				li.m_TileColor[i] = t[t.Length - 1] - '0';
			}
			li.SaveToJson(path + n + ".json");
			return path + n + ".json";
		}

		// Swap and match: a tap on a non-neighbour moves the selection; a swap that makes no line swaps back
		// and costs no move; a swap that makes one clears it, the board refills, score and moves change.
		[Fact]
		public void SwapAndMatch()
		{
			using (GameRun game = new GameRun("PlayScene", 5))
			{
				game.Do("frames 120\n" + Tap(8, 0) + Tap(8, 2));
				Assert.Equal("Cell(8,2)", Board.m_FXSelect.transform.parent.name);
				game.Do(Tap(8, 1) + "frames 40");
				Assert.Equal("MatchWrong", SoundManager.Instance.m_SoundSource.lastPlayed.name);
				Assert.Equal("10", Text(game, "UIIngame/Moves"));
				Assert.Equal(4, TileAt(8, 1).m_Color);

				game.Do(Swap(8, 0, 8, 1) + "frames 2");
				Assert.Equal("9", Text(game, "UIIngame/Moves"));
				game.Do("wait 3");
				Assert.Equal("0", Text(game, "UIIngame/Orders/Order1/Quantity"));
				Assert.Equal(ScoreConfig.FORMATION_BASE + 3 * ScoreConfig.ORDER, GameManager.Instance.MissionMgrInstance.GetScore());
				// The score bar's needle: 210 of star 1's 300 points is 70% of the way from 90° to 30°.
				Assert.Equal(48f, game.Find<RectTransform>("UIIngame/ScoreBar/Needle").localRotation.eulerAngles.z, 2);
				Assert.Equal(0, Enumerable.Range(0, 81).Count(i => At(i / 9, i % 9).IsEmpty()));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		static TileType[] PlaySwaps(int level, string tiles, params int[] swaps)
		{
			string path = WriteLevel(level, false, tiles);
			try
			{
				using (GameRun game = new GameRun("PlayScene", level))
				{
					game.Do("frames 120");
					TileType[] made = new TileType[swaps.Length / 4];
					for (int i = 0; i < made.Length; i++)
					{
						TileType[] before = Enumerable.Range(0, 81).Select(k => TileAt(k / 9, k % 9).m_Type).ToArray();
						game.Do(Swap(swaps[4 * i], swaps[4 * i + 1], swaps[4 * i + 2], swaps[4 * i + 3]) + "wait 4");
						made[i] = new[] { TileType.VERTICAL, TileType.HORIZONAL, TileType.WRAPPED, TileType.BOMB }.First(t => Count(t) > before.Count(b => b == t));
					}
					Assert.Equal(0, Host.ErrorCount);
					return made;
				}
			}
			finally { File.Delete(path); }
		}

		// Special pieces: an L or T makes a wrapped tile, five in a line a rainbow, four a striped tile.
		[Fact]
		public void LinesOfFourAndFiveAndLShapesMakeSpecialPieces()
		{
			TileType[] made = PlaySwaps(91, "2,4=3 3,3=4 3,5=3 4,4=3 3,8=0 5,7=0 5,8=0 6,8=0 7,1=0 7,2=0 7,4=0 8,3=0",
				3, 4, 4, 4, 4, 7, 4, 8, 7, 3, 8, 3);
			Assert.Equal(new[] { TileType.WRAPPED, TileType.BOMB, TileType.VERTICAL }, made);
		}

		static bool[,] IceBrokenAfterSwap(int level, string tiles, int r1, int c1, int r2, int c2)
		{
			string path = WriteLevel(level, true, tiles);
			try
			{
				using (GameRun game = new GameRun("PlayScene", level))
				{
					game.Do("frames 120\n" + Swap(r1, c1, r2, c2) + "wait 4");
					Assert.Equal(0, Host.ErrorCount);
					bool[,] broken = new bool[9, 9];
					for (int i = 0; i < 81; i++) broken[i / 9, i % 9] = At(i / 9, i % 9).cellType == CellType.CELL_NORMAL;
					return broken;
				}
			}
			finally { File.Delete(path); }
		}

		// Special pieces matched or combined clear what the code says: a vertical stripe its column, two
		// stripes a row and a column, a rainbow and a colour every tile of that colour (seen as broken ice).
		[Fact]
		public void SpecialsAndCombosClearColumnsRowsAndColours()
		{
			bool[,] ice = IceBrokenAfterSwap(92, "7,1=0 7,2=V0 8,3=0", 7, 3, 8, 3);
			Assert.All(Enumerable.Range(0, 9), r => Assert.True(ice[r, 2]));
			Assert.False(ice[0, 0]);

			ice = IceBrokenAfterSwap(93, "4,3=V0 4,4=H2", 4, 3, 4, 4);
			Assert.All(Enumerable.Range(0, 9), k => Assert.True(ice[4, k] && ice[k, 4]));
			Assert.False(ice[0, 0]);

			ice = IceBrokenAfterSwap(94, "4,3=B0 4,4=2", 4, 3, 4, 4);
			Assert.All(Enumerable.Range(0, 81).Where(i => (i / 9 + 2 * (i % 9)) % 6 == 2), i => Assert.True(ice[i / 9, i % 9]));
			Assert.False(ice[1, 0]);
		}

		// Win: the end bonus spends the moves left, stars and score are saved, the result popup shows, and
		// the next level is unlocked on the map. With more moves left than colour tiles the bonus still ends.
		[Fact]
		public void WinSavesStarsAndUnlocksTheNextLevel()
		{
			using (GameRun game = new GameRun("PlayScene", 1))
			{
				game.Do(Tutorial1 + "\n" + Swap(4, 6, 4, 7) + "wait 6");
				Assert.Equal("Level 1 complete!", Text(game, "UIIngame/Result/Title"));
				Assert.Equal("0", Text(game, "UIIngame/Moves"));
				MissionManager mission = GameManager.Instance.MissionMgrInstance;
				Assert.Equal(mission.GetStar(), PlayerPrefs.GetInt("LevelStar1"));
				Assert.Equal(mission.GetScore(), PlayerPrefs.GetInt("LevelScore1"));
				Assert.Equal(mission.GetScore().ToString(), Text(game, "UIIngame/Result/Score"));
				Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel"));

				game.Do("call UIIngame/Result UIPanelResult.OnContinue");
				Assert.Equal("Level 2", Text(game, "UIIngame/LevelInfo/Title"));
				game.Do("call UIIngame/LevelInfo UILevelInfo.OnCancelReplay\nwait 8");
				Assert.Equal("0Idle", game.Find<Animator>("Map/Level2").currentState);
				Assert.Equal(0, Host.ErrorCount);
			}
			string file = Path.Combine(GameRun.Root, "Assets/Resources/level/97.json");
			LevelInfo many = LevelInfo.Load(Path.Combine(GameRun.Root, "Assets/Resources/level/5.json"));
			many.m_LevelTarget.m_Moves = 100;
			many.m_LevelTarget.m_TypeNeed.RemoveAt(1);
			many.m_LevelTarget.m_Quantity.RemoveAt(1);
			many.SaveToJson(file);
			try
			{
				using (GameRun game = new GameRun("PlayScene", 97))
				{
					game.Do("frames 120\n" + Swap(8, 0, 8, 1) + "wait 40");
					Assert.Equal("Level 97 complete!", Text(game, "UIIngame/Result/Title"));
					Assert.Equal(0, Host.ErrorCount);
				}
			}
			finally { File.Delete(file); }
		}

		const string LoseLevel1 = Tutorial1 + "\n" + "tap 3.504 -0.084\ntap 4.672 -0.084\nwait 3\ntap -4.672 -0.084\ntap -3.504 -0.084\nwait 3";

		// Out of moves: yes with enough coins buys 5 moves for GlobalConfig.CONTINUE coins, once for a double tap.
		[Fact]
		public void ContinueBuysFiveMoves()
		{
			using (GameRun game = new GameRun("PlayScene", 1))
			{
				game.Do(LoseLevel1);
				Assert.True(game.Find<UIContinue>("UIIngame/Continue").gameObject.activeSelf);
				game.Do("call UIIngame/Continue UIContinue.OnYes\nframes 2\ncall UIIngame/Continue UIContinue.OnYes\nwait 1.2");
				Assert.Equal(100 - GlobalConfig.CONTINUE, PlayerPrefs.GetInt("Coin"));
				Assert.Equal("5", Text(game, "UIIngame/Moves"));
				Assert.False(Commands.Find("UIIngame/Continue").activeSelf);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Out of moves: yes with too few coins opens the shop; no ends the level lost.
		[Fact]
		public void ContinueWithoutCoinsOpensTheShopAndNoLoses()
		{
			using (GameRun game = new GameRun("PlayScene", 1))
			{
				game.Do(LoseLevel1);
				PlayerPrefs.SetInt("Coin", GlobalConfig.CONTINUE - 1);
				game.Do("call UIIngame/Continue UIContinue.OnYes\nframes 2");
				Assert.True(game.Find<UIShop>("UIIngame/Shop").gameObject.activeSelf);
				Assert.Equal(GlobalConfig.CONTINUE - 1, PlayerPrefs.GetInt("Coin"));
				game.Do("call UIIngame UIIngame.OnNoRebuy\nwait 2.5");
				Assert.Equal("Level 1 failed", Text(game, "UIIngame/Result/Title"));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Give up: the level ends lost, the result popup follows and the board takes no more moves.
		[Fact]
		public void GiveUpEndsTheLevelLost()
		{
			using (GameRun game = new GameRun("PlayScene", 5))
			{
				game.Do("frames 120\ncall Board Board.OnHomeConfirmed\nwait 2.5");
				Assert.Equal("Level 5 failed", Text(game, "UIIngame/Result/Title"));
				game.Do(Swap(8, 0, 8, 1) + "frames 30");
				Assert.Equal("10", Text(game, "UIIngame/Moves"));
				Assert.Equal(4, PlayerPrefs.GetInt("Lives"));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// In-game boosters: with none left the panel buys 3 and selects it; a tap uses one; short of coins the
		// shop opens instead.
		[Fact]
		public void BoosterIsBoughtThenUsedOnATile()
		{
			using (GameRun game = new GameRun("PlayScene", 5))
			{
				game.Do("frames 120\ncall UIIngame UIIngame.OnBoosterSelect 1\ncall UIIngame/Booster UIPanelBooster.OnBuy\nwait 1.1");
				Assert.Equal(3, PlayerPrefs.GetInt("Booster1"));
				Assert.Equal(100 - GlobalConfig.BOOST[0], PlayerPrefs.GetInt("Coin"));
				Tile hit = TileAt(8, 4);
				game.Do(Tap(8, 4) + "wait 3");
				Assert.Equal("2", Text(game, "UIIngame/Boosters/Booster1/Left"));
				Assert.NotEqual(hit, TileAt(8, 4));
				Assert.Equal("10", Text(game, "UIIngame/Moves"));

				game.Do("call UIIngame UIIngame.OnBoosterSelect 4\ncall UIIngame/Booster UIPanelBooster.OnBuy\nwait 1.1");
				Assert.True(game.Find<UIShop>("UIIngame/Shop").gameObject.activeSelf);
				Assert.Equal(0, PlayerPrefs.GetInt("Booster4"));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Start boosts: bought in the level popup when none are left, then placed on the board at the
		// level's start-boost slot and taken from the stock.
		[Fact]
		public void StartBoostIsBoughtAndPlacedAtLevelStart()
		{
			using (GameRun game = new GameRun("FirstScene"))
			{
				game.Do("frames 200\ncall Title FirstScene.OnPlay\nframes 60\ntap -2 0\ncall Canvas/LevelInfo/Boost1 UIStartBoost.OnClick");
				Assert.True(game.Find<UIPanelBooster>("Canvas/Booster").gameObject.activeSelf);
				game.Do("call Canvas/Booster UIPanelBooster.OnBuy\nwait 1.1");
				Assert.True(game.Find<UIStartBoost>("Canvas/LevelInfo/Boost1").IsSelected);
				Assert.Equal(100 - GlobalConfig.START_BOOST[0], PlayerPrefs.GetInt("Coin"));
				game.Do("call Canvas/LevelInfo UILevelInfo.OnPlay\nwait 6");
				Assert.Equal(TileType.VERTICAL, TileAt(7, 1).m_Type);
				Assert.Equal(TileType.HORIZONAL, TileAt(7, 2).m_Type);
				Assert.Equal(TileType.COLOR, TileAt(7, 7).m_Type);
				Assert.Equal(2, PlayerPrefs.GetInt("StartBoost1"));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Tutorial (level 4): taps wait while a step shows; each step's end makes its move; step 43 follows
		// the first move.
		[Fact]
		public void TutorialStepsMakeTheirMoves()
		{
			using (GameRun game = new GameRun("PlayScene", 4))
			{
				game.Do("frames 120\n" + Swap(5, 1, 5, 2) + "frames 40");
				Assert.Equal("4", Text(game, "UIIngame/Moves"));
				Assert.True(Commands.Find("UIIngame/Tutorial/41").activeInHierarchy);
				game.Do("call UIIngame/Tutorial UITutorial.OnEnd41\ncall UIIngame/Tutorial UITutorial.OnEnd42\nframes 2");
				Assert.Equal("3", Text(game, "UIIngame/Moves"));
				game.Do("wait 4");
				Assert.True(Commands.Find("UIIngame/Tutorial/43").activeInHierarchy);
				game.Do("call UIIngame/Tutorial UITutorial.OnEnd43\nwait 4");
				Assert.Equal("2", Text(game, "UIIngame/Moves"));
				Assert.False(GameManager.Instance.UIIngameInstance.IsTutorialOn());
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Lives: one comes back per m_TimeForOneLive seconds; with none left Play opens the ask-for-lives
		// popup instead of the level. The saved time reads the same after the device's locale changes.
		[Fact]
		public void LivesComeBackAndNoneLeftAsksForLives()
		{
			using (GameRun game = new GameRun("FirstScene"))
			{
				PlayerPrefs.SetInt("Lives", 0);
				PlayerPrefs.SetString("LastTimeAddLives", DateTime.Now.AddSeconds(-1300).ToString(CultureInfo.InvariantCulture));
				game.Do("frames 200\ncall Title FirstScene.OnPlay\nframes 60");
				Assert.Equal("1", Text(game, "Canvas/LivesBar/Lives"));
				Assert.StartsWith("18:", Text(game, "Canvas/LivesBar/Timer"));

				game.Do("key Space\ntap -2 0\ncall Canvas/LevelInfo UILevelInfo.OnPlay\nframes 2");
				Assert.Equal(0, PlayerPrefs.GetInt("Lives"));
				Assert.True(game.Find<UIAskForLives>("Canvas/AskForLives").gameObject.activeSelf);
				Assert.Equal("ProgMap", SceneManager.GetActiveScene().name);
				Assert.Equal(0, Host.ErrorCount);

				CultureInfo culture = CultureInfo.CurrentCulture;
				try
				{
					CultureInfo.CurrentCulture = new CultureInfo("en-US");
					game.Start("ProgMap");
					PlayerPrefs.SetInt("Lives", 5);
					game.Do("frames 2\nkey Space\nframes 2");
					PlayerPrefs.Save();
					CultureInfo.CurrentCulture = new CultureInfo("de-DE");
					game.Start("ProgMap");
					game.Do("frames 2");
				}
				finally { CultureInfo.CurrentCulture = culture; }
				Assert.Equal("4", Text(game, "Canvas/LivesBar/Lives"));
				Assert.Matches("^(20:00|19:5)", Text(game, "Canvas/LivesBar/Timer"));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Obstacles and special cells (level 6): a match on ice, a wire lock, a nutella cell and a cookie,
		// beside jam, a spider, a candy bag, an ice cube, a cream cake and nutella; conveyors and random
		// cells after each move; then a square makes a butterfly, tiles drop through portals, jam spreads.
		[Fact]
		public void ObstaclesReactToMatchesAndMoves()
		{
			using (GameRun game = new GameRun("PlayScene", 6))
			{
				game.Do("frames 120");
				Tile belt = TileAt(5, 6);
				game.Do(Swap(2, 4, 3, 4) + "wait 4");
				Assert.Equal(CellType.CELL_NORMAL, At(2, 3).cellType);
				Assert.True(At(2, 3).m_UpperTile == null);
				Assert.Equal(CellType.CELL_COOKIE, At(2, 4).cellType);
				Assert.Equal(CellType.CELL_NUTELLA, At(3, 6).cellType);
				Assert.NotEqual("6", Text(game, "UIIngame/Orders/Order1/Quantity"));
				Assert.Equal(TileType.CREAMCAKE_2, TileAt(1, 4).m_Type);
				Assert.Equal(TileType.ICE_CUBE1, TileAt(3, 3).m_Type);
				Assert.Equal(TileType.SPIDER, TileAt(2, 2).m_Type);
				Assert.Equal(1, Count(TileType.JAM));
				Assert.Equal(0, Count(TileType.CANDYBAG));
				Assert.NotEqual(2, TileAt(4, 8).m_Color);
				Assert.Equal(belt, TileAt(5, 7));

				Tile portal = TileAt(5, 1);
				game.Do(Swap(8, 2, 8, 3) + "frames 60");
				Assert.Contains(Host.Roots(), go => go.name == "ButterFly(Clone)");
				game.Do("wait 5");
				Assert.True(portal.m_CellOwner.m_Pos.row > 6 && portal.m_CellOwner.m_Pos.col == 1);
				Assert.Equal(2, Count(TileType.JAM));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Cheat button: ten taps (not nine) save the level's result, unlock the next level and load the map.
		// Space: a shuffle with star effects, and a life taken.
		[Fact]
		public void CheatButtonAndSpaceKey()
		{
			using (GameRun game = new GameRun("PlayScene", 1))
			{
				game.Do("frames 120\n" + string.Concat(Enumerable.Repeat("call Board Board.OnCheatClick\n", 9)) + "frames 2");
				Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
				Assert.False(PlayerPrefs.HasKey("CurrentLevel"));
				game.Do("call Board Board.OnCheatClick\nframes 2");
				Assert.Equal("ProgMap", SceneManager.GetActiveScene().name);
				Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel"));
				Assert.Equal(1, PlayerPrefs.GetInt("LevelStar1"));
			}
			using (GameRun game = new GameRun("PlayScene", 5))
			{
				game.Do("frames 120\nkey Space\nframes 10");
				Assert.True(Board.transform.Find("Scrambler").gameObject.activeSelf);
				Assert.Contains(Host.Roots(), go => go.name == "FxStar(Clone)");
				Assert.Equal(3, PlayerPrefs.GetInt("Lives"));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Drop rule (rule/<level>): the BOARD line picks the colours of random tiles, a spawner's line what
		// it drops (here cream cakes only).
		[Fact]
		public void DropRuleChoosesTheTilesThatSpawn()
		{
			string rule = Path.Combine(GameRun.Root, "Assets/Resources/rule/90.txt");
			bool made = !Directory.Exists(Path.GetDirectoryName(rule));
			Directory.CreateDirectory(Path.GetDirectoryName(rule));
			File.WriteAllText(rule, "BOARD EQUAL B O\n0 X C 100\n");
			string level = WriteLevel(90, false, "0,0=R1 0,8=R1 2,4=R1 8,0=3 8,1=3 7,2=3");
			try
			{
				using (GameRun game = new GameRun("PlayScene", 90))
				{
					game.Do("frames 120");
					Assert.All(new[] { TileAt(0, 0), TileAt(0, 8), TileAt(2, 4) }, t => Assert.True(t.m_Type == TileType.COLOR && t.m_Color < 2));
					game.Do(Swap(7, 2, 8, 2) + "wait 3");
					Assert.Equal(3, Count(TileType.CREAMCAKE_3));
					Assert.All(Enumerable.Range(0, 3), c => Assert.Equal(TileType.CREAMCAKE_3, TileAt(0, c).m_Type));
					Assert.Equal(0, Host.ErrorCount);
				}
			}
			finally
			{
				File.Delete(rule);
				File.Delete(level);
				if (made) Directory.Delete(Path.GetDirectoryName(rule));
			}
		}

		// Orders (level 5, red x3 and yellow x3): each earned tile counts an order down; a filled order and
		// the unused third slot count as done.
		[Fact]
		public void OrdersCountDownAndComplete()
		{
			using (GameRun game = new GameRun("PlayScene", 5))
			{
				game.Do("frames 120");
				Order[] orders = Enumerable.Range(1, 3).Select(i => game.Find<Order>("UIIngame/Orders/Order" + i)).ToArray();
				Assert.Equal(new[] { false, false, true }, orders.Select(o => o.IsCompleted()));
				game.Do(Swap(8, 0, 8, 1) + "wait 3");
				Assert.Equal(new[] { 0, 3 }, orders.Take(2).Select(o => o.GetQuantity()));
				Assert.False(orders[0].WillTake(TileType.COLOR, 4));
				game.Do(Swap(8, 7, 8, 8) + "wait 3");
				Assert.All(orders, o => Assert.True(o.IsCompleted()));
				Assert.Equal(0, Host.ErrorCount);
			}
		}
	}
}
