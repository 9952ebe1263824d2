/*
 * Quest for catching butterflies: each BUTTERFLY notification adds one to progress through
 * OnCollect, and the description shows the target count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButterFlyQuest : Quest
{
    public ButterFlyQuest(int _number)
    {
        targetID = QuestTargetID.BUTTERFLY;
        targetNumber = _number;
    }

    /// <summary>
    /// Notifications with any other id are ignored, and info is not read.
    /// </summary>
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

    public override string GetDescription()
    {
        return "Catch " + targetNumber + " Butterflies";
    }
}
