/// <summary>
/// Whom an effect applies to, held in EffectStats.target; Personal is 0.
/// </summary>
public enum TargetType
{
    Personal,
    Enemy
}
