/// <summary>
/// A choice of left or right; Left is 0, the default value.
/// </summary>
public enum DirectionType
{
    Left,
    Right
}
