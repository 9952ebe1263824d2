using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One achievement card, like UIQuest, with a mark once the quest is completed.
/// </summary>
public class UIAchievement : MonoBehaviour {

    public RectTransform m_ImageProgress;
    public Text m_TextProgress;
    public Text m_TextDescription;
    public GameObject m_CompletedMark;

    private Quest m_Quest;

    public void SetQuest(Quest q)
    {
        m_Quest = q;
        m_TextDescription.text = q.GetDescription();
        m_TextProgress.text = q.collected + "/" + q.targetNumber;
        m_ImageProgress.sizeDelta = new Vector2((600 * (float)(q.collected)) / (q.targetNumber), m_ImageProgress.sizeDelta.y);
        m_CompletedMark.SetActive(q.IsCompleted());
    }

    public void Refresh()
    {
        SetQuest(m_Quest);
    }

    // The card's claim button: a completed quest is claimed (and kept so) once.
    public void OnClaim()
    {
        SoundManager.Instance.PlayButtonClick();
        if (m_Quest.IsCompleted() && !m_Quest.claimed)
        {
            m_Quest.claimed = true;
            ProfileManager.Instance.questManager.Save();
        }
    }
}
