/// <summary>
/// Which App42 request a ProfileManager.UnityCallBack answers.
/// </summary>
public enum RequestID
{
	RQ_GETUSER,
	RQ_CREATEUSER,
	RQ_GETPROFILE,
	RQ_SAVEPROFILE,
	RQ_UPDATEPROFILE,
	RQ_GETFRIEND_PROFILE
}
