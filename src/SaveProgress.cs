/*
 * Match record counters kept in SaveData.progress; every one starts at zero in a new save.
 */
using System;

[Serializable]
public class SaveProgress
{
    public int wins;
    public int losses;
    public int draws;
    public int knockouts;
    public int knockoutsReceived;
    public int knockdowns;
    public int knockdownsReceived;
    public int championships;
    public int championshipWins;
}
