/// <summary>
/// The stat an effect targets, held in EffectStats.targetStat; Health is 0.
/// </summary>
public enum StatType
{
    Health,
    Stamina,
    Power,
    Speed,
    Paralysis,
    Visibility
}
