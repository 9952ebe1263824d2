// The scene FirstScene, built in code as Unity would load it from its scene file:
// the persistent managers, the loading bar, Play and Facebook.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		// The title screen: the loading bar while the map loads behind it, then Play (and Facebook).
		static void FirstScene()
		{
			Managers();
			Build.Go("Main Camera", null, typeof(Camera)).tag = "MainCamera";
			GameObject title = Build.Ui("Title", null, typeof(global::FirstScene));
			global::FirstScene first = title.GetComponent<global::FirstScene>();
			first.m_LoadingBar = LoadingBar(title);
			first.m_PlayButton = Build.Ui("Play", title, typeof(Image), typeof(Button)).Off();
			first.m_FacebookButton = Build.Ui("Facebook", title, typeof(Image), typeof(Button)).Off();
		}
	}
}
