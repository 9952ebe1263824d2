// The scene PlayScene, built in code as Unity would load it from its scene file:
// the level: board, mission, HUD, tutorial and popups.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static void PlayScene()
		{
			// Started directly: the managers come with it, and the level is the one asked for (0: the current level).
			if (!GameManager.Instance)
			{
				Managers();
				Refrigerator fridge = Refrigerator.Instance;
				fridge.LevelToPlay = s_DirectLevel > 0 ? s_DirectLevel : PlayerPrefs.GetInt("CurrentLevel", 1);
				fridge.PreviousScene = "ProgMap";
				fridge.NextScene = "PlayScene";
			}
			Build.Go("Main Camera", null, typeof(Camera)).At(0f, 0f, -10f).tag = "MainCamera";
			Build.Go("EventSystem", null, typeof(EventSystem));

			// The HUD: UIIngame and the child tree the mission modes find by path.
			GameObject ui = Build.Ui("UIIngame", null, typeof(UIIngame));
			UIIngame ingame = ui.GetComponent<UIIngame>();
			GameObject bar = Build.Ui("ScoreBar", ui, typeof(UIScoreBar)).At(-4f, 6.5f);
			UIScoreBar scoreBar = bar.GetComponent<UIScoreBar>();
			scoreBar.m_StarRot = new[] { 90f, 30f, -30f, -90f };
			scoreBar.m_RotImage = HudImage(bar, "Needle");
			scoreBar.m_StartList = new[] { HudImage(bar, "Star1"), HudImage(bar, "Star2"), HudImage(bar, "Star3") };
			foreach (Image star in scoreBar.m_StartList) star.gameObject.SetActive(false);
			StyleText moves = HudStyleText(ui, "Moves");
			GameObject orders = Build.Ui("Orders", ui).Off();
			for (int i = 1; i <= 3; i++)
			{
				GameObject order = Build.Ui("Order" + i, orders, typeof(Order)).At(-6f + 3f * i, 3.6f);
				HudText(order, "Quantity");
				Build.Ui("Image", Build.Ui("Foo", order));
			}
			HudStyleText(Build.Ui("OrderBar", ui), "StyleText");
			GameObject dish = Build.Ui("CookieDish", ui).At(0f, 3.6f).Off();
			dish.Anim(s_CookieDishAnim);
			GameObject cookie = Build.Ui("Cookie", dish, typeof(Order));
			Build.Ui("Image", cookie);
			HudText(cookie, "Quantity");
			GameObject boss = Build.Ui("Boss", ui).Off();
			HudText(boss, "GreenLeft");
			HudText(boss, "RedLeft");
			GameObject boosters = Build.Ui("Boosters", ui).At(0f, -7f);
			ingame.m_BoostLeftText = new Text[4];
			ingame.m_BoostSelected = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				GameObject b = Build.Ui("Booster" + (i + 1), boosters);
				ingame.m_BoostLeftText[i] = HudText(b, "Left");
				ingame.m_BoostSelected[i] = Build.Ui("Selected", b).Off();
			}
			GameObject tutorial = Build.Ui("Tutorial", ui, typeof(UITutorial)).Off();
			foreach (int step in new[] { 11, 12, 13, 14, 21, 211, 31, 32, 41, 42, 43 }) Build.Ui(step.ToString(), tutorial).Off();
			ingame.m_Tutorial = tutorial.GetComponent<UITutorial>();

			UIPopup shop = ShopPopup(ui);
			ingame.m_BoosterPopup = BoosterPopup(ui, shop);
			GameObject cont = Build.Ui("Continue", ui, typeof(UIPopup), typeof(UIContinue)).Off();
			UIContinue continuePanel = cont.GetComponent<UIContinue>();
			continuePanel.m_UIShopPopup = shop;
			continuePanel.m_FlyCoin = Build.Ui("FlyCoin", cont, typeof(FlyCoin)).Off().GetComponent<FlyCoin>();
			continuePanel.m_FlyCoin.m_AmountText = HudText(continuePanel.m_FlyCoin.gameObject, "Amount");
			ingame.m_ContinuePopup = cont.GetComponent<UIPopup>();
			GameObject result = Build.Ui("Result", ui, typeof(UIPopup), typeof(UIPanelResult)).Off();
			UIPanelResult panel = result.GetComponent<UIPanelResult>();
			panel.m_TitleText = HudText(result, "Title");
			panel.m_ScoreText = HudText(result, "Score");
			panel.m_StarBar = Build.Ui("StarBar", result, typeof(UIStarBar)).GetComponent<UIStarBar>();
			panel.m_StarBar.m_Stars = new GameObject[3];
			panel.m_StarBar.m_StarsEffect = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				panel.m_StarBar.m_Stars[i] = HudImage(panel.m_StarBar.gameObject, "Star" + (i + 1)).gameObject;
				panel.m_StarBar.m_StarsEffect[i] = Build.Ui("StarEffect" + (i + 1), panel.m_StarBar.gameObject).Off();
			}
			panel.m_LevelInfo = LevelInfoPopup(ui, shop, ingame.m_BoosterPopup);

			// Board: its size stays 0 until the level loads (Board.Start releases the old board first).
			GameObject boardGo = Build.Go("Board", null, typeof(Board));
			Board board = boardGo.GetComponent<Board>();
			board.m_CellPrefab = s_CellPrefab;
			board.m_TilePrefab = s_TilePrefab;
			board.m_CellBorderPrefab = s_CellBorderPrefab;
			Build.Go("Scrambler", boardGo).Off().Anim(s_ScramblerAnim);
			board.m_Background = LoaderSprite(boardGo, "Background");
			board.m_Background.gameObject.SetActive(false);
			board.m_MiniMap = LoaderSprite(boardGo, "MiniMap");
			board.m_MiniMapSprite = new string[(GlobalConfig.MAX_LEVEL - 1) / 15 + 1];
			for (int i = 0; i < board.m_MiniMapSprite.Length; i++) board.m_MiniMapSprite[i] = "minimap" + (i + 1);
			board.m_FXSelect = Build.Go("FXSelect", boardGo).Off();
			board.m_FXSelect.Anim(s_FXSelectAnim);
			board.m_EndGaneText = Build.Go("EndGameText", boardGo).Off();
			board.m_FxStarPrefab = s_FxStarPrefab;
			board.m_TestingDashboard = Build.Go("TestingDashboard", boardGo, typeof(Text), typeof(TestingDashboard)).Off().GetComponent<TestingDashboard>();
			board.m_TestingDashboard.m_Text = board.m_TestingDashboard.GetComponent<Text>();

			// The Cheshire mode, switched on by MissionManager.EnterCheshrieMode.
			GameObject cheshireGo = Build.Go("CheshireMode", null, typeof(CheshireMode));
			CheshireMode cheshireMode = cheshireGo.GetComponent<CheshireMode>();
			GameObject cheshireOrder = Build.Go("Order", cheshireGo, typeof(CheshireOrder)).At(0f, 3.6f);
			HudText(cheshireOrder, "Quantity");
			cheshireMode.m_Order = cheshireOrder.GetComponent<CheshireOrder>();
			cheshireMode.m_OrdersTaget = Build.Go("Image", cheshireOrder).transform;
			GameObject cat = Build.Go("Cheshire", cheshireGo, typeof(MeshRenderer), typeof(Cheshire)).At(0f, 4.6f);
			cheshireMode.m_Cheshire = cat.GetComponent<Cheshire>();
			cheshireMode.m_Cheshire.m_Animator = cat.Anim(s_CheshireAnim);
			cheshireMode.m_Dishes = Build.Go("Dishes", cheshireGo);
			cheshireGo.SetActive(false);

			MissionManager mission = Build.Go("MissionManager", null, typeof(MissionManager)).GetComponent<MissionManager>();
			mission.m_TextMoves = moves;
			mission.m_ScoreBar = scoreBar;
			mission.m_EndGamePopup = result;
			mission.m_GameModePrefab = s_ModePrefabs;
			mission.m_CheshireMode = cheshireMode;
		}

		static Image HudImage(GameObject parent, string name)
		{
			return Build.Ui(name, parent, typeof(Image)).GetComponent<Image>();
		}

		static Text HudText(GameObject parent, string name)
		{
			return Build.Ui(name, parent, typeof(Text)).GetComponent<Text>();
		}

		/// <summary>A StyleText with the Animator its "Hightlight" trigger needs.</summary>
		static StyleText HudStyleText(GameObject parent, string name)
		{
			GameObject go = Build.Ui(name, parent, typeof(Text), typeof(StyleText));
			go.Anim(s_HighlightAnim);
			return go.GetComponent<StyleText>();
		}

		/// <summary>A sprite that MyImageLoader fills from Resources "Textures/&lt;m_Path&gt;".</summary>
		static SpriteRenderer LoaderSprite(GameObject parent, string name)
		{
			return Build.Go(name, parent, typeof(SpriteRenderer), typeof(MyImageLoader)).GetComponent<SpriteRenderer>();
		}
	}
}
