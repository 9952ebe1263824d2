/// <summary>
/// Flamingo states, in declared order: waiting, eating, then finished.
/// </summary>
public enum FlamingoState {
	WAITING,
	EATING,
	FINISH
}
