using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ModeTests
	{
		static string Tap(int r, int c)
		{
			return FormattableString.Invariant($"tap {-4.672 + 1.168 * c} {2.252 - 1.168 * r}\n");
		}

		static string Swap(int r1, int c1, int r2, int c2) { return Tap(r1, c1) + Tap(r2, c2); }

		static string Tutorial(params int[] steps)
		{
			return string.Concat(steps.Select(s => "call UIIngame/Tutorial UITutorial.OnEnd" + s + "\n"));
		}

		static string Text(GameRun game, string path) { return game.Find<Text>(path).text; }

		static int Collected<T>() where T : Quest
		{
			return ProfileManager.Instance.questManager.m_QuestList.OfType<T>().Single().collected;
		}

		static bool Active(string path) { return Player.Commands.Find(path).activeSelf; }

		// Writes level n as level `from` with changes; the caller deletes it.
		static string WriteLevel(int n, int from, Action<LevelInfo> change)
		{
			string path = Path.Combine(GameRun.Root, "Assets/Resources/level/");
			LevelInfo li = LevelInfo.Load(path + from + ".json");
			change(li);
			li.SaveToJson(path + n + ".json");
			return path + n + ".json";
		}

		// Moves are out and the goal unmet: the continue popup, then No.
		static void RefuseToContinue(GameRun game)
		{
			Assert.True(Active("UIIngame/Continue"));
			game.Do("call UIIngame UIIngame.OnNoRebuy\nframes 2");
		}

		static void AssertResult(GameRun game, string title)
		{
			Assert.Equal(title, Text(game, "UIIngame/Result/Title"));
			Assert.Equal(0, Host.ErrorCount);
		}

		// ORDER: matched tiles (and chocolate from a nutella cell, a cream cake) count the orders down; a done
		// order's guest finishes and leaves, a queued order takes the slot; all orders done wins.
		[Fact]
		public void OrderLevelRefillsDoneSlotsAndIsWonWhenAllOrdersAreDone()
		{
			string file = WriteLevel(98, 5, li =>
			{
				li.m_LevelTarget.m_TypeNeed = new List<int> { 4, 6, 7, 5 };
				li.m_LevelTarget.m_Quantity = new List<int> { 3, 1, 1, 3 };
				li.m_TileType[40] = TileType.COLOR;
				li.m_CellType[63] = CellType.CELL_NUTELLA;
				li.m_TileType[64] = TileType.CREAMCAKE_3;
			});
			try
			{
				using (GameRun game = new GameRun("PlayScene", 98))
				{
					game.Do("wait 2");
					Assert.Equal("4", Text(game, "UIIngame/OrderBar/StyleText"));
					game.Do(Swap(8, 0, 8, 1) + "wait 4");
					Assert.Equal(new[] { "0", "3", "0" }, new[] { 1, 2, 3 }.Select(i => Text(game, "UIIngame/Orders/Order" + i + "/Quantity")));
					Assert.Equal("1", Text(game, "UIIngame/OrderBar/StyleText"));
					Assert.Equal(0, Player.Commands.Find("GuestMode(Clone)/Guest1").transform.childCount);
					Assert.True(Player.Commands.Find("GuestMode(Clone)/Guest2/YellowMouse(Clone)") != null);
					Assert.Equal(1, Collected<CreamCakeQuest>());

					game.Do(Swap(8, 7, 8, 8) + "wait 15");
					AssertResult(game, "Level 98 complete!");
				}
			}
			finally { File.Delete(file); }
		}

		// Cheshire, ORDER lost: the Cheshire tile counts down with moves; at 0 the Cheshire mode takes over with its
		// own order, which matches of its colours count down; moves out, No to continue loses and the guests fail.
		[Fact]
		public void CheshireTakesOverAtZeroAndOrderLevelIsLostWhenMovesRunOut()
		{
			using (GameRun game = new GameRun("PlayScene", 5))
			{
				game.Do("wait 2");
				Func<int> turns = () => UnityEngine.Object.FindObjectOfType<ChesireLabel>().m_ScoreText.m_Score;
				Assert.Equal(3, turns());
				game.Do(Swap(6, 2, 6, 3) + "wait 3");
				Assert.Equal(2, turns());
				game.Do(Swap(5, 5, 5, 6) + "wait 3");
				Assert.Equal(1, turns());
				Assert.False(Active("CheshireMode"));
				game.Do(Swap(7, 1, 7, 2) + "wait 3");
				Assert.True(GameManager.Instance.MissionMgrInstance.IsInChesireMode());
				Assert.True(Active("CheshireMode"));
				Assert.Equal("7", Text(game, "UIIngame/Moves"));
				int wanted = int.Parse(Text(game, "CheshireMode/Order/Quantity"));
				Assert.InRange(wanted, 15, 19);
				Assert.Equal(1, Collected<CheshireQuest>());
				game.Do(Swap(3, 3, 4, 3) + "wait 3");
				Assert.True(int.Parse(Text(game, "CheshireMode/Order/Quantity")) <= wanted - 3);
				Assert.Equal("6", Text(game, "UIIngame/Moves"));
			}
			string file = WriteLevel(97, 5, li => li.m_LevelTarget.m_Moves = 1);
			try
			{
				using (GameRun game = new GameRun("PlayScene", 97))
				{
					game.Do("wait 2\n" + Swap(6, 2, 6, 3) + "wait 3");
					RefuseToContinue(game);
					Assert.True(Player.Commands.Find("GuestMode(Clone)/Guest1/RedRabbit(Clone)").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Fail"));
					game.Do("wait 3");
					AssertResult(game, "Level 97 failed");
				}
			}
			finally { File.Delete(file); }
		}

		// Cheshire: when its order is done the mode hands the level back to the guests.
		[Fact]
		public void CheshireModeHandsBackWhenItsOrderIsDone()
		{
			string file = WriteLevel(96, 5, li =>
			{
				li.m_TileColor[40] = 1;
				li.m_TileType[0] = li.m_TileType[1] = TileType.BOMB;
			});
			try
			{
				using (GameRun game = new GameRun("PlayScene", 96))
				{
					game.Do("wait 2\n" + Swap(6, 2, 6, 3) + "wait 3");
					Assert.True(Active("CheshireMode"));
					game.Do(Swap(0, 0, 0, 1) + "wait 5");
					Assert.Equal("0", Text(game, "CheshireMode/Order/Quantity"));
					Assert.False(Active("CheshireMode"));
					Assert.False(GameManager.Instance.MissionMgrInstance.IsInChesireMode());
					Assert.Equal(0, Host.ErrorCount);
				}
			}
			finally { File.Delete(file); }
		}

		// COOKIE: matches on cookie cells crack them and the HUD counter counts down; all cracked wins; moves out loses.
		// A board 8 wide and 9 high (level 2 without its last column) plays too, by hand and in the editor's playtest.
		[Fact]
		public void CookieLevelIsWonWhenEveryCookieIsCrackedAndLostWhenMovesRunOut()
		{
			using (GameRun game = new GameRun("PlayScene", 2))
			{
				game.Do("wait 2\n" + Tutorial(21) + "wait 4");
				Assert.Equal("3", Text(game, "UIIngame/CookieDish/Cookie/Quantity"));
				game.Do(Swap(6, 6, 6, 7) + "wait 8");
				Assert.Equal("0", Text(game, "UIIngame/CookieDish/Cookie/Quantity"));
				Assert.Equal(6, Collected<CookieQuest>());
				AssertResult(game, "Level 2 complete!");
			}
			using (GameRun game = new GameRun("PlayScene", 2))
			{
				game.Do("wait 2\n" + Tutorial(21) + "wait 4\n" + Swap(7, 7, 7, 8) + "wait 3\n" + Swap(6, 0, 6, 1) + "wait 5");
				RefuseToContinue(game);
				game.Do("wait 3");
				Assert.Equal("3", Text(game, "UIIngame/CookieDish/Cookie/Quantity"));
				AssertResult(game, "Level 2 failed");
			}
			string file = WriteLevel(96, 2, li =>
			{
				li.m_Width = 8;
				foreach (System.Collections.IList cells in new System.Collections.IList[] { li.m_CellType, li.m_TileType, li.m_UpperTileType, li.m_TileColor })
					for (int i = 8 * 9; i >= 8; i -= 9) cells.RemoveAt(i);
				li.m_SpawnerList.RemoveAll(s => s.col == 8);
			});
			try
			{
				using (GameRun game = new GameRun("PlayScene", 96))
				{
					Func<int, int, string> tap = (r, c) => FormattableString.Invariant(
						$"tap {GameManager.Instance.BoardInstance.GetCellByRowAndColumn(r, c).transform.position.x} {2.252 - 1.168 * r}\n");
					game.Do("wait 3");
					game.Do(tap(6, 6) + tap(6, 7) + "wait 8");
					Assert.Equal("3", Text(game, "UIIngame/CookieDish/Cookie/Quantity"));
					game.Start("LevelEditor");
					game.Do("frames 3\ntype UIEditor/LevelInput 96\ncall UIEditor UIEditor.OnLevelSelect\ncall Board LevelEditor.OnPlayTest\nwait 3");
					Assert.StartsWith("RUN: ", game.Find<Text>("Board/TestingDashboard").text);
					Assert.Equal(0, Host.ErrorCount);
				}
			}
			finally { File.Delete(file); }
		}

		// ICE_CREAM: a fish is freed when every cell over it is cleared and a flamingo eats it; all freed wins;
		// moves out loses.
		[Fact]
		public void FishLevelIsWonWhenEveryFishIsFreedAndLostWhenMovesRunOut()
		{
			using (GameRun game = new GameRun("PlayScene", 3))
			{
				game.Do("wait 2\n" + Tutorial(31) + "wait 4");
				Assert.Equal("1", Text(game, "UIIngame/OrderBar/StyleText"));
				game.Do(Swap(7, 6, 7, 7) + "wait 8");
				Assert.Equal("0", Text(game, "UIIngame/OrderBar/StyleText"));
				Assert.Equal(2, Collected<FishQuest>());
				AssertResult(game, "Level 3 complete!");
			}
			using (GameRun game = new GameRun("PlayScene", 3))
			{
				game.Do("wait 2\n" + Tutorial(31) + "wait 4\n" + Swap(2, 5, 2, 6) + "wait 3\n" + Swap(8, 7, 8, 8) + "wait 4");
				RefuseToContinue(game);
				game.Do("wait 3");
				Assert.Equal("1", Text(game, "UIIngame/OrderBar/StyleText"));
				AssertResult(game, "Level 3 failed");
			}
		}

		// BOSS: a fairy brought down onto a save zone is freed and counted; all freed wins (the Queen loses); moves
		// out loses (the Queen wins).
		[Fact]
		public void BossLevelIsWonWhenEveryFairyIsSavedAndLostWhenMovesRunOut()
		{
			const string start = "wait 2\ncall UIIngame/Tutorial UITutorial.OnEnd41\ncall UIIngame/Tutorial UITutorial.OnEnd42\nwait 4\n";
			using (GameRun game = new GameRun("PlayScene", 4))
			{
				game.Do(start);
				Assert.True(Active("UIIngame/Tutorial/43"));
				game.Do(Tutorial(43) + "wait 5");
				Assert.Equal("1", Text(game, "UIIngame/OrderBar/StyleText"));
				game.Do(Swap(6, 0, 6, 1) + "wait 8");
				Assert.Equal("0", Text(game, "UIIngame/OrderBar/StyleText"));
				Assert.Equal(2, Collected<FriendQuest>());
				AssertResult(game, "Level 4 complete!");
			}
			using (GameRun game = new GameRun("PlayScene", 4))
			{
				game.Do(start + Tutorial(43) + "wait 5\n" + Swap(8, 5, 8, 6) + "wait 4\n" + Swap(6, 2, 6, 3) + "wait 5");
				RefuseToContinue(game);
				Assert.True(game.Find<Queen>("BossMode(Clone)/Queen").m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Win"));
				game.Do("wait 3");
				AssertResult(game, "Level 4 failed");
			}
			// One fairy wanted, two freed by one match (fairies at (2,0) and (3,0), zones at (5,0) and (6,0)): won.
			string file = WriteLevel(97, 4, li =>
			{
				li.m_LevelTarget.m_Fairies = 1;
				li.m_TileType[2 * 9] = TileType.FAIRY;
				li.m_SaveZoneList.Add(new SaveZoneInfo { row = 5, col = 0 });
			});
			try
			{
				using (GameRun game = new GameRun("PlayScene", 97))
				{
					game.Do("wait 2\n" + Swap(6, 0, 6, 1) + "wait 15");
					Assert.Equal("0", Text(game, "UIIngame/OrderBar/StyleText"));
					AssertResult(game, "Level 97 complete!");
				}
			}
			finally { File.Delete(file); }
		}

		// BOSS: the HUD's green and red counters start from the jelly cells and count down as they are cleared.
		[Fact]
		public void BossJellyCountersFollowTheBoard()
		{
			string file = WriteLevel(97, 4, li =>
			{
				li.m_CellType[0] = CellType.CELL_GREEN_JELLY;
				li.m_CellType[48] = CellType.CELL_RED_JELLY;
			});
			try
			{
				using (GameRun game = new GameRun("PlayScene", 97))
				{
					game.Do("wait 2");
					Assert.Equal(new[] { "1", "1" }, new[] { Text(game, "UIIngame/Boss/GreenLeft"), Text(game, "UIIngame/Boss/RedLeft") });
					game.Do(Swap(5, 1, 5, 2) + "wait 3");
					Assert.Equal(new[] { "1", "0" }, new[] { Text(game, "UIIngame/Boss/GreenLeft"), Text(game, "UIIngame/Boss/RedLeft") });
					Assert.Equal(0, Host.ErrorCount);
				}
			}
			finally { File.Delete(file); }
		}
	}
}
