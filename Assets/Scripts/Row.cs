/// <summary>
/// A horizontal run of one colour: its leftmost cell and its length.
/// </summary>
public class Row {
	public int row;
	public int col;
	public int count;
}
