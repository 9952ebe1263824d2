using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Owns the day's quests. Game events come in through the On*Collected notifiers and go to every
/// quest; the quests and their progress are kept in PlayerPrefs ("Quests", "QuestDay").
/// </summary>
public class QuestManager
{
    public List<Quest> m_QuestList = new List<Quest>();

    public void Load()
    {
        m_QuestList.Clear();
        JsonData list = JsonMapper.ToObject(PlayerPrefs.GetString("Quests", "[]"));
        for (int i = 0; i < list.Count; ++i)
        {
            JsonData d = list[i];
            Type type = Type.GetType((string)d["type"]);
            // CandyQuest alone takes a colour before its target number.
            Quest q = (type == typeof(CandyQuest))
                ? (Quest)Activator.CreateInstance(type, (int)d["color"], (int)d["targetNumber"])
                : (Quest)Activator.CreateInstance(type, (int)d["targetNumber"]);
            q.collected = (int)d["collected"];
            q.claimed = (bool)d["claimed"];
            m_QuestList.Add(q);
        }
    }

    /// <summary>
    /// On the first check of a new day the day's quests replace yesterday's.
    /// </summary>
    public void CheckToAddNewQuest()
    {
        string today = DateTime.Today.ToString("yyyy-MM-dd");
        if (PlayerPrefs.GetString("QuestDay", "") == today)
            return;

        m_QuestList.Clear();
        m_QuestList.Add(new CandyQuest(UnityEngine.Random.Range(0, 6), 50));
        m_QuestList.Add(new StarQuest(5));
        m_QuestList.Add(new ButterFlyQuest(5));
        // One quest for each target the level modes feed, so that their counters move too.
        m_QuestList.Add(new CookieQuest(20));
        m_QuestList.Add(new FishQuest(5));
        m_QuestList.Add(new FriendQuest(3));
        m_QuestList.Add(new CheshireQuest(1));
        m_QuestList.Add(new CreamCakeQuest(5));
        PlayerPrefs.SetString("QuestDay", today);
        Save();
    }

    public void Save()
    {
        JsonData list = new JsonData();
        list.SetJsonType(JsonType.Array);
        foreach (Quest q in m_QuestList)
        {
            JsonData d = new JsonData();
            d["type"] = q.GetType().Name;
            d["color"] = q.color;
            d["targetNumber"] = q.targetNumber;
            d["collected"] = q.collected;
            d["claimed"] = q.claimed;
            list.Add(d);
        }
        PlayerPrefs.SetString("Quests", list.ToJson());
    }

    private void Notify(QuestTargetID id, string info)
    {
        foreach (Quest q in m_QuestList)
        {
            q.onNotify(id, info);
        }
        Save();
    }

    public void OnCandyCollected(int color) { Notify(QuestTargetID.CANDY, color.ToString()); }
    public void OnCookieCollected() { Notify(QuestTargetID.COOKIE, ""); }
    public void OnFishCollected() { Notify(QuestTargetID.FISH, ""); }
    public void OnFriendCollected() { Notify(QuestTargetID.FRIEND, ""); }
    public void OnIceCubeCollected() { Notify(QuestTargetID.ICE_CUBE, ""); }
    public void OnChocoBallCollected() { Notify(QuestTargetID.CHOCOBALL, ""); }
    public void OnCreamCakeCollected() { Notify(QuestTargetID.CREAMCAKE, ""); }
    public void OnButterFlyCollected() { Notify(QuestTargetID.BUTTERFLY, ""); }
    public void OnCheshireCollected() { Notify(QuestTargetID.CHESHIRE, ""); }

    // A StarQuest counts one star per notification.
    public void OnStarCollected(int star)
    {
        for (int i = 0; i < star; ++i)
        {
            Notify(QuestTargetID.STAR, "");
        }
    }
}
