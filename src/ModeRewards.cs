/*
 * Reward amounts each GameMode carries inline in its ModeRewards field.
 */
using System;

[Serializable]
public class ModeRewards
{
    public int matchReward;
    public int completionReward;
    public int streakReward;
}
