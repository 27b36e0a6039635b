/// <summary>
/// Two hitbox heights; High is 0 and Middle is 1.
/// </summary>
public enum HitboxType
{
    High,
    Middle
}
