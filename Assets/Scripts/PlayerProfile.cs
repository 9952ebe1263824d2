using System.Collections.Generic;
using LitJson;

/// <summary>
/// The player's progress as stored in the cloud (LitJson): current level, stars and score of
/// levels 1..current, coins. LoadLocalProfile is the mirror of ProfileManager.WriteLocalProfileToPref.
/// </summary>
public class PlayerProfile
{
	public string m_FacebookID;
	public string m_CurrentLevel;
	public List<int> m_LevelStar = new List<int>();
	public List<int> m_LevelScore = new List<int>();
	public int m_Coin;

	public void LoadLocalProfile()
	{
		int current = GameManager.Instance.GetCurrentLevel();
		m_CurrentLevel = current.ToString();

		m_LevelStar.Clear();
		m_LevelScore.Clear();
		for (int i = 0; i < current; i++) {
			m_LevelStar.Add(GameManager.Instance.GetLevelResult(i + 1));
			m_LevelScore.Add(GameManager.Instance.GetLevelScore(i + 1));
		}

		m_Coin = GameManager.Instance.GetCoin();
	}

	public int GetCurrentLevel()
	{
		return int.Parse(m_CurrentLevel);
	}

	// level is 1-based.
	public int GetLevelStar(int level)
	{
		return m_LevelStar[level - 1];
	}

	public int GetLevelScore(int level)
	{
		return m_LevelScore[level - 1];
	}

	public int Getcoin()
	{
		return m_Coin;
	}

	public string ToJsonString()
	{
		return JsonMapper.ToJson(this);
	}
}
