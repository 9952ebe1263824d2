/// <summary>
/// Keeps things fresh across scene loads: which level to play, where the loading screen comes from
/// and goes to, and the start boosts picked for the level. Lives on the persistent root object.
/// </summary>
public class Refrigerator : Singleton<Refrigerator> {
	private bool[] m_PreboostSelect = new bool[3];

	public int LevelToPlay { get; set; }
	public string PreviousScene { get; set; }
	public string NextScene { get; set; }
	public bool HaveNewLevel { get; set; }
	public bool PlaytestEnabled { get; set; }

	/// <summary>
	/// One flag per start boost; index = start boost type - 1.
	/// </summary>
	public bool[] PreboostSelect {
		get { return m_PreboostSelect; }
	}
}
