/// <summary>
/// The kind of effect in EffectStats.effect; Restore is 0, the default.
/// </summary>
public enum EffectType
{
    Restore,
    Buff,
    Debuff,
    Activate
}
