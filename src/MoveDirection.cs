/// <summary>
/// Forward or backward movement; None is 0, so an unset value means no movement.
/// </summary>
public enum MoveDirection
{
    None,
    Forward,
    Backward
}
