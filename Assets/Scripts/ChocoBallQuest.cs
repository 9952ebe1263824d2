/*
 * Quest for eating ChocoBalls: every CHOCOBALL notification passes one to OnCollect, and the
 * description states how many are needed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChocoBallQuest : Quest
{
    public ChocoBallQuest(int _number)
    {
        targetID = QuestTargetID.CHOCOBALL;
        targetNumber = _number;
    }

    /// <summary>
    /// Any other id is skipped and info is never read.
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
        return "Ate " + targetNumber + " ChocoBall";
    }
}
