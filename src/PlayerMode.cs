/// <summary>
/// Who controls a wrestler; SelectionManager defaults the player to Player, the opponent to Ai.
/// </summary>
public enum PlayerMode
{
    Player,
    Ai,
    PlayerAndBot
}
