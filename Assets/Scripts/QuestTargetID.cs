/// <summary>
/// What a quest counts; QuestManager's notifiers send one of these with every event.
/// </summary>
public enum QuestTargetID
{
    CANDY,
    COOKIE,
    FISH,
    FRIEND,
    STAR,
    LEVEL,
    ICE_CUBE,
    CHOCOBALL,
    BUTTERFLY,
    CHESHIRE,
    CREAMCAKE
}
