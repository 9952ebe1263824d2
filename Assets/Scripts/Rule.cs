/*
 * Holds a drop table as parallel ID and percentage lists, built by GetDefaultRule or FromString;
 * GetDropTile rolls 0 to 99 and takes the first entry whose running total exceeds it.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class Rule
{
	public List<int> m_ID = new List<int>();
	public List<int> m_Percentage = new List<int>();

	/// <summary>
	/// StringToID throws on any letter missing from this map.
	/// </summary>
	static Dictionary<string, int> dict = new Dictionary<string, int>()
	{
		{"B", 0},
		{"O", 1},
		{"P", 2},
		{"G", 3},
		{"R", 4},
		{"Y", 5},
		{"C", 6},
		{"N", 7}
	};

	public static Rule GetDefaultRule()
	{
		Rule ret = new Rule();
		int remain = 100;
		// Five IDs at 16 each leave 20 for ID 5, so the shares sum to 100.
		for (int i = 0; i < 5; i++)
		{
			ret.m_ID.Add(i);
			int cur = 16;
			remain -= cur;
			ret.m_Percentage.Add(cur);
		}
		ret.m_ID.Add(5);
		ret.m_Percentage.Add(remain);
		return ret;
	}

	public static int StringToID(string s)
	{
		return dict[s];
	}

	public static Rule FromString(string s)
	{
		Rule ret = new Rule();
		string[] args = s.Split(' ');
		if (args[0].Equals("EQUAL"))
		{
			int n = args.Length - 1;
			int remain = 100;
			// Each entry but the last gets 100/n rounded down and the last takes the rest, e.g. 3
			// letters give 33, 33, 34.
			for (int j = 0; j < n - 1; j++)
			{
				ret.m_ID.Add(StringToID(args[j + 1]));
				int cur = 100 / n;
				remain -= cur;
				ret.m_Percentage.Add(cur);
			}
			ret.m_ID.Add(StringToID(args[args.Length - 1]));
			ret.m_Percentage.Add(remain);
		}
		else
		{
			// Otherwise the tokens after the first are letter and share pairs; an unpaired last
			// letter throws.
			int i = 1;
			while (i < args.Length)
			{
				ret.m_ID.Add(StringToID(args[i++]));
				ret.m_Percentage.Add(int.Parse(args[i++]));
			}
		}
		return ret;
	}

	public void GetDropTile(ref TileType type, ref int color)
	{
		int rand = Random.Range(0, 100);
		int cur = 0;
		for (int i = 0; i < m_Percentage.Count; i++)
		{
			cur += m_Percentage[i];
			// The roll falls in an entry's share: a roll of 0 skips entries whose share is 0.
			if (cur > rand)
			{
				if (m_ID[i] < 6)
				{
					type = TileType.COLOR;
					color = m_ID[i];
				}
				else if (m_ID[i] == 6)
				{
					type = TileType.CREAMCAKE_3;
					color = 0;
				}
				else if (m_ID[i] == 7)
				{
					type = TileType.CHOCOLATE_BALL;
					color = 0;
				}
				break;
			}
		}
	}
}
