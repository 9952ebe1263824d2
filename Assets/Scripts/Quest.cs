using UnityEngine;

/// <summary>
/// A daily quest or achievement: counts what its subclass listens for until targetNumber is reached.
/// </summary>
public abstract class Quest
{
    public QuestTargetID targetID;
    public int targetNumber;
    public int collected;
    public int color;
    public bool claimed;

    public abstract void onNotify(QuestTargetID id, string info);

    public abstract string GetDescription();

    public void OnCollect(int amount)
    {
        // Progress stops at the target.
        collected = Mathf.Min(collected + amount, targetNumber);
    }

    public bool IsCompleted()
    {
        return collected >= targetNumber;
    }
}
