/// <summary>
/// Holds a request's sender name, sender, recipient and data strings.
/// </summary>
public class Request
{
	public string fromName;
	public string from;
	public string to;
	public string data;
}
