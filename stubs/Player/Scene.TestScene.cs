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
