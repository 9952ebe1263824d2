// The scene LoadingScene, built in code as Unity would load it from its scene file:
// the loading screen between the map and a level.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		// The loading screen between the map and a level. Its appear and disappear clips end with the
		// animation events that do the scene switch and unload the loading screen.
		static void LoadingScene()
		{
			GameObject root = Build.Ui("LoadingCanvas", null, typeof(UILoadingScene));
			RuntimeAnimatorController anim = new RuntimeAnimatorController("Loading") { defaultState = "LoadingAppear" };
			anim.AddState("LoadingAppear", 0.5f, null, "OnAppearAnimEnded");
			anim.AddState("LoadingDisAppear", 0.5f, null, "OnDisAppearAnimEnded");
			root.Anim(anim);
			UILoadingScene loading = root.GetComponent<UILoadingScene>();
			loading.m_LoadingBar = LoadingBar(root);
			// Inactive: UILoadingScene.Start sets the loader's path before the loader starts.
			GameObject tut = Build.Ui("Tutorial", root, typeof(Image), typeof(MyImageLoader)).Off();
			tut.GetComponent<MyImageLoader>().m_Type = LoaderType.IMAGE;
			loading.m_TutImage = tut.GetComponent<Image>();
			// One picture per tip (GlobalConfig.sTipString has 10).
			loading.m_TutSpritePath = new string[GlobalConfig.sTipString.Length];
			for (int i = 0; i < loading.m_TutSpritePath.Length; i++) loading.m_TutSpritePath[i] = "tutorial" + (i + 1);
			loading.m_TipText = Style("Tip", root);
		}
	}
}
