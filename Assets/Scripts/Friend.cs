/// <summary>
/// Holds a friend's id, name, level, picture URL and attached PlayerProfile.
/// </summary>
public class Friend
{
	public string id;
	public string name;

	public int level;

	public string pic_url;

	public PlayerProfile profile;

}
