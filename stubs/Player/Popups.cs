// Popups that more than one scene holds (the map and the play scene): level info, shop, booster purchase.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>The shop popup (UIShop + UIPopup), inactive, under parent.</summary>
		static UIPopup ShopPopup(GameObject parent)
		{
			return Popup("Shop", parent, typeof(UIShop)).GetComponent<UIPopup>();
		}

		/// <summary>The booster purchase popup (UIPanelBooster + UIPopup), inactive, under parent.</summary>
		static UIPopup BoosterPopup(GameObject parent, UIPopup shop)
		{
			GameObject go = Popup("Booster", parent, typeof(UIPanelBooster));
			UIPanelBooster booster = go.GetComponent<UIPanelBooster>();
			booster.m_BoostImage = Img("Boost", go);
			booster.m_BoostSprites = Build.Sprites("boost", 4);
			booster.m_StartBoostSprites = Build.Sprites("startboost", 3);
			booster.m_BoostDescription = Label("Description", go);
			booster.m_CurrentCoinText = Label("Coins", go);
			booster.m_BuyText = Style("Label", Build.Ui("Buy", go, typeof(Image)));
			booster.m_ShopPopup = shop;
			booster.m_FlyCoin = Build.Ui("FlyCoin", go, typeof(Text), typeof(FlyCoin)).Off().GetComponent<FlyCoin>();
			booster.m_FlyCoin.m_AmountText = booster.m_FlyCoin.GetComponent<Text>();
			return go.GetComponent<UIPopup>();
		}

		/// <summary>The level popup (UILevelInfo + UIPopup), inactive, under parent, with its start boosts,
		/// star bar, buy-life and invite popups.</summary>
		static UILevelInfo LevelInfoPopup(GameObject parent, UIPopup shop, UIPopup booster)
		{
			GameObject go = Popup("LevelInfo", parent, typeof(UILevelInfo));
			UILevelInfo info = go.GetComponent<UILevelInfo>();
			info.m_LevelText = Style("Title", go);
			info.m_ModeSprite = Build.Sprites("mode", 4);
			info.m_ModeImage = Img("Mode", go);
			info.m_ModeDesText = Label("Description", go);
			info.m_PlayerBar = Build.Ui("PlayerBar", go, typeof(UIPlayerBar)).GetComponent<UIPlayerBar>();
			info.m_PlayerBar.m_ScoreText = Label("Score", info.m_PlayerBar.gameObject);
			info.m_MiniMap = Build.Ui("MiniMap", go, typeof(Image), typeof(MyImageLoader)).GetComponent<Image>();
			info.m_MiniMap.GetComponent<MyImageLoader>().m_Type = LoaderType.IMAGE;
			// One mini map per world of 15 levels, up to the last level file.
			List<int> levels = LevelFiles();
			info.m_MiniMapSpritePath = new string[levels.Count > 0 ? (levels[levels.Count - 1] - 1) / 15 + 1 : 1];
			for (int i = 0; i < info.m_MiniMapSpritePath.Length; i++) info.m_MiniMapSpritePath[i] = "minimap" + (i + 1);

			UIStarBar stars = Build.Ui("StarBar", go, typeof(UIStarBar)).GetComponent<UIStarBar>();
			stars.m_Stars = new GameObject[3];
			stars.m_StarsEffect = new GameObject[3];
			info.m_StartBoosts = new UIStartBoost[3];
			for (int i = 0; i < 3; i++)
			{
				stars.m_Stars[i] = Img("Star" + (i + 1), stars.gameObject).gameObject;
				stars.m_StarsEffect[i] = Img("Effect" + (i + 1), stars.gameObject).gameObject.Off();
				UIStartBoost boost = info.m_StartBoosts[i] = Build.Ui("Boost" + (i + 1), go, typeof(Image), typeof(UIStartBoost)).GetComponent<UIStartBoost>();
				boost.m_StartBoostID = i + 1;
				boost.m_TextLeft = Label("Left", boost.gameObject);
				boost.m_CheckImage = Img("Check", boost.gameObject);
				boost.m_BoostPopup = booster;
				boost.m_ShopPopup = shop;
			}
			info.m_BuyLifePopup = AskForLivesPopup(parent, shop);
			info.m_InvitePopup = FriendsPopup(parent);
			booster.GetComponent<UIPanelBooster>().m_UILevelInfo = info;
			return info;
		}
	}
}
