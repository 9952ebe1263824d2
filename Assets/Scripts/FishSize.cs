/// <summary>
/// Four fish sizes: two square and two rectangular shapes.
/// </summary>
public enum FishSize {
	SQUARE11,
	SQUARE22,
	RECT12,
	RECT23
}
