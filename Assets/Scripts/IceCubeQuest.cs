/*
 * Quest for breaking ice cubes: every ICE_CUBE notification passes one to OnCollect, and the
 * description states the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class IceCubeQuest : Quest
{
    public IceCubeQuest(int _number)
    {
        targetID = QuestTargetID.ICE_CUBE;
        targetNumber = _number;
    }

    /// <summary>
    /// Notifications with other ids are dropped and info is not used.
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
        return "Break " + targetNumber + " IceCubes";
    }
}
