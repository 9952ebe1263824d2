/*
 * Quest for eating cream cakes: each CREAMCAKE notification passes one to OnCollect, and the
 * description shows the target count.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreamCakeQuest : Quest
{
    public CreamCakeQuest(int _number)
    {
        targetID = QuestTargetID.CREAMCAKE;
        targetNumber = _number;
    }

    /// <summary>
    /// Any id other than CREAMCAKE leaves progress unchanged.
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
        return "Ate " + targetNumber + " creamcakes";
    }
}
