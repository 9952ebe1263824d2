using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class EditorTests
	{
		// Editor board cell (row, col) in world units: the editor board is centred at the origin.
		static string At(int row, int col, int button = 0)
		{
			return "tap " + (-4.672f + 1.168f * col).ToString(CultureInfo.InvariantCulture) + " " +
				(2.602f - 1.168f * row).ToString(CultureInfo.InvariantCulture) + " " + button;
		}

		static string Taps(int row, int col, int times, int button = 0)
		{
			return string.Join("\n", Enumerable.Repeat(At(row, col, button), times));
		}

		// A working directory holding a copy of the level files, so that saves never touch the repository's.
		static string CopyLevels()
		{
			string dir = Path.Combine(Path.GetTempPath(), "editor-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "Assets/Resources/level"));
			foreach (string f in Directory.GetFiles(Path.Combine(GameRun.Root, "Assets/Resources/level")))
				File.Copy(f, Path.Combine(dir, "Assets/Resources/level", Path.GetFileName(f)));
			Directory.SetCurrentDirectory(dir);
			return dir;
		}

		static void Drop(string dir)
		{
			Directory.SetCurrentDirectory(GameRun.Root);
			Directory.Delete(dir, true);
		}

		// Edit a board: each palette handler, then left, right and middle clicks on cells.
		[Fact]
		public void PaletteAndMouseButtonsEditTheBoard()
		{
			using (GameRun game = new GameRun("LevelEditor"))
			{
				Board b = game.Find<Board>("Board");
				Func<int, int, Cell> cell = (r, c) => b.GetCellByRowAndColumn(r, c);
				game.Do("frames 3\ncall Board LevelEditor.OnCellSelcted 3\n" + At(5, 1) +
					"\ncall Board LevelEditor.OnVerticalTileSelected 2\n" + At(4, 4) +
					"\ncall Board LevelEditor.OnUpperTileSelected 1\n" + At(4, 5) + "\n" + At(4, 6) + "\n" + At(4, 6) +
					"\ncall Board LevelEditor.OnSelectAddFish\n" + Taps(2, 4, 3) +
					"\ncall Board LevelEditor.OnSelectAddConvayor\n" + Taps(6, 6, 4) +
					"\ncall Board LevelEditor.OnSelectAddSaveZone\n" + At(6, 2) +
					"\ncall Board LevelEditor.OnCheshireSelected\n" + Taps(8, 2, 2) +
					"\ncall Board LevelEditor.OnTileSelected 0\n" + At(8, 3) + "\nframes 1");
				Assert.Equal(CellType.CELL_COOKIE, cell(5, 1).cellType);
				Assert.Equal(TileType.VERTICAL, cell(4, 4).m_Tile.m_Type);
				Assert.Equal(2, cell(4, 4).m_Tile.m_Color);
				Assert.Equal(UpperTileType.WIRE_LOCK, cell(4, 5).m_UpperTile.m_Type);
				Assert.True(cell(4, 6).m_UpperTile == null);
				Fish fish = b.GetFishByCell(cell(2, 4));
				Assert.Equal(new[] { 2, 1 }, new[] { fish.Width, fish.Height });
				Convayor cv = b.GetConvayorByCell(cell(6, 6));
				Assert.Equal(new[] { 2, 1 }, new[] { cv.m_Prev, cv.m_Next });
				Assert.NotNull(b.GetSaveZoneByCell(cell(6, 2)));
				Assert.Equal(TileType.CHESIRE, cell(8, 2).m_Tile.m_Type);
				Assert.Equal(2, cell(8, 2).m_Tile.m_Color);
				Assert.True(cell(8, 3).m_Tile == null);

				// Level 1 has spawner 0 on each cell of row 0 and a start boost at (7,1).
				game.Do("call Board LevelEditor.OnSelectAddSpawner\n" + At(0, 1, 1) + "\n" + At(1, 1, 1) + "\n" + At(1, 1) +
					"\ncall Board LevelEditor.OnSelectAddWayOut\n" + Taps(3, 0, 2) + "\n" + At(3, 0, 2) +
					"\ncall Board LevelEditor.OnSelectAddWayIn\n" + At(3, 8) + "\n" + At(3, 8, 1) +
					"\ncall Board LevelEditor.OnSelectAddBoost3\n" + Taps(2, 2, 2) + "\n" + At(7, 1, 1) + "\nframes 1");
				Assert.Null(b.GetSpawnerByCell(cell(0, 1)));
				Assert.Equal(1, b.GetSpawnerByCell(cell(1, 1)).ID);
				Way way = b.GetWayByCell(cell(3, 0));
				Assert.Equal(new object[] { 1, true, false }, new object[] { way.ID, way.IsOut, way.Visible });
				Assert.Null(b.GetWayByCell(cell(3, 8)));
				StartBoost boost = b.GetStartBoostByCell(cell(2, 2));
				Assert.Equal(new[] { 3, 1 }, new[] { boost.Type, boost.Direction });
				Assert.Null(b.GetStartBoostByCell(cell(7, 1)));

				// Clicks while the mission page shows, or off the board, change nothing.
				game.Do("call Board LevelEditor.OnCellSelcted 3\ncall UIEditor UIEditor.OnMission\n" + At(0, 0) +
					"\ncall UIEditor UIEditor.OnBackFromMission\n" + At(-1, 0) + "\n" + At(0, 9));
				Assert.Equal(CellType.CELL_NORMAL, cell(0, 0).cellType);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Mission page: the fields and rows write into the level's target; bad text, an empty moves field too, is dropped.
		[Fact]
		public void MissionPageWritesTheTarget()
		{
			using (GameRun game = new GameRun("LevelEditor"))
			{
				game.Do("frames 3\ncall UIEditor UIEditor.OnMission");
				Assert.Equal("3", game.Find<InputField>("UIEditor/MissionPage/Moves").text);
				Assert.Equal(2, game.Find<Dropdown>("UIEditor/MissionPage/Order1/Type").value);
				game.Do("type UIEditor/MissionPage/MissionType 1\ncall UIEditor UIEditor.OnMissionTypeChanged\n" +
					"type UIEditor/MissionPage/Moves 25\ncall UIEditor UIEditor.UpdateLevelMoves\n" +
					"type UIEditor/MissionPage/Star1 600\ntype UIEditor/MissionPage/Star2 abc\ntype UIEditor/MissionPage/Star3 5000\n" +
					"call UIEditor UIEditor.UpdateLevelStars\n" +
					"type UIEditor/MissionPage/Cookie 12\ncall UIEditor UIEditor.UpdateCookieNeeded\n" +
					"type UIEditor/MissionPage/IceCream x\ncall UIEditor UIEditor.UpdateIceCreamNeeded\n" +
					"type UIEditor/MissionPage/Fairy 4\ncall UIEditor UIEditor.UpdateFairyNeeded\n" +
					"type UIEditor/MissionPage/Order1/Type 3\ntype UIEditor/MissionPage/Order1/Quantity 7\n" +
					"type UIEditor/MissionPage/Order2/Type 0\n" +
					"type UIEditor/MissionPage/Order3/Type 6\ntype UIEditor/MissionPage/Order3/Quantity 4\n" +
					"call UIEditor/MissionPage/Order3 UIEditorOrder.OnValueChanged 6");
				LevelTarget t = game.Find<LevelEditor>("Board").m_CurrentLevelInfo.m_LevelTarget;
				Assert.Equal(LevelTargetType.COOKIE, t.m_TargetType);
				Assert.Equal(new[] { 25, 600, 900, 2400, 12, 0, 4 }, new[] { t.m_Moves, t.m_Star1, t.m_Star2, t.m_Star3, t.m_Cookie, t.m_IceCream, t.m_Fairies });
				Assert.Equal(new[] { 2, 5 }, t.m_TypeNeed.ToArray());
				Assert.Equal(new[] { 7, 4 }, t.m_Quantity.ToArray());
				Assert.Equal(0, Host.ErrorCount);

				game.Do("type UIEditor/MissionPage/Moves\ncall UIEditor UIEditor.UpdateLevelMoves");
				Assert.Equal(25, t.m_Moves);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Save, back, next and select: a saved level opens again the same; back stops at level 1. A level of 8 rows and
		// one order, then level 1 again: no row of another level's cells or orders is left.
		[Fact]
		public void SavedLevelOpensAgainTheSame()
		{
			using (GameRun game = new GameRun("LevelEditor"))
			{
				string dir = CopyLevels();
				try
				{
					string file = "Assets/Resources/level/95.json";
					game.Do("frames 3\ntype UIEditor/LevelInput 95\ncall UIEditor UIEditor.OnLevelSelect\n" +
						"call Board LevelEditor.OnCellSelcted 3\n" + At(5, 1) + "\ncall Board LevelEditor.OnSelectAddFish\n" + Taps(2, 4, 2) +
						"\ncall Board LevelEditor.OnSelectAddWayIn\n" + At(0, 0) + "\ncall Board LevelEditor.OnSelectAddBoost1\n" + At(3, 8) +
						"\ncall Board LevelEditor.OnSave");
					string saved = File.ReadAllText(file);
					LevelInfo info = LevelInfo.GetLevelInfo(95);
					Assert.Equal(CellType.CELL_COOKIE, info.m_CellType[5 * 9 + 1]);
					Assert.Equal(new[] { 1, 2 }, new[] { info.m_FishLish[0].width, info.m_FishLish[0].height });

					game.Do("call Board LevelEditor.OnBack\nframes 1");
					Assert.Equal("Level: 94", game.Find<Text>("UIEditor/LevelText").text);
					game.Do("call Board LevelEditor.OnNext\nframes 1");
					Board b = game.Find<Board>("Board");
					Assert.Equal(CellType.CELL_COOKIE, b.GetCellByRowAndColumn(5, 1).cellType);
					Assert.Equal(2, b.GetFishByCell(b.GetCellByRowAndColumn(2, 4)).Height);
					game.Do("call Board LevelEditor.OnSave");
					Assert.Equal(saved, File.ReadAllText(file));

					game.Do("call Board LevelEditor.OnLevelSelect 1\ncall Board LevelEditor.OnBack");
					Assert.Equal("Level: 1", game.Find<Text>("UIEditor/LevelText").text);
					Assert.Equal(0, Host.ErrorCount);

					LevelInfo small = LevelInfo.Load("Assets/Resources/level/5.json");
					small.m_Height = 8;
					foreach (System.Collections.IList cells in new System.Collections.IList[] { small.m_CellType, small.m_TileType, small.m_UpperTileType, small.m_TileColor })
						while (cells.Count > 72) cells.RemoveAt(72);
					small.m_LevelTarget.m_TypeNeed = new System.Collections.Generic.List<int> { 2 };
					small.m_LevelTarget.m_Quantity = new System.Collections.Generic.List<int> { 5 };
					small.SaveToJson("Assets/Resources/level/96.json");
					game.Do("call Board LevelEditor.OnLevelSelect 96\ncall UIEditor UIEditor.OnMission\ntype UIEditor/MissionPage/Order1/Quantity 7\n" +
						"call UIEditor/MissionPage/Order1 UIEditorOrder.OnValueChanged 3");
					LevelTarget t = game.Find<LevelEditor>("Board").m_CurrentLevelInfo.m_LevelTarget;
					Assert.Equal(new[] { 2, 7 }, new[] { t.m_TypeNeed.Single(), t.m_Quantity.Single() });
					game.Do("call Board LevelEditor.OnLevelSelect 1");
					Assert.Equal(0, Host.ErrorCount);
					Assert.NotNull(b.GetCellByRowAndColumn(8, 8));
				}
				finally { Drop(dir); }
			}
		}

		// Fix scores: star 1 is the goal's score, stars 2 and 3 are 3-4 and 8-10 times it; it stops at the first missing level.
		[Fact]
		public void FixScoreRewritesStarsUpToTheFirstMissingLevel()
		{
			using (GameRun game = new GameRun("LevelEditor"))
			{
				string dir = CopyLevels();
				try
				{
					game.Do("frames 3\ncall UIEditor UIEditor.FixScore");
					Assert.Equal(1, Host.ErrorCount);
					int[] star1 = { 300, 600, 1000, 3000, 300 };
					for (int n = 1; n <= 5; n++)
					{
						LevelTarget t = LevelInfo.Load("Assets/Resources/level/" + n + ".json").m_LevelTarget;
						Assert.Equal(star1[n - 1], t.m_Star1);
						Assert.InRange(t.m_Star2, 3 * t.m_Star1, 4 * t.m_Star1);
						Assert.InRange(t.m_Star3, 8 * t.m_Star1, 10 * t.m_Star1);
					}
				}
				finally { Drop(dir); }
			}
		}

		// Play and playtest from the editor: PlayScene opens with the edited level; playtest fills the dashboard.
		[Fact]
		public void PlayAndPlaytestOpenTheEditedLevel()
		{
			using (GameRun game = new GameRun("LevelEditor"))
			{
				string dir = CopyLevels();
				try
				{
					game.Do("frames 3\ncall Board LevelEditor.OnCellSelcted 3\n" + At(5, 1) + "\ncall Board LevelEditor.OnPlay\nframes 3");
					Board b = game.Find<Board>("Board");
					Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
					Assert.False(b.m_EditorMode);
					Assert.Equal(CellType.CELL_COOKIE, b.GetCellByRowAndColumn(5, 1).cellType);
					Assert.False(b.IsPlaytest);

					game.Start("LevelEditor");
					game.Do("frames 3\ncall Board LevelEditor.OnPlayTest\nwait 3");
					b = game.Find<Board>("Board");
					Assert.True(b.IsPlaytest);
					Assert.StartsWith("RUN: ", game.Find<Text>("Board/TestingDashboard").text);
					Assert.Contains("Moves average: ", game.Find<Text>("Board/TestingDashboard").text);
					Assert.Equal(0, Host.ErrorCount);
				}
				finally { Drop(dir); }
			}
		}

		// Stress test: from the map into level 1 through the loading screen, and back to the map 3 s later.
		[Fact]
		public void StressTestGoesToLevelOneAndBack()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				game.Do("frames 10\ncall GameManager GameManager.StressTest\nwait 3");
				Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
				Assert.Equal(1, game.Find<Board>("Board").CurrentLevel);
				game.Do("wait 7");
				Assert.Equal("ProgMap", SceneManager.GetActiveScene().name);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Autoplay: with m_AutoPlay the board makes its own swaps and the moves count down without a tap.
		[Fact]
		public void AutoPlayMakesMoves()
		{
			using (GameRun game = new GameRun("PlayScene", 5))
			{
				// Not before 0.5 s: SwapCell holds a swap that long after the last hint (time 0), and meanwhile
				// AutoMove would start another swap every frame.
				game.Do("frames 40\nset Board Board.m_AutoPlay true\nwait 2");
				Assert.True(int.Parse(game.Find<Text>("UIIngame/Moves").text) < 10);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Test scene: a thousand copies of FxCookie on Load, a thousand more on Instantiate; the reload clears them.
		[Fact]
		public void TestSceneInstantiatesAndReloads()
		{
			using (GameRun game = new GameRun("TestScene"))
			{
				Func<int> cookies = () => Host.Roots().Count(g => g.name == "FxCookie(Clone)");
				game.Do("frames 2\ncall TestScene TestScene.Load\nframes 1");
				Assert.Equal(1000, cookies());
				game.Do("call TestScene TestScene.Instantiate\nframes 1");
				Assert.Equal(2000, cookies());
				game.Do("call TestScene TestScene.ReloadScene\nframes 1");
				Assert.Equal(0, cookies());
				Assert.NotNull(game.Find<TestScene>("TestScene"));
				Assert.Equal(0, Host.ErrorCount);
			}
		}
	}
}
