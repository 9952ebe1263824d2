/// <summary>
/// Names two ways of counting an event: FRAME or TIME.
/// </summary>
public enum EventCounterType {
	FRAME,
	TIME
}
