/// <summary>
/// Null and Neutral name the same value: no action is running.
/// </summary>
public enum WrestlerAction
{
    Neutral = 0,
    Null = Neutral,
    Attack,
    Dodge,
    Stunned
}
