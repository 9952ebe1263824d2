// Stand-in for the App42 Cloud API SDK (ShepHertz): the entry point that hands out the services. The
// services keep their users and documents in App42Data and answer at once through App42CallBack.
namespace com.shephertz.app42.paas.sdk.csharp {
	public class App42API {
		public static void Initialize(string apiKey, string secretKey) { }

		public static user.UserService BuildUserService() { return new user.UserService(); }

		public static storage.StorageService BuildStorageService() { return new storage.StorageService(); }

		// A fresh service for the next run in this process (called by Host.Reset).
		internal static void ResetService() { App42Data.Reset(); }
	}
}
