/*
 * Quest for rescuing friends: each FRIEND notification counts once via OnCollect. Other ids change
 * nothing, and info is not read.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendQuest : Quest
{
    public FriendQuest(int _number)
    {
        targetID = QuestTargetID.FRIEND;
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
        return "Rescue " + targetNumber + " friends";
    }
}
