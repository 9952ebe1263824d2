// Stand-in for the App42 cloud's data: the users and JSON documents both services keep. With the environment
// variable APP42_DATA_FILE they are read from that JSON file when the service is first used and written back
// on each change; without it they are kept in memory for the run. The file's shape:
// { "users": [ { "name": "101", "password": "123456", "email": "101@players.example", "first_name": "Bob", "last_name": "Ray" } ],
//   "collections": { "SuperM3/PlayerProfile": [ { "m_FacebookID": "101", "m_CurrentLevel": "3", ... } ] } }
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace com.shephertz.app42.paas.sdk.csharp {
	internal static class App42Data {
		internal static readonly Dictionary<string, user.User> Users = new Dictionary<string, user.User>();
		internal static readonly Dictionary<string, string> Passwords = new Dictionary<string, string>();
		internal static readonly Dictionary<string, List<string>> Collections = new Dictionary<string, List<string>>();
		private static bool m_Loaded;

		private static string FilePath() { return Environment.GetEnvironmentVariable("APP42_DATA_FILE"); }

		// Called by each service call before it looks at the data.
		internal static void Load() {
			if (m_Loaded) return;
			m_Loaded = true;
			string file = FilePath();
			if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
			JsonNode data = JsonNode.Parse(File.ReadAllText(file));
			foreach (JsonNode u in data["users"] != null ? data["users"].AsArray() : new JsonArray()) {
				string name = u["name"].ToString();
				Users[name] = new user.User(name, u["email"] != null ? u["email"].ToString() : null);
				Passwords[name] = u["password"] != null ? u["password"].ToString() : "";
				if (u["first_name"] != null || u["last_name"] != null) {
					user.User.Profile profile = new user.User.Profile();
					if (u["first_name"] != null) profile.SetFirstName(u["first_name"].ToString());
					if (u["last_name"] != null) profile.SetLastName(u["last_name"].ToString());
					Users[name].SetProfile(profile);
				}
			}
			foreach (KeyValuePair<string, JsonNode> c in data["collections"] != null ? data["collections"].AsObject() : new JsonObject()) {
				List<string> docs = Collections[c.Key] = new List<string>();
				foreach (JsonNode d in c.Value.AsArray()) docs.Add(d.ToJsonString());
			}
		}

		// Called after each change.
		internal static void Save() {
			string file = FilePath();
			if (string.IsNullOrEmpty(file)) return;
			JsonArray users = new JsonArray();
			foreach (KeyValuePair<string, user.User> u in Users) {
				JsonObject o = new JsonObject { ["name"] = u.Key, ["password"] = Passwords[u.Key], ["email"] = u.Value.m_Email };
				if (u.Value.GetProfile() != null) {
					o["first_name"] = u.Value.GetProfile().m_FirstName;
					o["last_name"] = u.Value.GetProfile().m_LastName;
				}
				users.Add(o);
			}
			JsonObject collections = new JsonObject();
			foreach (KeyValuePair<string, List<string>> c in Collections) {
				JsonArray docs = new JsonArray();
				foreach (string d in c.Value) docs.Add(JsonNode.Parse(d));
				collections[c.Key] = docs;
			}
			File.WriteAllText(file, new JsonObject { ["users"] = users, ["collections"] = collections }.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
		}

		// A fresh service for the next run in this process (called by Host.Reset): the file is read again.
		internal static void Reset() {
			Users.Clear();
			Passwords.Clear();
			Collections.Clear();
			m_Loaded = false;
		}
	}
}
