/*
 * Pairs a spawner ID with a drop Rule.
 */
using LitJson;

public class SpawnerRule
{
	public int m_SpawnerID;
	
	public Rule m_Rule;
}
