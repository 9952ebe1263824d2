/// <summary>
/// Outcome of one autoplay run in playtest mode.
/// </summary>
public class TestResult {
	public int moves;
	public int score;
}
