// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB, a sign-in, graph and app-request service
// answered from the account file named by the environment variable FB_ACCOUNT_FILE, written by whoever
// runs the game. Its shape (friends with "installed": false are the invitable friends):
// { "id": "100", "first_name": "Ann", "last_name": "Lee",
//   "friends": [ { "id": "101", "name": "Bob Ray", "picture": "https://example.com/101.png", "installed": true } ],
//   "apprequests": [ { "id": "900", "from": { "id": "101", "name": "Bob Ray" }, "data": "SendLive", "message": "Have a life" } ] }
// A request's "to" ({ "id", "name" }) is optional; without it the request is addressed to the signed-in player.
// Login answers on the next frame; without the variable or the file, it answers cancelled. Changes (deleted or sent requests) stay in memory.
// As the SDK keeps its token on the device, the signed-in id is kept in the file fb_session under
// Application.persistentDataPath: FB.Init signs that user in again while the account file is there; LogOut forgets it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity {
	public static class FB {
		private static JsonObject m_Account;	// the signed-in account, read from the file at login
		private static int m_SentCount;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return m_Account != null; } }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity) {
			IsInitialized = true;
			string file = Environment.GetEnvironmentVariable("FB_ACCOUNT_FILE");
			if (File.Exists(SessionFile()) && !string.IsNullOrEmpty(file) && File.Exists(file)) SignIn(file);
			if (onInitComplete != null) onInitComplete();
		}

		// App-activation analytics event: nothing to record here.
		public static void ActivateApp() { }

		// The login dialog answers on a later frame, as the SDK's does.
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
			FBDialog.Open(() => LogIn(permissions, callback));
		}

		private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
			string file = Environment.GetEnvironmentVariable("FB_ACCOUNT_FILE");
			FBResult result = new FBResult();
			if (string.IsNullOrEmpty(file) || !File.Exists(file)) {
				result.RawResult = "{\"cancelled\":true}";
			} else {
				SignIn(file);
				File.WriteAllText(SessionFile(), AccessToken.CurrentAccessToken.UserId);
				result.AccessToken = AccessToken.CurrentAccessToken;
				result.RawResult = new JsonObject { ["user_id"] = AccessToken.CurrentAccessToken.UserId, ["granted_permissions"] = string.Join(",", permissions) }.ToJsonString();
			}
			if (callback != null) callback(result);
		}

		private static void SignIn(string file) {
			m_Account = JsonNode.Parse(File.ReadAllText(file)).AsObject();
			AccessToken.CurrentAccessToken = new AccessToken(Str(m_Account["id"]));
		}

		private static string SessionFile() { return Path.Combine(Application.persistentDataPath, "fb_session"); }

		// A fresh service for the next run in this process (called by Host.Reset); the device keeps the session file.
		internal static void ResetService() {
			m_Account = null;
			AccessToken.CurrentAccessToken = null;
			IsInitialized = false;
			m_SentCount = 0;
		}

		public static void LogOut() {
			m_Account = null;
			AccessToken.CurrentAccessToken = null;
			File.Delete(SessionFile());
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback) {
			FBResult result = new FBResult();
			string path = query.TrimStart('/').Split('?')[0];
			JsonNode answer = null;
			if (!IsLoggedIn) result.Error = "Not logged in";
			else if (method == HttpMethod.DELETE) answer = DeleteRequest(path);
			else if (method == HttpMethod.GET && path == "me") answer = Me();
			else if (method == HttpMethod.GET && path == "me/invitable_friends") answer = Data(Friends(false));
			else if (method == HttpMethod.GET && path == "me/apprequests") answer = Data(Requests());
			if (answer == null && result.Error == null) result.Error = "Unknown object or path: " + method + " " + query;
			result.RawResult = answer != null ? answer.ToJsonString() : new JsonObject { ["error"] = new JsonObject { ["message"] = result.Error } }.ToJsonString();
			if (callback != null) callback(result);
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
			int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback) {
			FBResult result = new FBResult();
			if (!IsLoggedIn) {
				result.Error = "Not logged in";
				result.RawResult = new JsonObject { ["error"] = new JsonObject { ["message"] = result.Error } }.ToJsonString();
			} else {
				string id = "request" + (++m_SentCount);
				JsonArray recipients = new JsonArray();
				if (to != null) foreach (string r in to) recipients.Add(r);
				if (m_Account["sent_requests"] == null) m_Account["sent_requests"] = new JsonArray();
				m_Account["sent_requests"].AsArray().Add(new JsonObject { ["id"] = id, ["to"] = recipients.DeepClone(), ["message"] = message, ["data"] = data, ["title"] = title });
				Debug.Log("FB.AppRequest " + id + " to " + recipients.ToJsonString() + ": " + message + " (data " + data + ", title " + title + ")");
				result.RawResult = new JsonObject { ["request"] = id, ["to"] = recipients }.ToJsonString();
			}
			if (callback != null) callback(result);
		}

		private static JsonObject Me() {
			return new JsonObject { ["id"] = Str(m_Account["id"]), ["first_name"] = Str(m_Account["first_name"]),
				["last_name"] = Str(m_Account["last_name"]), ["friends"] = Data(Friends(true)) };
		}

		private static JsonObject Data(JsonArray items) { return new JsonObject { ["data"] = items }; }

		private static JsonArray Friends(bool installed) {
			JsonArray list = new JsonArray();
			foreach (JsonNode f in List("friends")) {
				bool has = f["installed"] == null || f["installed"].GetValue<bool>();
				if (has != installed) continue;
				list.Add(new JsonObject { ["name"] = Str(f["name"]), ["id"] = Str(f["id"]),
					["picture"] = new JsonObject { ["data"] = new JsonObject { ["url"] = Str(f["picture"]) } } });
			}
			return list;
		}

		// Pending requests, addressed to their own "to" or else to the signed-in player.
		private static JsonArray Requests() {
			JsonArray list = new JsonArray();
			string me = (Str(m_Account["first_name"]) + " " + Str(m_Account["last_name"])).Trim();
			foreach (JsonNode r in List("apprequests")) {
				JsonObject o = r.DeepClone().AsObject();
				if (o["to"] == null) o["to"] = new JsonObject { ["id"] = Str(m_Account["id"]), ["name"] = me };
				list.Add(o);
			}
			return list;
		}

		private static JsonNode DeleteRequest(string id) {
			JsonArray requests = List("apprequests");
			foreach (JsonNode r in requests) {
				if (Str(r["id"]) == id) {
					requests.Remove(r);
					return new JsonObject { ["success"] = true };
				}
			}
			return null;
		}

		private static JsonArray List(string key) {
			if (m_Account[key] == null) m_Account[key] = new JsonArray();
			return m_Account[key].AsArray();
		}

		private static string Str(JsonNode n) { return n == null ? null : n.ToString(); }
	}

	// A hidden object that answers an open dialog in its next Update.
	internal class FBDialog : MonoBehaviour {
		private static FBDialog m_Runner;
		private Action m_Answer;

		internal static void Open(Action answer) {
			if (m_Runner == null) {
				GameObject go = new GameObject("~FBDialog");
				m_Runner = go.AddComponent<FBDialog>();
				DontDestroyOnLoad(go);
			}
			m_Runner.m_Answer = answer;
		}

		void Update() {
			Action answer = m_Answer;
			m_Answer = null;
			if (answer != null) answer();
		}
	}
}
