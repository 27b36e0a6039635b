/// <summary>
/// How an item effect plays out over time, held in EffectStats.durationType.
/// </summary>
public enum EffectDuration
{
    Instant,
    Gradual,
    Reset
}
