/// <summary>
/// What lies on top of a cell. Stored as a number in the level files.
/// </summary>
public enum UpperTileType {
	NONE = 0,
	WIRE_LOCK = 1
}
