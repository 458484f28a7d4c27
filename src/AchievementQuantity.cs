using System;

/// <summary>
/// Progress of one achievement in GameData.achieveQt; getReward is 1 once the gold is claimed.
/// </summary>
[Serializable]
public class AchievementQuantity
{
    public int id;
    public int step;
    public int getReward;
}
