/*
 * Quest for collecting fish: each FISH notification adds one to progress through OnCollect, and
 * any info string is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class FishQuest : Quest
{
    public FishQuest(int _number)
    {
        targetID = QuestTargetID.FISH;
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
    /// For example, FishQuest(5) reads "Collect 5 fisheds".
    /// </summary>
    public override string GetDescription()
    {
        return "Collect " + targetNumber + " fisheds";
    }

}
