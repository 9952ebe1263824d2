/*
 * Plain data holders: FairyRule's limit and turn list, BoardRule's ID list.
 */
using LitJson;

using System.Collections.Generic;

public class FairyRule
{
	public int m_MaxFairy;
	public List<int> m_Turn = new List<int>();
}

public class BoardRule
{
	public List<int> m_ID = new List<int>();
}
