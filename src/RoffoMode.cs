/// <summary>
/// Start and Charge name the same phase: FightManager sets Charge and PlayerState tests Start.
/// </summary>
public enum RoffoMode
{
    Charge = 0,
    Start = Charge,
    Prepare,
    Smash
}
