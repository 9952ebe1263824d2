using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The drop rules of a level, read from the TextAsset "rule/&lt;level&gt;", one rule a line in the
/// form Rule.FromString reads, after a first word:
///   BOARD EQUAL B O P G        ids allowed when the board is first filled (m_BoardRule)
///   3 X B 50 C 50              what spawner 3 drops
/// A spawner without a line, or a level without the asset, drops by Rule.GetDefaultRule();
/// without a BOARD line m_BoardRule stays null and the board uses all six colours.
/// </summary>
public class DropRule {
	public BoardRule m_BoardRule;

	private List<SpawnerRule> m_SpawnerRules = new List<SpawnerRule>();
	private Rule m_DefaultRule = Rule.GetDefaultRule();

	public void LoadLevelRule(int level) {
		TextAsset text = (TextAsset)Resources.Load("rule/" + level.ToString(), typeof(TextAsset));
		if (text == null) return;
		foreach (string line in text.text.Split('\n')) {
			string s = line.Trim();
			if (s.Length == 0) continue;
			int space = s.IndexOf(' ');
			string head = s.Substring(0, space);
			Rule rule = Rule.FromString(s.Substring(space + 1));
			if (head == "BOARD") {
				m_BoardRule = new BoardRule();
				m_BoardRule.m_ID = rule.m_ID;
			} else {
				SpawnerRule sr = new SpawnerRule();
				sr.m_SpawnerID = int.Parse(head);
				sr.m_Rule = rule;
				m_SpawnerRules.Add(sr);
			}
		}
	}

	public void GetDropTileByRule(ref TileType type, ref int color, int spawnerID) {
		foreach (SpawnerRule sr in m_SpawnerRules) {
			if (sr.m_SpawnerID == spawnerID) {
				sr.m_Rule.GetDropTile(ref type, ref color);
				return;
			}
		}
		m_DefaultRule.GetDropTile(ref type, ref color);
	}
}
