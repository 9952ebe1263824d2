/*
 * Quest for collecting cookies: one COOKIE notification adds one to progress via OnCollect. Other
 * ids are ignored, and info is unused.
 */
using UnityEngine;
using UnityEngine.UI;

public class CookieQuest : Quest
{
    public CookieQuest(int _number)
    {
        targetID = QuestTargetID.COOKIE;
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

    public override string GetDescription()
    {
        return "Collect " + targetNumber + " cookies";
    }
}
