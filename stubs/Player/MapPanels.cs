// Parts of the map and loading scenes: UI labels, popups, scroll panels with their row prefabs, the loading bar.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static Text Label(string name, GameObject parent)
		{
			return Build.Ui(name, parent, typeof(Text)).GetComponent<Text>();
		}

		static StyleText Style(string name, GameObject parent)
		{
			return Build.Ui(name, parent, typeof(Text), typeof(StyleText)).GetComponent<StyleText>();
		}

		static Image Img(string name, GameObject parent)
		{
			return Build.Ui(name, parent, typeof(Image)).GetComponent<Image>();
		}

		/// <summary>An inactive popup: UIPopup and the given components, shown by UIPopup.Show.</summary>
		static GameObject Popup(string name, GameObject parent, params Type[] components)
		{
			Type[] all = new Type[components.Length + 1];
			all[0] = typeof(UIPopup);
			components.CopyTo(all, 1);
			return Build.Ui(name, parent, all).Off();
		}

		/// <summary>A UI prefab (its root has a RectTransform, as the rows the panels lay out).</summary>
		static GameObject UiPrefab(string name, Action<GameObject> build, params Type[] components)
		{
			bool was = Host.BuildingAssets;
			Host.BuildingAssets = true;
			try
			{
				GameObject go = Build.Ui(name, null, components);
				build(go);
				return go;
			}
			finally { Host.BuildingAssets = was; }
		}

		/// <summary>A scrolling popup panel/Viewport/Content; returns Content, where the rows go.</summary>
		static RectTransform ScrollPanel(GameObject panel)
		{
			return Build.Ui("Content", Build.Ui("Viewport", panel)).GetComponent<RectTransform>();
		}

		static FriendAvatar AvatarImage(GameObject parent)
		{
			return Build.Ui("Avatar", parent, typeof(Image), typeof(FriendAvatar)).GetComponent<FriendAvatar>();
		}

		static UILoadingBar LoadingBar(GameObject parent)
		{
			UILoadingBar bar = Build.Ui("LoadingBar", parent, typeof(UILoadingBar)).GetComponent<UILoadingBar>();
			bar.m_ProgressImage = Img("Progress", bar.gameObject).GetComponent<RectTransform>();
			bar.m_EndPos = 400f;
			return bar;
		}

		/// <summary>The numbers of the level files in Assets/Resources/level, in order.</summary>
		static List<int> LevelFiles()
		{
			List<int> levels = new List<int>();
			string dir = Path.Combine("Assets", "Resources", "level");
			int n;
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir, "*.json"))
					if (int.TryParse(Path.GetFileNameWithoutExtension(f), out n) && n > 0) levels.Add(n);
			levels.Sort();
			return levels;
		}

		/// <summary>The ask-for-lives popup (UIAskForLives), shown when a level is opened with no lives.</summary>
		static UIPopup AskForLivesPopup(GameObject parent, UIPopup shop)
		{
			GameObject go = Popup("AskForLives", parent, typeof(UIAskForLives));
			UIAskForLives ask = go.GetComponent<UIAskForLives>();
			ask.m_LivesText = Label("Lives", go);
			ask.m_TimerText = Label("Timer", go);
			ask.m_PriceText = Label("Price", go);
			ask.m_ShopPopup = shop;
			return go.GetComponent<UIPopup>();
		}

		/// <summary>The friends panel (UIPanelAsk): ask friends for lives or invite them, one row per friend.</summary>
		static UIPopup FriendsPopup(GameObject parent)
		{
			GameObject go = Popup("Friends", parent, typeof(UIPanelAsk));
			UIPanelAsk ask = go.GetComponent<UIPanelAsk>();
			ask.m_FriendPrefab = UiPrefab("Friend", row =>
			{
				UIFriendSelector f = row.GetComponent<UIFriendSelector>();
				f.m_FriendAvatar = AvatarImage(row);
				f.m_NameText = Label("Name", row);
				f.m_Icon = Img("Check", row);
			}, typeof(UIFriendSelector));
			ask.m_PanelIngame = Build.Ui("Ingame", go);
			ask.m_PanelInviteAble = Build.Ui("InviteAble", go);
			ask.m_IngameRoot = ScrollPanel(ask.m_PanelIngame);
			ask.m_InviteAbleRoot = ScrollPanel(ask.m_PanelInviteAble);
			ask.m_CheckIngame = Img("Check", Build.Ui("IngameTab", go));
			ask.m_CheckInviteAble = Img("Check", Build.Ui("AllTab", go));
			ask.m_Title = Style("Title", go);
			ask.m_ButtonText = Style("Label", Build.Ui("Ask", go));
			return go.GetComponent<UIPopup>();
		}

		/// <summary>A quest card prefab: UIQuest (daily quests) or UIAchievement (with its completed mark).</summary>
		static GameObject QuestRow<T>() where T : MonoBehaviour
		{
			return UiPrefab(typeof(T).Name.Substring(2), row =>
			{
				RectTransform bar = Img("Progress", row).GetComponent<RectTransform>();
				bar.sizeDelta = new Vector2(600f, 40f);
				Text progress = Label("ProgressText", row), description = Label("Description", row);
				UIQuest q = row.GetComponent<UIQuest>();
				UIAchievement a = row.GetComponent<UIAchievement>();
				if (q != null) { q.m_ImageProgress = bar; q.m_TextProgress = progress; q.m_TextDescription = description; }
				if (a != null)
				{
					a.m_ImageProgress = bar; a.m_TextProgress = progress; a.m_TextDescription = description;
					a.m_CompletedMark = Img("Completed", row).gameObject;
				}
			}, typeof(T));
		}

		/// <summary>The map's panels that no other scene holds: lives, coins, free stuff, inbox, achievements,
		/// daily quests.</summary>
		static void MapPanels(GameObject canvas)
		{
			UILivesBar lives = Build.Ui("LivesBar", canvas, typeof(UILivesBar)).GetComponent<UILivesBar>();
			lives.m_UITextLives = Label("Lives", lives.gameObject);
			lives.m_UITextTimer = Label("Timer", lives.gameObject);
			lives.m_ButtonAdd = Build.Ui("Add", lives.gameObject, typeof(Image), typeof(Button)).GetComponent<Button>();
			Build.Ui("Coins", canvas, typeof(Text), typeof(UICoinListener));
			Popup("FreeStuff", canvas, typeof(UIFreeStuff));

			GameObject box = Popup("MessageBox", canvas, typeof(UIMessageBox));
			box.GetComponent<UIMessageBox>().m_MessageText = Label("Text", box);
			GameObject inbox = Popup("Inbox", canvas, typeof(UIPanelMessage));
			UIPanelMessage message = inbox.GetComponent<UIPanelMessage>();
			message.m_Root = ScrollPanel(inbox);   // rows are three levels under the panel, as UIRequest expects
			message.m_NoMessageText = Label("NoMessage", inbox).gameObject;
			message.m_MessageBox = box.GetComponent<UIMessageBox>();
			message.m_RequestPrefab = UiPrefab("Request", row =>
			{
				UIRequest r = row.GetComponent<UIRequest>();
				r.m_Text = Label("Text", row);
				r.m_FriendAvatar = AvatarImage(row);
				r.m_ButtonText = Style("Label", Build.Ui("Button", row, typeof(Image)));
			}, typeof(UIRequest));

			GameObject achievements = Popup("Achievements", canvas, typeof(UIPanelAchievement));
			achievements.GetComponent<UIPanelAchievement>().m_Root = ScrollPanel(achievements);
			achievements.GetComponent<UIPanelAchievement>().m_AchievementPrefab = QuestRow<UIAchievement>();
			GameObject quests = Popup("DailyQuest", canvas, typeof(UIPanelDailyQuest));
			quests.GetComponent<UIPanelDailyQuest>().m_Root = ScrollPanel(quests);
			quests.GetComponent<UIPanelDailyQuest>().m_QuestPrefab = QuestRow<UIQuest>();
		}
	}
}
