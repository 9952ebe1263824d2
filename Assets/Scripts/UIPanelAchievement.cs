/*
 * Builds a scrolling list of achievement cards, one card per quest in the quest manager's list.
 * Cards are made in three passes: completed but unclaimed quests first, then unfinished ones, then
 * completed and claimed ones. Refresh builds the list on its first call; after that it only asks
 * each existing card to refresh itself, so the set of cards and their order stay as first built.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using SimpleJSON;

public class UIPanelAchievement : MonoBehaviour
{
	public GameObject m_AchievementPrefab;

	public RectTransform m_Root;

    List<GameObject> m_CardList = new List<GameObject>();

    // Use this for initialization
    void Start ()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
	{
		
	}

    /// <summary>
    /// Each new card goes 220 units below the previous one. For example, the third card (next = 2)
    /// sits at y = -110 - 440 = -550 and sets the root height to 300 + 440 = 740, so the content
    /// fits inside the scroll area.
    /// </summary>
    void RefreshQuestList()
    {
        QuestManager questManager = ProfileManager.Instance.questManager;

        int size = questManager.m_QuestList.Count;

        int next = 0;

        for(int i = 0; i < size; ++i)
        {
            // The three pass conditions (completed and unclaimed, not completed, completed and
            // claimed) put each quest into exactly one group, so each quest gets one card.
            if(questManager.m_QuestList[i].IsCompleted() && !questManager.m_QuestList[i].claimed)
            {
                GameObject go = (GameObject)GameObject.Instantiate(m_AchievementPrefab, Vector3.zero, Quaternion.identity);
                RectTransform rt = go.GetComponent<RectTransform>();
                rt.SetParent(m_Root);
                rt.localScale = new Vector3(1, 1, 1);
                rt.anchoredPosition = new Vector2(0, -110 - next * 220);

                go.GetComponent<UIAchievement>().SetQuest(questManager.m_QuestList[i]);
                m_Root.sizeDelta = new Vector2(m_Root.sizeDelta.x, 300 + next * 220);

                m_CardList.Add(go);
                ++next;
            }
        }

        for (int i = 0; i < size; ++i)
        {
            if(!questManager.m_QuestList[i].IsCompleted())
            {
                GameObject go = (GameObject)GameObject.Instantiate(m_AchievementPrefab, Vector3.zero, Quaternion.identity);
                RectTransform rt = go.GetComponent<RectTransform>();
                rt.SetParent(m_Root);
                rt.localScale = new Vector3(1, 1, 1);
                rt.anchoredPosition = new Vector2(0, -110 - next * 220);

                go.GetComponent<UIAchievement>().SetQuest(questManager.m_QuestList[i]);
                m_Root.sizeDelta = new Vector2(m_Root.sizeDelta.x, 300 + next * 220);

                m_CardList.Add(go);
                ++next;
            }
        }

        for (int i = 0; i < size; ++i)
        {
            if(questManager.m_QuestList[i].IsCompleted() && questManager.m_QuestList[i].claimed)
            {
                GameObject go = (GameObject)GameObject.Instantiate(m_AchievementPrefab, Vector3.zero, Quaternion.identity);
                RectTransform rt = go.GetComponent<RectTransform>();
                rt.SetParent(m_Root);
                rt.localScale = new Vector3(1, 1, 1);
                rt.anchoredPosition = new Vector2(0, -110 - next * 220);

                go.GetComponent<UIAchievement>().SetQuest(questManager.m_QuestList[i]);
                m_Root.sizeDelta = new Vector2(m_Root.sizeDelta.x, 300 + next * 220);

                m_CardList.Add(go);
                ++next;
            }
        }
    }

    public void Refresh()
    {
        // Once built, each card keeps the quest it was given, so refreshing the cards updates
        // their state without re-sorting into the three groups.
        if(m_CardList.Count > 0)
        {
            QuestManager questManager = ProfileManager.Instance.questManager;

            int size = questManager.m_QuestList.Count;
            for(int i = 0; i < size; ++i)
            {
                m_CardList[i].GetComponent<UIAchievement>().Refresh();
            }
        }
        else
        {
            RefreshQuestList();
        }
    }

    public void PlayCloseSound()
    {
        SoundManager.Instance.PlayButtonClick();
    }
}
