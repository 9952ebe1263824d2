// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the access token of the signed-in player.
namespace Facebook.Unity {
	public class AccessToken {
		internal AccessToken(string userId) { UserId = userId; }

		// Null when no one is signed in.
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; private set; }

		public override string ToString() { return "AccessToken(" + UserId + ")"; }
	}
}
