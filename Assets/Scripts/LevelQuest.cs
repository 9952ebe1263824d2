/*
 * Quest for completing levels: each LEVEL notification adds one through OnCollect, and the
 * description shows how many levels are needed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelQuest : Quest
{
    public LevelQuest(int _number)
    {
        targetID = QuestTargetID.LEVEL;
        targetNumber = _number;
    }

    public override void onNotify(QuestTargetID id, string info)
    {
        bool process = false;
        if (targetID == id)
        {
            process = true;
        }

        if (process)
        {
            OnCollect(1);
        }
    }

    /// <summary>
    /// For example, LevelQuest(4) gives "Complete 4 levels".
    /// </summary>
    public override string GetDescription()
    {
        return "Complete " + targetNumber + " levels";
    }
}
