// The scene TestScene, built in code as Unity would load it from its scene file: the test scene of the FxCookie effect.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void TestScene()
		{
			Managers();
			Build.Go("TestScene", null, typeof(global::TestScene));
		}
	}
}
