/// <summary>
/// A wrestler's state; Idle is 0, so an unset field reads Idle.
/// </summary>
public enum WrestlerState
{
    Idle,
    Lewato,
    Roffo,
    Standby,
    Extras,
    Emote
}
