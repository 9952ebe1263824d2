/*
 * Quest for collecting candies of one color: only CANDY notifications whose info parses to the
 * stored color index count.
 */
using UnityEngine;
using UnityEngine.UI;

public class CandyQuest : Quest
{
    /// <summary>
    /// Indexed by the color value, so valid colors are 0 to 5.
    /// </summary>
    private static string[] colorName = new string[] {"blue", "orange", "purple", "green", "red", "yellow"};

    public CandyQuest(int _color, int _number)
    {
        targetID = QuestTargetID.CANDY;
        targetNumber = _number;
        color = _color;
    }

    public override void onNotify(QuestTargetID id, string info)
    {
        bool process = false;
        if (targetID == id)
        {
            if (targetID == QuestTargetID.CANDY)
            {
                // Info must hold an integer string, or int.Parse throws a FormatException. This
                // local shadows the field, which is read as this.color.
                int color = int.Parse(info);
                if (color == this.color)
                {
                    process = true;
                }
            }
            else
            {
                process = true;
            }
        }

        if (process)
        {
            OnCollect(1);
        }
    }

    public override string GetDescription()
    {
        // For example, CandyQuest(2, 10) gives "Collect 10 purple candies".
        return "Collect " + targetNumber + " " + colorName[color] + " candies";
    }
}
