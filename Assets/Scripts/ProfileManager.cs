/*
 * Links the player's Facebook login to an App42 user account and keeps the level-progress profile
 * and the friend data in step between the device, App42 storage and the Facebook Graph API. Start
 * builds the App42 services, loads the cached lists and starts Facebook. A login leads to
 * Authenticate, and its UnityCallBack result runs SetUser and OnAuthenticated, which starts the
 * SyncData coroutine. SyncData fetches the cloud profile, keeps the one with the higher level,
 * uploads it, then calls GetMyInfo, which fills the friend lists, starts the avatar and level
 * downloads and reads pending requests. App42 callbacks reach this object through the static
 * Instance set in Awake, so Awake must run before any request completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using SimpleJSON;
using LitJson;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using com.shephertz.app42.paas.sdk.csharp.user;
using System;

public class ProfileManager : MonoBehaviour {

	//-------------------------- Singleton Pattern ------------------------------

	private static ProfileManager m_sInstnace = null;
	public static ProfileManager Instance
	{
		get { return m_sInstnace; }
	}

	//-------------------------- Application Methods ----------------------------

	private void Awake()
	{
		// If a second instance wakes, it replaces the first as the target of every App42 callback.
		m_sInstnace = this;
	}
		
	private void Start () 
	{
		m_DeviceID = SystemInfo.deviceUniqueIdentifier;
		App42API.Initialize("YOUR_APP42_API_KEY", "YOUR_APP42_SECRET_KEY"); //Initalize APP42
		m_UserService = App42API.BuildUserService();
		m_StorageService = App42API.BuildStorageService();

		//create cache folder
		if(!System.IO.Directory.Exists(GetCacheFolderPath()))
		{
			// File.WriteAllText and WriteAllBytes do not create folders, so every cache write
			// below depends on this folder existing.
			System.IO.Directory.CreateDirectory(GetCacheFolderPath());
		}

		//Player Profile
		m_LocalProfile = new PlayerProfile();
		m_LocalProfile.LoadLocalProfile();

		//Load Cached friendlist in APP DATA
		LoadCachedFriendList ();
		// The cached lists are loaded before Facebook starts, so friends and requests from the
		// last session are available before any network reply.
		LoadInviteAbleCachedFriendList ();
		LoadCachedRequestList ();

		//First Login with facebook to make player session
		if (!FB.IsInitialized) {
			// InitCallback runs when the SDK is ready; if it is already initialized, it is called
			// directly so the session check still happens.
			FB.Init (InitCallback, OnHideUnity);
		} else {
			InitCallback ();
		}

		// Quests and the daily gift are set up without waiting for a login.
		m_QuestManager.Load ();
		m_DailyGift.OnUserLogged ();
	}

	private void Update()
	{
		
	}
	//--------------------------------- Facebook Connect -------------------------------

	public delegate void OnFaceBookLogined();
	private OnFaceBookLogined m_LoginCallback;

	/// <summary>
	/// Called when the Facebook SDK is initialized. Authenticates if already logged in.
	/// </summary>
	public void InitCallback()
	{
		if (FB.IsInitialized) {
			// Signal an app activation App Event
			if (FB.IsLoggedIn) {
				// A session restored at startup authenticates without the loading popup.
				Authenticate (false);
			}
			FB.ActivateApp ();
		} else {
			Debug.Log ("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
		// Pausing through timeScale stops gameplay while the Facebook overlay hides the game.
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	public void LoginFacebook(OnFaceBookLogined callback)
	{
		// The callback is stored because FBLoginCallback runs it later when a login dialog is
		// needed.
		m_LoginCallback = callback;

		if (!FB.IsLoggedIn) {
			FBLogin ();
		} else {
			// When already logged in, the callback runs at once and no new App42 authentication
			// starts.
			if (callback != null) {
				callback ();
			}
		}
	}

	private void FBLogin()
	{
		// user_friends is needed for the friends field that GetMyInfo requests.
		var perms = new List<string>(){"public_profile", "email", "user_friends"};
		FB.LogInWithReadPermissions(perms, FBLoginCallback);
	}

	private void FBLoginCallback(ILoginResult result)
	{
		// Cancelled and failed dialogs also arrive here, so the login state is checked instead of
		// the result.
		if (FB.IsLoggedIn) {
			//Make App42 session for current Facebook account
			Authenticate();

			if (m_LoginCallback != null) {
				Debug.Log ("LOGGED IN CALLBACK: " + result.AccessToken);
				// This runs right after the App42 request starts, before authentication or sync
				// has finished.
				m_LoginCallback ();
			}
		} else {
			Debug.Log ("FB LOGIN FAILED: " + result.AccessToken);
		}
	}

	public void PostCallback(IGraphResult result)
	{
		
	}



	//-------------------------- App42 Register & Login -------------------------

	private UserService m_UserService;
	private StorageService m_StorageService;

	private User m_User;
	public void SetUser(User _user) { m_User = _user; }

	//App42 User dont support custom password, so we use password "123456" for all FB user
	//Use only Facebook account to login. This make sure that everyone will have a seperate
	//account and don't authenticate wrong account
	public void RegisterNewUser()
	{
		// The Facebook id is the user name, so each Facebook account maps to one App42 user;
		// success goes through RQ_CREATEUSER into the same OnAuthenticated path as a login.
		m_UserService.CreateUser (m_FacebookID, "123456", m_FacebookID + "@players.example", new UnityCallBack (RequestID.RQ_CREATEUSER));
	}

	//Authenticate current user with app42 service
	private void Authenticate(bool showLoading = true)
	{
		if (showLoading)
			ShowFBLoading ();

		//Check Facebook UserID to Login with App42 UserID
		m_FacebookID = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
		PlayerPrefs.SetString("FacebookID", m_FacebookID);
		Debug.Log("Authenticate");
		// Any failure goes to OnException for RQ_GETUSER, which registers a new user.
		m_UserService.Authenticate(m_FacebookID, "123456", new UnityCallBack(RequestID.RQ_GETUSER));
	}

	//Auth complete, synce data
	public void OnAuthenticated()
	{
		Debug.Log("Authenticate finish, begin sync");
		// A coroutine is needed because the sync waits on App42 callbacks across frames.
		StartCoroutine (SyncData ());
	}


	//------------------------- Sync Player State Data with cloud --------------

	private string m_DeviceID;						//Current Device ID
	private string m_FacebookID;					//Current Facebook UserID
	private PlayerProfile m_LocalProfile;			//Player current state
	private PlayerProfile m_CloudProfile;			//Player state on cloud

	//Get ProfileData from Cloud
	public void OnGetUserProfile(string jsonstring)
	{
		// Called only with the first matching document; when none arrives, m_CloudProfile keeps
		// its earlier value, which is null on a first sync.
		m_CloudProfile = JsonMapper.ToObject<PlayerProfile> (jsonstring);
	}

	private IEnumerator SyncData()
	{
		// Reloading picks up progress saved since Start.
		m_LocalProfile.LoadLocalProfile();
		// This field is the key of the cloud document, so setting it lets the upload below be
		// found again by key.
		m_LocalProfile.m_FacebookID = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
		yield return StartCoroutine(GetProfileFromCloud());
		
		// The cloud copy wins only with a strictly higher level: local 12 and cloud 15 make the
		// cloud copy local and write it into GameManager; local 15 and cloud 15 keep local.
		if (m_CloudProfile != null && m_CloudProfile.GetCurrentLevel () > m_LocalProfile.GetCurrentLevel ()) {
			m_LocalProfile = m_CloudProfile;
			WriteLocalProfileToPref ();
		} else {
			// Both fields then refer to the same object.
			m_CloudProfile = m_LocalProfile;
		}

		// The winning profile is always uploaded, so the cloud ends with the kept state.
		yield return StartCoroutine (SaveProfileToClound ());

		// The popup closes here; fetching friends and avatars goes on in the background.
		HideFBLoading ();

		//GetMY information and profile
		GetMyInfo ();

		//Sync data complete
		EventManager.TriggerEvent ("DataSyncComplete");
		yield return Yielders.EndOfFrame;
	}

	private IEnumerator SaveProfileToClound()
	{
		UnityCallBack callback = new UnityCallBack (RequestID.RQ_SAVEPROFILE);
		// Creates or replaces the document in the "SuperM3" database, "PlayerProfile" collection,
		// whose m_FacebookID equals the current user id.
		m_StorageService.SaveOrUpdateDocumentByKeyValue ("SuperM3", "PlayerProfile", "m_FacebookID", Facebook.Unity.AccessToken.CurrentAccessToken.UserId,
			m_LocalProfile.ToJsonString(), callback);
		// OnSuccess and OnException both set finished, so a failed request does not stall this
		// loop.
		while (!callback.finished) {
			yield return Yielders.EndOfFrame;
		}
	}

	private IEnumerator GetProfileFromCloud()
	{
		UnityCallBack callback = new UnityCallBack (RequestID.RQ_GETPROFILE);
		// The reply is handled by the RQ_GETPROFILE case, which passes the document to
		// OnGetUserProfile.
		m_StorageService.FindDocumentByKeyValue ("SuperM3", "PlayerProfile", "m_FacebookID", Facebook.Unity.AccessToken.CurrentAccessToken.UserId, callback);
		while (!callback.finished) {
			yield return Yielders.EndOfFrame;
		}
	}

	//Read local profile
	public PlayerProfile GetLocalProfile()
	{
		// Builds a new instance on each call, separate from m_LocalProfile.
		PlayerProfile profile = new PlayerProfile ();
		profile.LoadLocalProfile ();
		return profile;
	}

	//Write Profile to game data
	private void WriteLocalProfileToPref()
	{
		GameManager.Instance.SetCurrentLevel (m_LocalProfile.GetCurrentLevel());

		// Levels are 1-based: a current level of 3 copies stars and scores for levels 1, 2 and 3.
		for (int i = 0; i < m_LocalProfile.GetCurrentLevel (); i++) {
			GameManager.Instance.SetLevelResult (i + 1, m_LocalProfile.GetLevelStar (i + 1));
			GameManager.Instance.SetLevelScore (i + 1, m_LocalProfile.GetLevelScore (i + 1));
		}

		GameManager.Instance.SetCoin (m_LocalProfile.Getcoin ());
	}

	//-------------------------- Facebook Loading Dialog -------------------------

	public GameObject m_FBLoadingPrefab;
	private UIPopup m_FBLoading;

	private void ShowFBLoading()
	{
		// Needs a Canvas in the scene; the first one found becomes the popup's parent.
		var sceneCanvas =  FindObjectOfType<Canvas>().gameObject;
		var fbLoading = (GameObject)Instantiate (m_FBLoadingPrefab, Vector3.zero, Quaternion.identity);
		fbLoading.transform.parent = sceneCanvas.transform;
		// Scale and anchored position are reset after reparenting, so the popup sits centered at
		// unit scale in the canvas.
		fbLoading.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
		fbLoading.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);

		m_FBLoading = fbLoading.GetComponent<UIPopup> ();
	}

	private void HideFBLoading()
	{
		// Unity's object test also rejects a destroyed popup, and an inactive one counts as
		// already hidden; only the last popup shown is tracked.
		if (m_FBLoading && m_FBLoading.gameObject && m_FBLoading.gameObject.activeInHierarchy) {
			m_FBLoading.Hide ();
		}
	}

	//---------------------------- ProfileInformation ------------------------
	public bool IsFacebookLogined() { return PlayerPrefs.GetInt ("FacebookLogined", 0) == 1; }

	public void GetMyInfo()
	{
		// Friends are capped at 100, and each gets a 256x256 picture whose URL becomes its
		// pic_url.
		FB.API ("/me?fields=id,first_name,last_name,friends.limit(100).fields(name,id,picture.width(256).height(256))", HttpMethod.GET, GetInfoCallback);
	}

	public void GetInfoCallback(IGraphResult result)
	{
		Debug.Log (result.RawResult);
		JSONNode me = JSONNode.Parse (result.RawResult);
		// m_User must already be set by authentication; a missing profile is created so the names
		// can be stored.
		var profile = m_User.GetProfile ();
		if (profile == null) {
			profile = new com.shephertz.app42.paas.sdk.csharp.user.User.Profile ();
		}

		profile.SetFirstName (me["first_name"]);
		profile.SetLastName (me["last_name"]);
		m_User.SetProfile(profile);

		//Save profile to App42 User
		m_UserService.CreateOrUpdateProfile (m_User, new UnityCallBack (RequestID.RQ_UPDATEPROFILE));
		// First and last names are joined without a space, so "Ann" and "Lee" become "AnnLee";
		// this name opens the request messages.
		PlayerPrefs.SetString ("PlayerName", (string)me ["first_name"] + (string)me ["last_name"]);
		PlayerPrefs.SetInt ("FacebookLogined", 1);
		//FacebookStatusChanged
		EventManager.TriggerEvent ("FacebookStatusChanged");

		// Each friend entry is a dictionary holding name, id and picture.data.url.
		List<object> friends = Util.DeserializeJSONFriends(result.RawResult);
		for (int i = 0; i < friends.Count; i++) {
			var friend = (Dictionary<string, object>)friends[i];
			Friend fr = new Friend ();

			fr.name = (string)friend ["name"];
			fr.id = (string)friend ["id"];
			// -1 marks the level as unknown.
			fr.level = -1;

			var picture = (Dictionary<string, object>)friend ["picture"];
			var pictureData = (Dictionary<string, object>)picture ["data"];
			fr.pic_url = (string)pictureData ["url"];
			// Merging keeps the stored profile of a friend already in the cached list.
			AddOrUpdateFriend (fr);

			Debug.Log ("Friend: " + fr.name + " " + fr.id);
		}
		EventManager.TriggerEvent ("IngameFriendLoaded");

		//Load friend pic + profile
		StartCoroutine (GetFriendLevel ());
		// These coroutines run side by side and two of them walk the same m_FriendList.
		StartCoroutine (LoadMyAvatar());
		StartCoroutine (GetFriendAvatar ());

		Debug.Log ("Check Request");
		//Read all Request
		CheckRequest();

		FB.API ("/me/invitable_friends", HttpMethod.GET, GetInviteableCallback);
	}

	public void GetInviteableCallback(IGraphResult result)
	{
		// The list is rebuilt from the reply, so invitable friends that are gone drop out, while
		// m_FriendList only grows or updates.
		m_InviteAbleFriend.Clear ();
		JSONNode me = JSONNode.Parse (result.RawResult);
		for (int i = 0; i < me["data"].Count; i++) {
			InviteAbleFriend fr = new InviteAbleFriend ();
			fr.name = (string)me ["data"] [i] ["name"];
			fr.id = (string)me ["data"] [i] ["id"];
			fr.pic_url = (string)me ["data"] [i] ["picture"]["data"]["url"];
			AddOrUpdateInviteAbleFriend (fr);
		}

		SaveInviteAbleFriendList ();
		// The list is saved first; avatars download afterwards.
		StartCoroutine (GetInviteAbleFriendAvatar ());
		EventManager.TriggerEvent ("InvitableLoaded");
	}

	//--------------------------------- FriendList --------------------------------
	private List<Friend> m_FriendList = new List<Friend>();
	private List<InviteAbleFriend> m_InviteAbleFriend = new List<InviteAbleFriend> ();
	private List<Request> m_RequestList = new List<Request> ();

	private void AddOrUpdateFriend(Friend fr)
	{
		bool found = false;
		for (int i = 0; i < m_FriendList.Count; i++) {
			// A match by id updates only name and picture, keeping level and profile.
			if (m_FriendList[i].id.Equals (fr.id)) {
				//Update
				m_FriendList[i].name = fr.name;
				m_FriendList [i].pic_url = fr.pic_url;
				found = true;
				break;
			}
		}

		if (!found) {
			m_FriendList.Add (fr);
		}
	}

	private void AddOrUpdateInviteAbleFriend(InviteAbleFriend fr)
	{
		bool found = false;
		for (int i = 0; i < m_InviteAbleFriend.Count; i++) {
			if (m_InviteAbleFriend[i].id.Equals (fr.id)) {
				//Update
				m_InviteAbleFriend [i].name = fr.name;
				m_InviteAbleFriend [i].pic_url = fr.pic_url;
				found = true;
				break;
			}
		}

		if (!found) {
			m_InviteAbleFriend.Add (fr);
		}
	}

	private IEnumerator LoadMyAvatar()
	{
		// The current user's own picture is saved as myAvatar.png.
		WWW url = new WWW ("https://graph.facebook.com/" + Facebook.Unity.AccessToken.CurrentAccessToken.UserId + "/picture?type=large");
		yield return url;
		// A failed download keeps the cached avatar.
		if (!string.IsNullOrEmpty (url.error))
			yield break;
		byte[] bytes = url.texture.EncodeToPNG();
		System.IO.File.WriteAllBytes( GetMyAvatarFilePath (), bytes );
		EventManager.TriggerEvent ("MyAvatarLoaded");
	}
		
	private IEnumerator GetFriendLevel()
	{
		// Lookups run one at a time, each waiting for its callback; when no document arrives,
		// profileString stays null and that friend gets no profile.
		for (int i = 0; i < m_FriendList.Count; ++i) {
			UnityCallBack callback = new UnityCallBack (RequestID.RQ_GETFRIEND_PROFILE);
			m_StorageService.FindDocumentByKeyValue ("SuperM3", "PlayerProfile", "m_FacebookID", m_FriendList[i].id, callback);
			while (!callback.finished) {
				yield return Yielders.EndOfFrame;
			}
			if (callback.profileString != null) {
				m_FriendList [i].profile = JsonMapper.ToObject<PlayerProfile> (callback.profileString);
				if (m_FriendList [i].level > 100) {
					m_FriendList [i].level = 100;
				}

				// m_CurrentLevel is a string and is capped at 100, so "137" becomes "100".
				if (int.Parse (m_FriendList [i].profile.m_CurrentLevel) > 100) {
					m_FriendList [i].profile.m_CurrentLevel = "100";
				}

				Debug.Log ("Friend: " + callback.profileString);
			}
		}

		// The list is saved once, after every lookup, so cached friends carry their profiles.
		SaveFriendList();

		EventManager.TriggerEvent ("FriendListUpdated");
	}

	private IEnumerator GetFriendAvatar()
	{
		for (int i = 0; i < m_FriendList.Count; ++i) {

			// An existing file skips the download, so each avatar is fetched once per id and never
			// refreshed.
			if (System.IO.File.Exists (GetAvatarFilePathFromFacebookID (m_FriendList [i].id)))
				continue;

			WWW url = new WWW (m_FriendList [i].pic_url);
			yield return url;
			byte[] bytes = url.texture.EncodeToPNG ();
			System.IO.File.WriteAllBytes (GetAvatarFilePathFromFacebookID (m_FriendList [i].id), bytes);
		}
	}

	private IEnumerator GetInviteAbleFriendAvatar()
	{
		for (int i = 0; i < m_InviteAbleFriend.Count; ++i) {

			if (System.IO.File.Exists (GetAvatarFilePathFromFacebookID (m_InviteAbleFriend [i].id)))
				continue;

			WWW url = new WWW (m_InviteAbleFriend [i].pic_url);
			yield return url;
			byte[] bytes = url.texture.EncodeToPNG ();
			System.IO.File.WriteAllBytes (GetAvatarFilePathFromFacebookID (m_InviteAbleFriend [i].id), bytes);
		}
	}

	public List<string> GetFriendOnLevel(int level)
	{
		List<string> friends = new List<string>();

		for (int i = 0; i < m_FriendList.Count; ++i) {
			// Friends without a fetched profile are skipped; at most four ids are returned, in
			// list order.
			if (m_FriendList [i].profile != null && m_FriendList [i].profile.GetCurrentLevel () == level) {
				friends.Add (m_FriendList [i].id);
				if (friends.Count >= 4)
					break;
			}
		}
		return friends;
	}

	public string GetMyAvatarFilePath()
	{
		return Application.persistentDataPath + "/cache/" + "myAvatar.png";
	}

	public string GetAvatarFilePathFromFacebookID(string id)
	{
		// Friend and invitable-friend avatars share this naming by Facebook id.
		return Application.persistentDataPath + "/cache/" + id + ".png";
	}

	private string GetFriendListCacheFile()
	{
		return Application.persistentDataPath + "/cache/" + "friendlist.txt";
	}

	private string GetRequestListCacheFile()
	{
		return Application.persistentDataPath + "/cache/" + "requestlist.txt";
	}

	private string GetInviteAbleFriendListCacheFile()
	{
		return Application.persistentDataPath + "/cache/" + "inviteablefriendlist.txt";
	}

	private string GetCacheFolderPath()
	{
		return Application.persistentDataPath + "/cache";
	}

	private void SaveFriendList()
	{
		// LitJson writes the list as JSON, and the matching load method reads it back.
		string jsonString = JsonMapper.ToJson (m_FriendList);
		System.IO.File.WriteAllText(GetFriendListCacheFile(), jsonString);
	}

	private void LoadCachedFriendList()
	{
		if (System.IO.File.Exists (GetFriendListCacheFile ())) {
			// The cached list replaces the in-memory one as a whole.
			m_FriendList = JsonMapper.ToObject<List<Friend>> (System.IO.File.ReadAllText (GetFriendListCacheFile ()));
		}
	}

	private void LoadCachedRequestList()
	{
		if (System.IO.File.Exists (GetRequestListCacheFile ())) {
			m_RequestList = JsonMapper.ToObject<List<Request>> (System.IO.File.ReadAllText (GetRequestListCacheFile ()));
		}
	}

	private void SaveRequestList()
	{
		string jsonString = JsonMapper.ToJson (m_RequestList);
		System.IO.File.WriteAllText(GetRequestListCacheFile(), jsonString);
	}

	private void SaveInviteAbleFriendList()
	{
		string jsonString = JsonMapper.ToJson (m_InviteAbleFriend);
		System.IO.File.WriteAllText(GetInviteAbleFriendListCacheFile(), jsonString);
	}

	private void LoadInviteAbleCachedFriendList()
	{
		if (System.IO.File.Exists (GetInviteAbleFriendListCacheFile ())) {
			m_InviteAbleFriend = JsonMapper.ToObject<List<InviteAbleFriend>> (System.IO.File.ReadAllText (GetInviteAbleFriendListCacheFile ()));
		}
	}

	public int GetFriendCount() { return m_FriendList.Count; }
	/// <summary>
	/// There is no bounds check; callers are expected to stay below GetFriendCount.
	/// </summary>
	public Friend GetFriendByIndex(int idx) { return m_FriendList [idx]; }

	public int GetInviteAbleFriendCount() { return m_InviteAbleFriend.Count; }
	public InviteAbleFriend GetInviteAbleFriendByIndex(int idx) { return m_InviteAbleFriend [idx]; }

	public int GetRequestCount() { return m_RequestList.Count; }
	public Request GetRequestByIndex(int idx) { return m_RequestList [idx]; }

	public void SendInvite()
	{
		string mes = "Someone Invite you to play CandyLand";
		List<string> lsID = new List<string> ();
		// The invite goes only to the first invitable friend, so the list must not be empty.
		lsID.Add (m_InviteAbleFriend [0].id);
		FB.AppRequest (mes, lsID, null, null, null, null, "AHAHA", InviteCallBack);
	}

	private void InviteCallBack(IAppRequestResult result)
	{
		// Errors are dropped, and the parse below sits in a try so malformed replies are ignored.
		if (result.Error != null) {
			return;
		}
		try
		{
			JSONNode N = JSONNode.Parse(result.RawResult);
			for (int i = 0; i < N["to"].Count; i++) {
			}
		} catch(Exception) {
		}
	}

	public void SendInvites(List<string> l)
	{
		// No data value is sent, so ReadAllRequestCallback later drops these invites.
		FB.AppRequest (PlayerPrefs.GetString("PlayerName", "A friend") + " invite you to play CandyLand", l, null, null, null, null, "Invite your friend to play!", InviteCallBack);
	}

	public void AskLives(List<string> l)
	{
		// "AskLive" is the request data that ReadAllRequestCallback keeps and that FinishRequest
		// matches on.
		FB.AppRequest(PlayerPrefs.GetString("PlayerName", "A friend") + " ask you for a live", l, null, null, null, "AskLive", "Ask your friend for lives", InviteCallBack);
	}

	public void SendLives(List<string> l)
	{
		// "SendLive" is the data value kept by ReadAllRequestCallback.
		FB.AppRequest(PlayerPrefs.GetString("PlayerName", "A friend") + " send you a live", l, null, null, null, "SendLive", "Let's help your friend", InviteCallBack);
	}

	//--------------------------- FB request Resolve -------------------------

	public void CheckRequest()
	{
		if (FB.IsLoggedIn) {
			FB.API ("me/apprequests", HttpMethod.GET, ReadAllRequestCallback);
		}
	}

	private void ReadAllRequestCallback(IGraphResult result)
	{
		Debug.Log ("CHECK REQUEST: " + result.RawResult);
		JSONNode N = JSONNode.Parse (result.RawResult);

		//Analize all Request
		for (int i = 0; i < N ["data"].Count; i++) {
			
			//First : check to make sure that request is sent to me. Not by me
			string idTo = (string)N["data"][i]["to"]["id"];
			// Only requests addressed to the stored Facebook id are kept.
			if (idTo.Equals(GetMyFacebookID())) {

				Request rq = new Request ();

				rq.from = (string)N ["data"] [i] ["from"] ["id"];
				rq.to = (string)N ["data"] [i] ["to"] ["id"];
				rq.data = (string)N ["data"] [i] ["data"];
				rq.fromName = (string)N ["data"] [i] ["from"] ["name"];

				if (rq.data != null) {
					// Requests with other data or none are not kept.
					if (rq.data.Equals ("SendLive") || rq.data.Equals("AskLive")) {
						//Add to Request List
						AddOrUpdateRequest (rq);
					}
				}
			}
			//Delete this Request
			var objectID = (string)N ["data"] [i] ["id"];
			// Every request read is deleted on Facebook whether kept or not, so each is processed
			// once and requestlist.txt holds the only copy.
			FB.API (objectID, HttpMethod.DELETE, DeleteRequestCallback);
		}

		//After analize save request list to File
		SaveRequestList();

		EventManager.TriggerEvent ("FBMessageUpdated");
		EventManager.TriggerEvent ("AchievementChange");
	}

	private void AddOrUpdateRequest(Request rq)
	{
		bool found = false;
		for (int i = 0; i < m_RequestList.Count; i++) {
			// Sender plus data make the key, so two asks from one friend become one entry.
			if (m_RequestList[i].from.Equals (rq.from) && m_RequestList[i].data.Equals(rq.data)) {
				found = true;
				break;
			}
		}

		if (!found) {
			m_RequestList.Add (rq);
		}
	}

	private void DeleteRequestCallback(IGraphResult result)
	{
	}

	public string GetMyFacebookID() { return PlayerPrefs.GetString("FacebookID"); }
	public string GetMyName(string noname = "My Name") { return PlayerPrefs.GetString ("PlayerName", noname); }

	public void FinishRequest(Request rq)
	{
		// Going backwards lets RemoveAt run without skipping entries; all matching duplicates go.
		for (int i = m_RequestList.Count - 1; i >= 0; i--) {
			if (rq.from.Equals(m_RequestList[i].from) && rq.data.Equals(m_RequestList[i].data)) {
				m_RequestList.RemoveAt (i);
			}
		}
		SaveRequestList();
	}

    //-------------------------------- Disconect -----------------

    public void Disconnect()
	{
		PlayerPrefs.SetInt ("FacebookLogined", 0);
		// A list is cleared only when its cache file exists; avatar files stay in the cache.
		if (System.IO.File.Exists (GetFriendListCacheFile ())) {
			System.IO.File.Delete(GetFriendListCacheFile());
			m_FriendList.Clear ();
		}

		if (System.IO.File.Exists (GetRequestListCacheFile ())) {
			System.IO.File.Delete(GetRequestListCacheFile());
			m_RequestList.Clear ();
		}

		if (System.IO.File.Exists (GetInviteAbleFriendListCacheFile ())) {
			System.IO.File.Delete(GetInviteAbleFriendListCacheFile());
			m_InviteAbleFriend.Clear ();
		}

		// Only the Facebook session ends; the App42 user and cloud profile are left as they are.
		FB.LogOut ();

		//FacebookStatusChanged
		EventManager.TriggerEvent ("FacebookStatusChanged");
	}

	//---------------------------DAILY REWARD
	private DailyGift m_DailyGift = new DailyGift();
	public DailyGift dailyGift { get { return m_DailyGift; } }

	//---------------------------QUEST
	private QuestManager m_QuestManager = new QuestManager();
	public QuestManager questManager { get { return m_QuestManager; } }

	public void UpdateDailyQuest()
	{
		m_QuestManager.CheckToAddNewQuest ();
	}


	//----------------------------- CALL BACK ------------------------
	public class UnityCallBack : App42CallBack
	{
		/// <summary>
		/// Set on both success and failure, so coroutines polling it always finish.
		/// </summary>
		public bool finished;
		public bool success;
		/// <summary>
		/// Filled only for RQ_GETFRIEND_PROFILE, with the first document found.
		/// </summary>
		public string profileString;

		private RequestID m_RequestID;

		public UnityCallBack(RequestID id)
		{
			m_RequestID = id;
		}

		public void OnSuccess(object response)
		{
			finished = true;
			success = true;

			// Other ids, such as RQ_SAVEPROFILE and RQ_UPDATEPROFILE, only mark the request
			// finished.
			switch (m_RequestID) {
			case RequestID.RQ_GETUSER:
				//Authenticate complete
				{
					User user = (User)response;
					ProfileManager.Instance.SetUser (user);
					ProfileManager.Instance.OnAuthenticated ();
				}
				break;
			case RequestID.RQ_CREATEUSER:
				//New user complete
				{
					User user = (User)response;
					ProfileManager.Instance.SetUser (user);
					ProfileManager.Instance.OnAuthenticated ();
				}
				break;
			case RequestID.RQ_GETPROFILE:
				{
					Storage storageObj = (Storage)response;
					IList<Storage.JSONDocument> jsondocument = storageObj.GetJsonDocList();
					// The break keeps only the first document.
					for(int i = 0; i < jsondocument.Count; i++) {
						ProfileManager.Instance.OnGetUserProfile (jsondocument [i].GetJsonDoc ());
						break;
					}
				}
				break;
			case RequestID.RQ_GETFRIEND_PROFILE:
				{
					Storage storageObj = (Storage)response;
					IList<Storage.JSONDocument> jsondocument = storageObj.GetJsonDocList();
					for(int i = 0; i < jsondocument.Count; i++) {
						profileString = jsondocument [i].GetJsonDoc ();
						break;
					}
				}
				break;
			}
		}

		public void OnException(System.Exception e)
		{
			finished = true;
			success = false;
			switch (m_RequestID) {
			case RequestID.RQ_GETUSER:
				//User not found, create one
				ProfileManager.Instance.RegisterNewUser();
				break;
			case RequestID.RQ_CREATEUSER:
				//Neither login nor a new user worked: no sync follows
				ProfileManager.Instance.HideFBLoading();
				break;
			// A failed profile fetch leaves m_CloudProfile as it was, and the sync carries on with
			// the local profile.
			case RequestID.RQ_GETPROFILE:
				break;
			}
		}
	}

}
