/// <summary>
/// Holds an id, name and picture URL, with no level or profile.
/// </summary>
public class InviteAbleFriend
{
	public string id;
	public string name;

	public string pic_url;
}
