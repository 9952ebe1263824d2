// The scene ProgMap, built in code as Unity would load it from its scene file:
// the progress map: level buttons, lives, coins and the map's popups.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		// The progress map: one LevelButton per level file, in world space (a tap at its position opens it),
		// and the map's popups and bars on the canvas.
		static void ProgMap()
		{
			Managers();
			Build.Go("Main Camera", null, typeof(Camera)).tag = "MainCamera";
			Build.Go("EventSystem", null, typeof(EventSystem));
			GameObject canvas = Build.Ui("Canvas", null, typeof(Canvas));
			UIPopup shop = ShopPopup(canvas);
			UIPopup booster = BoosterPopup(canvas, shop);
			UILevelInfo info = LevelInfoPopup(canvas, shop, booster);
			MapPanels(canvas);
			GameObject map = Build.Go("Map", null, typeof(UIProgMap));
			map.GetComponent<UIProgMap>().m_LevelInfo = info;

			RuntimeAnimatorController anim = new RuntimeAnimatorController("LevelButton") { defaultState = "lock" };
			anim.AddState("lock");
			anim.AddState("unlock", 1f, "0Idle");
			for (int star = 0; star <= 3; star++)
			{
				anim.AddState(star.ToString());
				anim.AddState(star + "Idle");
				if (star > 0) anim.AddState("0-" + star, 0.5f, star.ToString());
			}
			anim.AddState("avatarMenuSpreadOut", 0.2f);
			anim.AddState("avatarMenuSpreadOff", 0.2f);

			foreach (int n in LevelFiles())
			{
				// Levels zigzag up the map, 3 units apart in y: level n at (-2 or 2, 3(n-1)).
				GameObject go = Build.Go("Level" + n, map, typeof(LevelButton), typeof(SkeletonAnimator)).At(n % 2 == 0 ? 2f : -2f, 3f * (n - 1));
				LevelButton button = go.GetComponent<LevelButton>();
				button.m_LevelNumber = n;
				button.m_Type = LevelInfo.GetLevelInfo(n).m_LevelTarget.m_TargetType;
				button.m_Animator = go.Anim(anim);
				button.m_SkeletonAnimator = go.GetComponent<SkeletonAnimator>();
				button.m_LevelText = Build.Go("Label", go, typeof(SpriteRenderer), typeof(ChesireLabel)).GetComponent<ChesireLabel>();
				button.m_LevelText.m_ScoreText = Build.Go("Number", button.m_LevelText.gameObject, typeof(Text), typeof(ScoreText)).GetComponent<ScoreText>();
				button.m_FriendAvatarList = new FriendAvatar[4];
				for (int i = 0; i < 4; i++)
				{
					GameObject avatar = Build.Go("Avatar" + (i + 1), go, typeof(SpriteRenderer), typeof(FriendAvatar)).At(-0.9f + 0.6f * i, 1f).Off();
					Build.Go("Frame", avatar, typeof(SpriteRenderer));
					button.m_FriendAvatarList[i] = avatar.GetComponent<FriendAvatar>();
				}
			}
		}
	}
}
