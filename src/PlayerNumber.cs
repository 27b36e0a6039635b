/// <summary>
/// None, Draw and Null all mean no winner (or no grab initiator) yet. First and Second are also the
/// fighters' physics layers, so they are user layers.
/// </summary>
public enum PlayerNumber
{
    None = 0,
    Draw = None,
    Null = None,
    First = 8,
    Second = 9
}
