// Stand-in for the App42 Cloud API SDK (ShepHertz): the user service, with its accounts kept in App42Data.
using System.Collections.Generic;

namespace com.shephertz.app42.paas.sdk.csharp.user {
	/// <summary>
	/// Accounts and passwords live in App42Data, and both properties call Load before use, so the
	/// first call of the run reads the data file. Each call answers through the callback before
	/// returning, saves after a change, and hands out copies.
	/// </summary>
	public class UserService {
		private static Dictionary<string, User> Users { get { App42Data.Load(); return App42Data.Users; } }
		private static Dictionary<string, string> Passwords { get { App42Data.Load(); return App42Data.Passwords; } }

		public void CreateUser(string uName, string pwd, string emailAddress, App42CallBack requestCallback) {
			if (Users.ContainsKey(uName)) {
				requestCallback.OnException(new App42Exception("The request parameters are invalid. Username '" + uName + "' already exists."));
				return;
			}
			Users[uName] = new User(uName, emailAddress);
			Passwords[uName] = pwd;
			App42Data.Save();
			requestCallback.OnSuccess(Users[uName].Copy());
		}

		public void Authenticate(string uName, string pwd, App42CallBack requestCallback) {
			if (!Users.ContainsKey(uName)) {
				requestCallback.OnException(new App42NotFoundException("User by the name '" + uName + "' does not exist."));
			} else if (Passwords[uName] != pwd) {
				requestCallback.OnException(new App42Exception("UserName/Password did not match. Authentication Failed."));
			} else {
				requestCallback.OnSuccess(Users[uName].Copy());
			}
		}

		public void CreateOrUpdateProfile(User userObj, App42CallBack requestCallback) {
			User stored;
			if (!Users.TryGetValue(userObj.m_UserName, out stored)) {
				requestCallback.OnException(new App42NotFoundException("User by the name '" + userObj.m_UserName + "' does not exist."));
				return;
			}
			stored.SetProfile(userObj.GetProfile() == null ? null : userObj.GetProfile().Copy());
			App42Data.Save();
			requestCallback.OnSuccess(stored.Copy());
		}
	}
}
