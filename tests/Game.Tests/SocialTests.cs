/*
 * Drives the game's scenes through GameRun and checks its social features: login, the cloud
 * profile, friend lists and their caches, the requests inbox, and the analytics and ads output
 * written to the console. Account writes a fixture account as JSON into the run's data path and
 * points FB_ACCOUNT_FILE at it. The Cloud overloads save and read profile documents keyed by
 * m_FacebookID, standing for another device. Log captures what commands print, so tests can match
 * on log lines. The environment variable is shared process state, so each test sets its own and
 * Dispose puts the earlier value back.
 */
using System;
using System.IO;
using com.shephertz.app42.paas.sdk.csharp;
using Facebook.Unity;
using LitJson;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// xUnit builds a new instance for each test and disposes it afterwards, so every test starts
	/// from the value read before it ran.
	/// </summary>
	public class SocialTests : IDisposable
	{
		// The signed-in player Ann (100): two friends who play, three to invite, pending requests (one she sent).
		const string Ann = @"{'id':'100','first_name':'Ann','last_name':'Lee','friends':[
			{'id':'101','name':'Bob Ray','picture':'https://example.com/101.png','installed':true},
			{'id':'102','name':'Cid Moe','picture':'https://example.com/102.png','installed':true},
			{'id':'201','name':'Dee Fox','picture':'https://example.com/201.png','installed':false},
			{'id':'202','name':'Eve Kim','picture':'https://example.com/202.png','installed':false},
			{'id':'203','name':'Fay Orr','picture':'https://example.com/203.png','installed':false}],
			'apprequests':[{'id':'900','from':{'id':'101','name':'Bob Ray'},'data':'SendLive'},
			{'id':'901','from':{'id':'102','name':'Cid Moe'},'data':'AskLive'},
			{'id':'902','from':{'id':'103','name':'Gus Day'},'data':'SendLive'},
			{'id':'903','from':{'id':'100','name':'Ann Lee'},'to':{'id':'101','name':'Bob Ray'},'data':'AskLive'}]}";

		readonly string m_OldAccount = Environment.GetEnvironmentVariable("FB_ACCOUNT_FILE");

		/// <summary>
		/// A null saved value removes the variable instead of leaving the last test's file in
		/// place.
		/// </summary>
		public void Dispose() { Environment.SetEnvironmentVariable("FB_ACCOUNT_FILE", m_OldAccount); }

		static void Account(GameRun game, string json)
		{
			// CreateDirectory makes the run's data path if it is missing and returns it, so the
			// file always has a folder to go into.
			string file = Path.Combine(Directory.CreateDirectory(game.DataPath).FullName, "account.json");
			// The fixtures use single quotes so they fit in a verbatim string; swapping in double
			// quotes makes them JSON. With null json no file is written, but the variable is still
			// set.
			if (json != null) File.WriteAllText(file, json.Replace('\'', '"'));
			Environment.SetEnvironmentVariable("FB_ACCOUNT_FILE", file);
		}

		// Runs the commands and returns the game's log with their output.
		static string Log(GameRun game, string commands)
		{
			TextWriter old = Console.Out;
			StringWriter log = new StringWriter();
			// Output printed while the commands run lands first, then Do's own returned text;
			// finally restores the console even when Do throws.
			Console.SetOut(log);
			try { log.Write(game.Do(commands)); }
			finally { Console.SetOut(old); }
			return log.ToString();
		}

		// What another device saved in the cloud for this player.
		static void Cloud(string id, int level, int coin = 100)
		{
			PlayerProfile p = new PlayerProfile { m_FacebookID = id, m_CurrentLevel = level.ToString(), m_Coin = coin };
			// Level 3 gives stars 1, 2, 3 and scores 1000, 2000, 3000; i % 4 keeps stars within 0
			// to 3, so level 4 gets 0.
			for (int i = 1; i <= level; i++) { p.m_LevelStar.Add(i % 4); p.m_LevelScore.Add(1000 * i); }
			Cloud(id, p.ToJsonString());
		}

		static void Cloud(string id, string doc)
		{
			// Save-or-update on m_FacebookID means a second save for the same id replaces the
			// earlier document.
			App42API.BuildStorageService().SaveOrUpdateDocumentByKeyValue("SuperM3", "PlayerProfile", "m_FacebookID", id,
				doc, new ProfileManager.UnityCallBack(RequestID.RQ_SAVEPROFILE));
		}

		static PlayerProfile Cloud(string id)
		{
			ProfileManager.UnityCallBack cb = new ProfileManager.UnityCallBack(RequestID.RQ_GETFRIEND_PROFILE);
			App42API.BuildStorageService().FindDocumentByKeyValue("SuperM3", "PlayerProfile", "m_FacebookID", id, cb);
			// profileString is read as soon as the call returns; with no document found it stays
			// null and null is returned.
			return cb.profileString == null ? null : JsonMapper.ToObject<PlayerProfile>(cb.profileString);
		}

		// The map, then level 1's popup and its invite button, which logs in first.
		static void LoginFromMap(GameRun game)
		{
			// The three frames let the login and the panel it opens finish before the caller
			// asserts.
			game.Do("frames 60\ntap -2 0\ncall Canvas/LevelInfo UILevelInfo.OnInviteFriend\nframes 3");
		}

		// Login (FirstScene.OnFacebook) and the local profile written to the cloud, then read back on another device.
		[Fact]
		public void LoginSavesLocalProgressAndAnotherDeviceAdoptsIt()
		{
			// Carries the profile the first run uploaded into the second run, as if it came from
			// another device.
			string doc;
			using (GameRun game = new GameRun("FirstScene"))
			{
				Account(game, Ann);
				GameManager gm = GameManager.Instance;
				// Local progress before login: level 3, stars 3 and 2, score 1500 and 250 coins.
				// The second run expects exactly these back.
				gm.SetCurrentLevel(3); gm.SetLevelResult(1, 3); gm.SetLevelResult(2, 2); gm.SetLevelScore(1, 1500); gm.SetCoin(250);
				int synced = 0, status = 0;
				EventManager.StartListening("DataSyncComplete", () => synced++);
				EventManager.StartListening("FacebookStatusChanged", () => status++);
				game.Do("frames 200");
				Assert.True(Commands.Find("Title/Facebook").activeSelf);
				game.Do("call Title FirstScene.OnFacebook\nframes 3");
				// Each event must fire exactly once per login; a repeated event would fail here.
				Assert.Equal(new[] { 1, 1 }, new[] { synced, status });
				Assert.False(Commands.Find("Title/Facebook").activeSelf);
				Assert.Equal("100", PlayerPrefs.GetString("FacebookID"));
				// The saved name is the first and last name joined with no space.
				Assert.Equal("AnnLee", PlayerPrefs.GetString("PlayerName"));
				Assert.Equal(1, PlayerPrefs.GetInt("FacebookLogined"));
				// Reading the cloud right after login shows what the login uploaded.
				doc = Cloud("100").ToJsonString();
				Assert.Equal(0, Host.ErrorCount);
			}
			using (GameRun game = new GameRun("FirstScene"))
			{
				// The document goes into the cloud before login, so the new run's default local
				// state is replaced by it; level 3 was never played, so its result reads 0.
				Cloud("100", doc);
				Account(game, Ann);
				game.Do("frames 200\ncall Title FirstScene.OnFacebook\nframes 3");
				GameManager gm = GameManager.Instance;
				Assert.Equal(new[] { 3, 3, 2, 0, 1500, 250 }, new[] { gm.GetCurrentLevel(), gm.GetLevelResult(1), gm.GetLevelResult(2),
					gm.GetLevelResult(3), gm.GetLevelScore(1), gm.GetCoin() });
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Login from the invite button: progress made since the start beats an older cloud profile; the panel opens after login.
		[Fact]
		public void InviteLoginKeepsLaterLocalProgressAndOpensThePanel()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				Account(game, Ann);
				// The cloud holds level 2 with 500 coins. Local progress reaches level 4 with the
				// default 100 coins, and the whole local profile wins: coins stay 100 and the
				// cloud is updated to level 4.
				Cloud("100", 2, 500);
				game.Do("frames 2");
				GameManager.Instance.SetCurrentLevel(4);
				LoginFromMap(game);
				Assert.Equal(4, GameManager.Instance.GetCurrentLevel());
				Assert.Equal(100, GameManager.Instance.GetCoin());
				Assert.Equal("4", Cloud("100").m_CurrentLevel);
				Assert.True(Commands.Find("Canvas/Friends").activeSelf);
				Assert.Equal("Let's play together", game.Find<Text>("Canvas/Friends/Title").text);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Login without the account file: cancelled, nothing changes; login refused by the cloud: no loading popup stays.
		[Fact]
		public void LoginWithoutAccountIsCancelled()
		{
			using (GameRun game = new GameRun("FirstScene"))
			{
				// No file is written here, so the login has no account to read.
				Account(game, null);
				string log = Log(game, "frames 200\ncall Title FirstScene.OnFacebook\nframes 3");
				Assert.Contains("FB LOGIN FAILED", log);
				Assert.False(FB.IsLoggedIn);
				Assert.False(PlayerPrefs.HasKey("FacebookID"));
				Assert.False(ProfileManager.Instance.IsFacebookLogined());
				Assert.True(Commands.Find("Title/Facebook").activeSelf);
				Assert.Equal(0, Host.ErrorCount);
			}
			// The cloud refuses the account (its user 100 has another password): the loading popup goes.
			using (GameRun game = new GameRun("FirstScene"))
			{
				Account(game, Ann);
				// Creates user 100 with another password before the game tries to log in, so the
				// cloud rejects the login.
				App42API.BuildUserService().CreateUser("100", "other", "100@players.example", new ProfileManager.UnityCallBack(RequestID.RQ_SAVEPROFILE));
				game.Do("frames 200\ncall Title FirstScene.OnFacebook\nframes 3");
				Assert.False(Commands.Find("Canvas/FBLoading(Clone)").activeSelf);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Logout (ProfileManager.Disconnect).
		[Fact]
		public void DisconnectEndsTheSessionAndDropsTheCaches()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				Account(game, Ann);
				LoginFromMap(game);
				string cache = Path.Combine(Application.persistentDataPath, "cache");
				Assert.True(File.Exists(Path.Combine(cache, "friendlist.txt")));
				int status = 0;
				// The listener is added after login, so the single expected event comes from the
				// disconnect alone.
				EventManager.StartListening("FacebookStatusChanged", () => status++);
				game.Do("call GameManager ProfileManager.Disconnect");
				Assert.False(FB.IsLoggedIn);
				Assert.False(ProfileManager.Instance.IsFacebookLogined());
				Assert.Equal(1, status);
				foreach (string f in new[] { "friendlist.txt", "inviteablefriendlist.txt", "requestlist.txt" })
					Assert.False(File.Exists(Path.Combine(cache, f)));
				Assert.Equal(new[] { 0, 0, 0 }, new[] { ProfileManager.Instance.GetFriendCount(),
					ProfileManager.Instance.GetInviteAbleFriendCount(), ProfileManager.Instance.GetRequestCount() });
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Friends: lists from the graph, cached, and friends' levels from the cloud placing avatars on the map.
		[Fact]
		public void FriendsLevelsPlaceTheirAvatarsOnTheMap()
		{
			using (GameRun game = new GameRun("FirstScene"))
			{
				Account(game, Ann);
				// Both playing friends are at level 1, so level 1 shows their avatars and level 2
				// shows none.
				Cloud("101", 1);
				Cloud("102", 1);
				game.Do("frames 200\ncall Title FirstScene.OnFacebook\nframes 3\ncall Title FirstScene.OnPlay\nframes 60");
				string cache = Path.Combine(Application.persistentDataPath, "cache");
				// Only the two friends with the game installed go in the friend list; the three
				// others go in the invite list, starting with 201.
				Assert.Equal(2, JsonMapper.ToObject<Friend[]>(File.ReadAllText(Path.Combine(cache, "friendlist.txt"))).Length);
				Assert.Equal("201", JsonMapper.ToObject<InviteAbleFriend[]>(File.ReadAllText(Path.Combine(cache, "inviteablefriendlist.txt")))[0].id);
				// Friend pictures are downloaded into the cache as <id>.png.
				Assert.True(File.Exists(Path.Combine(cache, "102.png")));
				Assert.NotNull(game.Find<SpriteRenderer>("Map/Level1/Avatar2").sprite);
				Assert.False(Commands.Find("Map/Level1/Avatar3").activeSelf);
				Assert.False(Commands.Find("Map/Level2/Avatar1").activeSelf);
				// A tap on level 1's avatars spreads the avatar menu instead of opening the level
				// popup.
				game.Do("tap -2.6 0.7\nframes 15");
				Assert.Equal("avatarMenuSpreadOut", game.Find<Animator>("Map/Level1").currentState);
				Assert.False(Commands.Find("Canvas/LevelInfo").activeSelf);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Invite friends and ask for lives (UIPanelAsk), after a restart that keeps the session: the chosen ids and the message go out.
		[Fact]
		public void PanelSendsInvitesAndAsksToTheChosenFriends()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				Account(game, Ann);
				LoginFromMap(game);
				// Restarting the scene within the same run keeps the session, as the IsLoggedIn
				// check shows.
				game.Start("ProgMap");
				game.Do("frames 2");
				Assert.True(FB.IsLoggedIn);
				LoginFromMap(game);
				// With three friends to invite, one click on the second row leaves 201 and 203
				// chosen, and one click on the first in-game row leaves 102; so rows start
				// selected and a click takes a friend out.
				string log = Log(game, "call Canvas/Friends/InviteAble/Viewport/Content/Friend(Clone)#2 UIFriendSelector.OnClick\n" +
					"call Canvas/Friends UIPanelAsk.OnAsk\ncall Canvas/Friends UIPanelAsk.ShowAsAskLives\n" +
					"call Canvas/Friends UIPanelAsk.OnIngameFriends\ncall Canvas/Friends/Ingame/Viewport/Content/Friend(Clone) UIFriendSelector.OnClick\n" +
					"call Canvas/Friends UIPanelAsk.OnAsk");
				Assert.Contains("to [\"201\",\"203\"]: AnnLee invite you to play CandyLand (data , title Invite your friend to play!)", log);
				Assert.Contains("to [\"102\"]: AnnLee ask you for a live (data AskLive, title Ask your friend for lives)", log);
				Assert.Equal("Ask for lives", game.Find<Text>("Canvas/Friends/Title").text);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Inbox: pending requests listed; a life accepted, an ask answered with a life, a life at full lives kept for later.
		[Fact]
		public void InboxAcceptsLivesAndAnswersAsks()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				Account(game, Ann);
				LoginFromMap(game);
				// Closes the popup and takes one life, so the first accepted life brings lives
				// back to the full 5.
				game.Do("call Canvas/LevelInfo UILevelInfo.OnClose\ncall GameManager GameManager.DeduceLives\ncall Canvas/Inbox UIPopup.Show\nframes 2");
				// Path of the first row; once a request is handled, the next one moves up into it.
				const string row = "Canvas/Inbox/Viewport/Content/Request(Clone)";
				Assert.Equal("Bob Ray send you a live!!", game.Find<Text>(row + "/Text").text);
				game.Do("call " + row + " UIRequest.OnClick\nwait 1");
				Assert.Equal(5, GameManager.Instance.GetLives());
				Assert.Equal("Cid Moe ask you for a live!!", game.Find<Text>(row + "/Text").text);
				// Answering an ask sends a life back to the friend who asked.
				string log = Log(game, "call " + row + " UIRequest.OnClick\nwait 1");
				Assert.Contains("to [\"102\"]: AnnLee send you a live (data SendLive", log);
				// Lives are already full, so the life from 103 is kept: a message box shows and
				// the request stays listed and cached.
				game.Do("call " + row + " UIRequest.OnClick\nwait 1");
				Assert.Equal("Save it for later, you lives is full already.", game.Find<Text>("Canvas/MessageBox/Text").text);
				Assert.Equal("Gus Day send you a live!!", game.Find<Text>(row + "/Text").text);
				Assert.Contains("\"from\":\"103\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "cache", "requestlist.txt")));
				ProfileManager.Instance.CheckRequest();
				// Only the request from 103 remains; the request the player sent is not counted.
				Assert.Equal(1, ProfileManager.Instance.GetRequestCount());
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Analytics: start boosters bought and used, the level started and given up.
		[Fact]
		public void StartBoostersAndGivingUpPushTheirEvents()
		{
			using (GameRun game = new GameRun("ProgMap"))
			{
				// Buys and picks a start boost in level 1's popup, plays, then gives up, so one
				// log covers the buy, use, start and end events.
				string log = Log(game, "frames 60\ntap -2 0\ncall Canvas/LevelInfo/Boost1 UIStartBoost.OnClick\nframes 2\n" +
					"call Canvas/Booster UIPanelBooster.OnBuy\nwait 1.5\ncall Canvas/LevelInfo UILevelInfo.OnPlay\nwait 6\ncall Board Board.OnHomeConfirmed");
				Assert.Contains("Flurry event BuyPreboost {\"preBoostID\":1}", log);
				Assert.Contains("Flurry event UsePreboost {\"level\":1,\"tryCount\":1,\"preBoostID\":1}", log);
				Assert.Contains("Flurry event PlayLevel {\"level\":1,\"tryCount\":1}", log);
				Assert.Contains("Flurry event EndLevel {\"level\":1,\"tryCount\":1,\"result\":3,\"moveLeft\":3,\"continued\":false," +
					"\"preBoostUsed\":[1,0,0],\"boostUsed\":[0,0,0,0]}", log);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Analytics: an in-game booster bought and used, a continue bought, the level ended.
		[Fact]
		public void BoostersAndContinuePushTheirEvents()
		{
			using (GameRun game = new GameRun("PlayScene", 5))
			{
				string log = Log(game, "wait 4\ncall UIIngame UIIngame.OnBoosterSelect 1\nframes 2\ncall UIIngame/Booster UIPanelBooster.OnBuy\n" +
					"wait 1.5\ntap 0 -2.42\nwait 3");
				Assert.Contains("Flurry event BuyBoost {\"boostID\":1}", log);
				Assert.Contains("Flurry event UseBoost {\"level\":5,\"tryCount\":1,\"boostID\":0}", log);
				// The board asks this when the moves run out.
				log = Log(game, "call UIIngame UIIngame.AskForRebuy\ncall UIIngame/Continue UIContinue.OnYes\nwait 1.5\ncall Board Board.OnHomeConfirmed");
				Assert.Contains("Flurry event ContinueConfirm {\"level\":5,\"tryCount\":1,\"result\":true}", log);
				// 15 moves left: level 5's 10 moves plus the 5 the continue bought, since using
				// the booster cost no move.
				Assert.Contains("Flurry event EndLevel {\"level\":5,\"tryCount\":1,\"result\":3,\"moveLeft\":15,\"continued\":true," +
					"\"preBoostUsed\":[0,0,0],\"boostUsed\":[1,0,0,0]}", log);
				Assert.Equal(0, Host.ErrorCount);
			}
		}

		// Ads (GameManager.InitUnityAds) on this platform.
		[Fact]
		public void AdsAreNotSupportedHere()
		{
			// One frame is enough for startup to print the ads message.
			using (GameRun game = new GameRun("FirstScene"))
				Assert.Contains("Platform not supported", Log(game, "frames 1"));
		}
	}
}
