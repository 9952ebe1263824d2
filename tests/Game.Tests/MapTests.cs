/*
 * Drives the start screen, map, level popup, loading screen, results, lives, shop, free stuff,
 * daily quests, achievements and sound settings through GameRun command strings, then checks UI
 * text, loaded scenes and PlayerPrefs. Each test boots a scene in a GameRun whose Dispose resets
 * the host and deletes its data folder. Some tests seed PlayerPrefs after booting and before the
 * first frames, so the scene reads them on start-up. Restarting with game.Start, after Host.Quit
 * where persistence matters, shows what survives a run. Most tests end by requiring
 * Host.ErrorCount to be zero.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class MapTests
	{
		/// <summary>
		/// Uses the same yyyy-MM-dd form that the quest test later finds in QuestDay after a first
		/// run.
		/// </summary>
		static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

		/// <summary>
		/// GameRun.Find asserts the object exists, so a wrong path fails with "no object" and the
		/// path.
		/// </summary>
		static string Text(GameRun game, string path) { return game.Find<Text>(path).text; }

		/// <summary>
		/// A missing object counts as inactive instead of failing, and a child under an inactive
		/// parent counts as inactive too.
		/// </summary>
		static bool Active(string path) { GameObject go = Player.Commands.Find(path); return go != null && go.activeInHierarchy; }

		// Quest list as QuestManager stores it: (type, collected, target, claimed).
		static void Quests(params object[] q)
		{
			// Quests("StarQuest", 4, 5, false) yields
			// [{"type":"StarQuest","color":1,"targetNumber":5,"collected":4,"claimed":false}].
			string json = "";
			// Arguments must come in groups of four, or q[i + 3] runs past the end.
			for (int i = 0; i < q.Length; i += 4)
				json += (i > 0 ? "," : "") + "{\"type\":\"" + q[i] + "\",\"color\":1,\"targetNumber\":" + q[i + 2] +
					",\"collected\":" + q[i + 1] + ",\"claimed\":" + q[i + 3].ToString().ToLower() + "}";
			// The list is written as a JSON array, so an empty argument list stores "[]".
			PlayerPrefs.SetString("Quests", "[" + json + "]");
			// Stamping today's date keeps the seeded list from being swapped for a new day's
			// quests, the case covered by DailyQuestsKeepTheirProgressUntilANewDay.
			PlayerPrefs.SetString("QuestDay", Today);
		}

		/// <summary>
		/// Returns one "description progress" string per card, in child order, so the array follows
		/// the on-screen order.
		/// </summary>
		static string[] Cards(GameRun game, string panel)
		{
			Transform root = Player.Commands.Find(panel + "/Viewport/Content").transform;
			string[] texts = new string[root.childCount];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = root.GetChild(i).Find("Description").GetComponent<Text>().text + " " + root.GetChild(i).Find("ProgressText").GetComponent<Text>().text;
			return texts;
		}

		// Start-up: Play and Facebook after two seconds, then Play leaves FirstScene for the unlocked map.
		[Fact]
		public void StartUpOffersPlayAfterTwoSecondsAndPlayLeavesForTheMap()
		{
			using (GameRun game = new GameRun("FirstScene"))
			{
				// After 60 frames Play is still hidden, but the map scene is already loading
				// underneath.
				game.Do("frames 60");
				Assert.False(Active("Title/Play"));
				Assert.True(SceneManager.GetSceneByName("ProgMap").isLoaded);
				// By 140 frames in total the buttons show and the loading bar is gone.
				game.Do("frames 80");
				Assert.True(Active("Title/Play") && Active("Title/Facebook") && !Active("Title/LoadingBar"));
				// OnPlay unloads FirstScene within two frames; the map stays locked until about
				// 0.6 seconds later.
				game.Do("call Title FirstScene.OnPlay\nframes 2");
				Assert.False(SceneManager.GetSceneByName("FirstScene").isLoaded);
				Assert.True(GameManager.Instance.UIProgMapInstance.Lock);
				game.Do("wait 0.6");
				Assert.False(GameManager.Instance.UIProgMapInstance.Lock);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Map: modes, stars and locks; a tap on a locked level does nothing, on an unlocked one opens its popup.
		[Fact]
		public void MapButtonsShowModeStarsAndLockAndOnlyUnlockedLevelsOpen()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				// With current level 2 and three stars on level 1, the three buttons show three
				// stars, unlocked with no stars, and locked.
				PlayerPrefs.SetInt("CurrentLevel", 2);
				PlayerPrefs.SetInt("LevelStar1", 3);
				game.Do("frames 10");
				// Both arrays are indexed by level number minus one; each skin is that level's
				// mode.
				string[] anim = { "3", "0Idle", "lock" }, skin = { "mode1", "mode3", "mode2" };
				for (int n = 1; n <= 3; n++)
				{
					LevelButton button = game.Find<LevelButton>("Map/Level" + n);
					Assert.Equal(anim[n - 1], button.m_Animator.currentState);
					Assert.Equal(skin[n - 1], button.m_SkeletonAnimator.skeleton.SkinName);
				}
				// The first tap must not open the popup; the tap at (2, 3) then opens level 2's.
				game.Do("tap -2 6");
				Assert.False(Active("Canvas/LevelInfo"));
				game.Do("tap 2 3");
				Assert.Equal("Level 2", Text(game, "Canvas/LevelInfo/Title"));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Level popup: number, mode, stars, start boosts; Close; Play hands level and boosts to the loading screen.
		[Fact]
		public void LevelPopupShowsTheLevelAndPlayPassesItOn()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				// Two stars on level 1 show Star2 but not Star3; four stored uses of boost 2 show
				// "4", and boost 1 with none shows "+".
				PlayerPrefs.SetInt("LevelStar1", 2);
				PlayerPrefs.SetInt("StartBoost2", 4);
				game.Do("frames 10\ntap -2 0");
				Assert.Equal("Level 1", Text(game, "Canvas/LevelInfo/Title"));
				Assert.Equal("Complete 2 orders!", Text(game, "Canvas/LevelInfo/Description"));
				Assert.Equal("mode0", game.Find<Image>("Canvas/LevelInfo/Mode").sprite.name);
				Assert.True(Active("Canvas/LevelInfo/StarBar/Star2") && !Active("Canvas/LevelInfo/StarBar/Star3"));
				Assert.Equal("+", Text(game, "Canvas/LevelInfo/Boost1/Left"));
				Assert.Equal("4", Text(game, "Canvas/LevelInfo/Boost2/Left"));
				// Close, reopen, select boost 2 and play, so the selection made after reopening is
				// the one passed on.
				game.Do("call Canvas/LevelInfo UILevelInfo.OnClose\ntap -2 0\ncall Canvas/LevelInfo/Boost2 UIStartBoost.OnClick\n" +
					"call Canvas/LevelInfo UILevelInfo.OnPlay\nframes 1");
				// Boost 2 is index 1: the selection array is zero-based.
				Assert.Equal(new[] { false, true, false }, Refrigerator.Instance.PreboostSelect);
				Assert.Equal(1, Refrigerator.Instance.LevelToPlay);
				// The loading screen is told where it came from as well as which level to load.
				Assert.Equal("ProgMap", Refrigerator.Instance.PreviousScene);
				Assert.True(SceneManager.GetSceneByName("LoadingScene").isLoaded);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Loading screen, map to level: a tip with its tutorial picture, then only the level is left.
		[Fact]
		public void LoadingScreenShowsATipAndLeavesOnlyTheNextScene()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				game.Do("frames 10\ntap -2 0\ncall Canvas/LevelInfo UILevelInfo.OnPlay\nframes 30");
				// The picture path's characters from index 8 on parse as a one-based tip number; a
				// path ending in "3" must show sTipString[2].
				string picture = game.Find<MyImageLoader>("LoadingCanvas/Tutorial").m_Path;
				Assert.Equal(GlobalConfig.sTipString[int.Parse(picture.Substring(8)) - 1], Text(game, "LoadingCanvas/Tip"));
				// After five seconds the map and the loading scene are both unloaded, leaving
				// PlayScene active.
				game.Do("wait 5");
				Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
				Assert.False(SceneManager.GetSceneByName("ProgMap").isLoaded || SceneManager.GetSceneByName("LoadingScene").isLoaded);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// A win unlocks the next level and completes a quest; back on the map (through the loading screen)
		// the next level's unlock plays and its popup opens by itself.
		[Fact]
		public void AWinUnlocksTheNextLevelWhosePopupOpensOnTheMap()
		{
			using (GameRun game = new GameRun("PlayScene", 1))
			{
				// The star quest starts one short of its target of 5, so the win's stars complete
				// it.
				Quests("StarQuest", 4, 5, false);
				// Dismisses the four tutorial steps of level 1, then two taps make the winning
				// swap.
				game.Do("frames 120\ncall UIIngame/Tutorial UITutorial.OnEnd11\ncall UIIngame/Tutorial UITutorial.OnEnd12\n" +
					"call UIIngame/Tutorial UITutorial.OnEnd13\ncall UIIngame/Tutorial UITutorial.OnEnd14\nwait 3\n" +
					"tap 2.336 -2.42\ntap 3.504 -2.42\nwait 8");
				Assert.Equal("Level 1 complete!", Text(game, "UIIngame/Result/Title"));
				Assert.Equal(2, GameManager.Instance.GetCurrentLevel());
				Assert.True(ProfileManager.Instance.questManager.m_QuestList[0].IsCompleted());
				// Continue opens the next level's popup in the play scene before going back to the
				// map.
				game.Do("call UIIngame/Result UIPanelResult.OnContinue");
				Assert.Equal("Level 2", Text(game, "UIIngame/LevelInfo/Title"));
				// Declining sends the game back through the loading screen; 4.75 seconds later the
				// map is active and level 2 is still playing its unlock.
				game.Do("call UIIngame/LevelInfo UILevelInfo.OnCancelReplay\nwait 4.75");
				Assert.Equal("ProgMap", SceneManager.GetActiveScene().name);
				Assert.False(Active("Canvas/LevelInfo"));
				Assert.Equal("unlock", game.Find<LevelButton>("Map/Level2").m_Animator.currentState);
				// After one more second the unlock has ended and the popup has opened on its own.
				game.Do("wait 1");
				Assert.Equal("Level 2", Text(game, "Canvas/LevelInfo/Title"));
				Assert.Equal("0Idle", game.Find<LevelButton>("Map/Level2").m_Animator.currentState);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// The result: neither a loss nor a win of a level below the current one unlocks a level.
		[Theory]
		[InlineData(3, "True", "Level 1 complete!", 2)]
		[InlineData(1, "False", "Level 1 failed", 1)]
		public void OnlyAWinOfTheCurrentLevelUnlocksTheNext(int current, string win, string title, int popup)
		{
			using (GameRun game = new GameRun("PlayScene", 1))
			{
				// Case one: current level 3, so winning level 1 leaves it at 3 and the popup
				// offers level 2. Case two: a loss at current level 1 keeps it at 1 and offers
				// level 1 again.
				PlayerPrefs.SetInt("CurrentLevel", current);
				// The win flag is passed as the text True or False to ShowEndGame.
				game.Do("frames 60\ncall MissionManager MissionManager.ShowEndGame " + win + "\ncall UIIngame/Result UIPanelResult.OnContinue");
				Assert.Equal(title, Text(game, "UIIngame/Result/Title"));
				Assert.Equal(current, GameManager.Instance.GetCurrentLevel());
				Assert.False(Refrigerator.Instance.HaveNewLevel);
				Assert.Equal("Level " + popup, Text(game, "UIIngame/LevelInfo/Title"));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Lives and coins on the map; with no lives, Play opens the ask-for-lives popup instead of the level.
		[Fact]
		public void LivesBarCountsDownAndNoLivesAsksForLives()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				// No lives, and the last life was added 100 seconds ago, so the timer must read
				// 18: something.
				PlayerPrefs.SetInt("Lives", 0);
				PlayerPrefs.SetString("LastTimeAddLives", DateTime.Now.AddSeconds(-100).ToString(CultureInfo.InvariantCulture));
				game.Do("frames 10");
				Assert.Equal("0", Text(game, "Canvas/LivesBar/Lives"));
				Assert.StartsWith("18:", Text(game, "Canvas/LivesBar/Timer"));
				Assert.True(Active("Canvas/LivesBar/Add"));
				// AddCoin 25 on the 100 starting coins gives 125; with no lives, Play opens the
				// ask popup at a price of 100 instead of loading the level.
				game.Do("call GameManager GameManager.AddCoin 25\ntap -2 0\ncall Canvas/LevelInfo UILevelInfo.OnPlay\nframes 2");
				Assert.Equal("125", Text(game, "Canvas/Coins"));
				Assert.Equal("0", Text(game, "Canvas/AskForLives/Lives"));
				Assert.StartsWith("18:", Text(game, "Canvas/AskForLives/Timer"));
				Assert.Equal("100", Text(game, "Canvas/AskForLives/Price"));
				Assert.False(SceneManager.GetSceneByName("LoadingScene").isLoaded);

				// Restarted without Host.Quit: with three lives, 2500 seconds is enough to reach
				// the full five, the timer reads FULL, and the add button hides.
				game.Start("ProgMap");
				PlayerPrefs.SetInt("Lives", 3);
				PlayerPrefs.SetString("LastTimeAddLives", DateTime.Now.AddSeconds(-2500).ToString(CultureInfo.InvariantCulture));
				game.Do("frames 10");
				Assert.Equal("5", Text(game, "Canvas/LivesBar/Lives"));
				Assert.Equal("FULL", Text(game, "Canvas/LivesBar/Timer"));
				Assert.False(Active("Canvas/LivesBar/Add"));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Buying lives: with 100 coins the refill takes them all and fills the lives; with 50 it opens the shop instead.
		[Fact]
		public void BuyingLivesFillsThemForItsPriceOrOpensTheShop()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				PlayerPrefs.SetInt("Lives", 0);
				// With the 100 starting coins the refill takes all of them and closes the popup
				// without opening the shop.
				game.Do("frames 10\ntap -2 0\ncall Canvas/LevelInfo UILevelInfo.OnPlay\nframes 2\ncall Canvas/AskForLives UIAskForLives.OnBuy\nframes 2");
				Assert.Equal(5, GameManager.Instance.GetLives());
				Assert.Equal(0, GameManager.Instance.GetCoin());
				Assert.False(Active("Canvas/AskForLives") || Active("Canvas/Shop"));

				// With 50 coins, short of the price, the shop opens and neither lives nor coins
				// change.
				game.Start("ProgMap");
				PlayerPrefs.SetInt("Lives", 0);
				PlayerPrefs.SetInt("Coin", 50);
				game.Do("frames 10\ntap -2 0\ncall Canvas/LevelInfo UILevelInfo.OnPlay\nframes 2\ncall Canvas/AskForLives UIAskForLives.OnBuy\nframes 2");
				Assert.True(Active("Canvas/Shop"));
				Assert.Equal(0, GameManager.Instance.GetLives());
				Assert.Equal(50, GameManager.Instance.GetCoin());
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Shop: an unpaid answer adds nothing and the shop stays open; a paid one adds the pack's coins and closes it.
		[Fact]
		public void ShopAddsAPacksCoinsOnlyWhenPaid()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				// Without payment switched on, a pack purchase leaves the coins at 100 and the
				// shop open.
				game.Do("frames 10\ncall Canvas/Shop UIPopup.Show\nframes 2\ncall Canvas/Shop UIShop.OnBuyPack2\nframes 2");
				Assert.Equal("100", Text(game, "Canvas/Coins"));
				Assert.True(Active("Canvas/Shop"));
				// Payment is switched off in finally so this state does not carry into later
				// tests, which run one at a time.
				VelsazoLib.PayForTests(true);
				try { game.Do("call Canvas/Shop UIShop.OnBuyPack3\nframes 2"); }
				finally { VelsazoLib.PayForTests(false); }
				// The paid purchase adds GlobalConfig.IAP_Pack4 to the 100 starting coins.
				Assert.Equal((100 + GlobalConfig.IAP_Pack4).ToString(), Text(game, "Canvas/Coins"));
				Assert.False(Active("Canvas/Shop"));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Free stuff: each offer is recorded once; a completed share pays, a cancelled one does not.
		[Fact]
		public void FreeStuffRecordsEachOfferAndPaysACompletedShare()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				// Liking twice still records FreeStuff0 as 1; a share records FreeStuff1 even when
				// it is then cancelled, with no coins paid.
				game.Do("frames 10\ncall Canvas/FreeStuff UIFreeStuff.OnLikeFB\ncall Canvas/FreeStuff UIFreeStuff.OnLikeFB\n" +
					"call Canvas/FreeStuff UIFreeStuff.OnShare\ncall Canvas/FreeStuff UIFreeStuff.OnShareCallback cancelled\nframes 2");
				Assert.Equal(1, PlayerPrefs.GetInt("FreeStuff0"));
				Assert.Equal(1, PlayerPrefs.GetInt("FreeStuff1"));
				Assert.Equal("100", Text(game, "Canvas/Coins"));
				// A completed share pays 10 coins: 100 becomes 110.
				game.Do("call Canvas/FreeStuff UIFreeStuff.OnShareCallback completed\nframes 2");
				Assert.Equal("110", Text(game, "Canvas/Coins"));
			}
		}

		// Daily quests: a first run gets the day's quests; progress persists to the next run; a new day replaces them.
		[Fact]
		public void DailyQuestsKeepTheirProgressUntilANewDay()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				game.Do("frames 2");
				Assert.Equal(Today, PlayerPrefs.GetString("QuestDay"));
				// Two stars add progress, so the snapshot differs from a fresh day's list.
				ProfileManager.Instance.questManager.OnStarCollected(2);
				// The snapshot uses the same "description collected/target" form that Cards reads
				// from the popup.
				string[] kept = ProfileManager.Instance.questManager.m_QuestList.ConvertAll(q => q.GetDescription() + " " + q.collected + "/" + q.targetNumber).ToArray();
				Assert.NotEmpty(kept);
				// Quitting before the restart saves the progress, which the next run must show
				// unchanged and in the same order.
				Host.Quit();
				game.Start("ProgMap");
				game.Do("frames 2\ncall Canvas/DailyQuest UIPopup.Show\nframes 2");
				Assert.Equal(kept, Cards(game, "Canvas/DailyQuest"));
				// An old QuestDay makes the next start treat the day as new: fresh quests with
				// nothing collected, and today's date stored.
				PlayerPrefs.SetString("QuestDay", "2000-01-01");
				Host.Quit();
				game.Start("ProgMap");
				game.Do("frames 2");
				Assert.Equal(Today, PlayerPrefs.GetString("QuestDay"));
				Assert.All(ProfileManager.Instance.questManager.m_QuestList, q => Assert.Equal(0, q.collected));
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Achievements: completed and unclaimed first, then unfinished, then claimed; a claim is kept.
		[Fact]
		public void AchievementsListInTheirOrderAndAClaimIsKept()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				// Seeds fish at 1/5 unclaimed, stars at 5/5 unclaimed and cookies at 5/5 claimed,
				// in an order the popup must rearrange.
				Quests("FishQuest", 1, 5, false, "StarQuest", 5, 5, false, "CookieQuest", 5, 5, true);
				// Refresh runs twice, and the list must still hold three cards.
				game.Do("frames 2\ncall Canvas/Achievements UIPopup.Show\ncall Canvas/Achievements UIPanelAchievement.Refresh\n" +
					"call Canvas/Achievements UIPanelAchievement.Refresh\nframes 2");
				string[] cards = Cards(game, "Canvas/Achievements");
				// The last three characters of each card are its progress, so the order is stars,
				// fish, cookies.
				Assert.Equal(new[] { "5/5", "1/5", "5/5" }, Array.ConvertAll(cards, c => c.Substring(c.Length - 3)));
				Assert.StartsWith("Collect 5 stars", cards[0]);
				// The first card, the completed star quest, is claimed.
				game.Do("call Canvas/Achievements/Viewport/Content/Achievement(Clone) UIAchievement.OnClaim");
				Host.Quit();
				game.Start("ProgMap");
				game.Do("frames 2\ncall Canvas/Achievements UIPopup.Show\ncall Canvas/Achievements UIPanelAchievement.Refresh\nframes 2");
				// After a restart the claimed star quest sits behind the unfinished fish quest.
				Assert.StartsWith("Collect 5 stars", Cards(game, "Canvas/Achievements")[1]);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Sound and music settings: off, the next start plays no music and a tap no sound.
		[Fact]
		public void SoundManagerFollowsTheSoundAndMusicSettings()
		{
			using (GameRun game = new GameRun("FirstScene"))
			{
				game.Do("frames 2");
				// On start-up the music plays and OpenSound is the first sound.
				Assert.True(SoundManager.Instance.m_MusicSource.isPlaying);
				Assert.Equal("OpenSound", SoundManager.Instance.m_SoundSource.lastPlayed.name);
				// Turning music off mutes it at once, within one frame.
				game.Do("call GameManager GameManager.SetSoundState 0\ncall GameManager GameManager.SetMusicState 0\nframes 1");
				Assert.True(SoundManager.Instance.m_MusicSource.mute);
				Host.Quit();
				game.Start("FirstScene");
				// After restarting with both settings off, the test goes through the map into a
				// level popup; no music plays and no sound is recorded, even after the tap.
				game.Do("frames 140\ncall Title FirstScene.OnPlay\nwait 0.6\ntap -2 0");
				Assert.True(Active("Canvas/LevelInfo"));
				Assert.False(SoundManager.Instance.m_MusicSource.isPlaying);
				Assert.Null(SoundManager.Instance.m_SoundSource.lastPlayed);
				Assert.Equal(0, Host.ErrorCount);
			}
		}
	}
}
