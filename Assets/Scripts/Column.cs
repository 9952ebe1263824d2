/// <summary>
/// A vertical run of one colour: its topmost cell and its length.
/// </summary>
public class Column {
	public int row;
	public int col;
	public int count;
}
