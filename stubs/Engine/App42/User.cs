// Stand-in for the App42 Cloud API SDK (ShepHertz): a user account and its profile.
namespace com.shephertz.app42.paas.sdk.csharp.user {
	public class User {
		internal string m_UserName;
		internal string m_Email;
		private Profile m_Profile;

		internal User(string userName, string email) {
			m_UserName = userName;
			m_Email = email;
		}

		public Profile GetProfile() { return m_Profile; }

		public void SetProfile(Profile profile) { m_Profile = profile; }

		// What the service hands out: a copy, so only a service call changes what it keeps.
		internal User Copy() {
			User u = new User(m_UserName, m_Email);
			if (m_Profile != null) u.m_Profile = m_Profile.Copy();
			return u;
		}

		public class Profile {
			internal string m_FirstName;
			internal string m_LastName;

			public void SetFirstName(string firstName) { m_FirstName = firstName; }

			public void SetLastName(string lastName) { m_LastName = lastName; }

			internal Profile Copy() { return (Profile)MemberwiseClone(); }
		}
	}
}
