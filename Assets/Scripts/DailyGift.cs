using UnityEngine;
using System;

/// <summary>
/// Daily login tracker: remembers the day of the last login; a login on a new day brings that day's quests.
/// </summary>
public class DailyGift
{
	public void OnUserLogged()
	{
		PlayerPrefs.SetString("LastLoginDay", DateTime.Today.ToString("yyyy-MM-dd"));
		ProfileManager.Instance.UpdateDailyQuest();
	}
}
