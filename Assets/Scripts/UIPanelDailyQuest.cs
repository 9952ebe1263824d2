/*
 * Builds one quest card per entry of the quest manager's list, once, in Start. The cards are
 * stacked 180 units apart under m_Root, and the root grows to fit them. OnEnable is empty, so
 * reopening the panel does not rebuild the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPanelDailyQuest : MonoBehaviour
{
    public GameObject m_QuestPrefab;

    public RectTransform m_Root;

    List<GameObject> m_CardList = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        RefreshQuestList();
    }

    public void OnEnable()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void RefreshQuestList()
    {
        QuestManager questManager = ProfileManager.Instance.questManager;

        int size = questManager.m_QuestList.Count;

        for (int i = 0; i < size; ++i)
        {
            GameObject go = (GameObject)GameObject.Instantiate(m_QuestPrefab, Vector3.zero, Quaternion.identity);
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(m_Root);
            rt.localScale = new Vector3(1, 1, 1);
            // For example, i = 2 places the card at y = -100 - 360 = -460 and sets the root height
            // to 300 + 360 = 660.
            rt.anchoredPosition = new Vector2(0, -100 - i * 180);

            go.GetComponent<UIQuest>().SetQuest(questManager.m_QuestList[i]);
            m_Root.sizeDelta = new Vector2(m_Root.sizeDelta.x, 300 + i * 180);

            m_CardList.Add(go);
        }
    }
}
