/// <summary>
/// How a match was decided; Draw is 0, so it is the default.
/// </summary>
public enum WinType
{
    Draw,
    Knockout,
    Knockdown,
    Timeout
}
