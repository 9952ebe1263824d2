// Stand-in for Unity Ads (UnityEngine.Advertisements): ads are not supported on this platform.
namespace UnityEngine.Advertisements {
	public static class Advertisement {
		public static bool isSupported { get { return false; } }

		public static void Initialize(string gameId) { }
	}
}
