/*
 * Quest for entering Cheshire mode: each CHESHIRE notification counts once toward targetNumber
 * through OnCollect, whatever info it carries.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheshireQuest : Quest
{
    public CheshireQuest(int _number)
    {
        targetID = QuestTargetID.CHESHIRE;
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
    /// For example, CheshireQuest(3) reads "Enter Chesire mode 3 times".
    /// </summary>
    public override string GetDescription()
    {
        return "Enter Chesire mode " + targetNumber + " times";
    }
}
