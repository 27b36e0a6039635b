using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the menus chose for the fight: the mode, the player's wrestler and items, the ladder of
/// opponents (one match each) and the rules.
/// </summary>
public class SelectionManager : Singleton<SelectionManager>
{
    public int gameModeId;
    public int storyModeId;
    public int playerId;
    public List<int> opponentIds = new List<int>();
    public int opponentIndex;
    public int rounds = 2;
    public float matchTime = 60;

    public PlayerMode PlayerWrestlerMode = PlayerMode.Player;
    public PlayerMode OpponentWrestlerMode = PlayerMode.Ai;
    public int PlayerFirstItem = -1;
    public int PlayerSecondItem = -1;

    protected override void UponAwake() { }
    protected override void UponDestroy() { }

    public int GetRounds()
    {
        return rounds;
    }

    public int GetMatches()
    {
        return opponentIds.Count;
    }

    public float GetMatchTime()
    {
        return matchTime;
    }

    public Wrestler GetPlayer()
    {
        return Database.Instance.GetWrestler(playerId);
    }

    public Wrestler GetOpponent()
    {
        return Database.Instance.GetWrestler(opponentIds[opponentIndex]);
    }

    public GameMode GetGameMode()
    {
        return Database.Instance.GetGameMode(gameModeId);
    }

    public bool IsStoryMode()
    {
        return gameModeId == storyModeId;
    }

    /// <summary>
    /// Moves up the ladder; the last opponent stays once reached.
    /// </summary>
    public void NextOpponent()
    {
        opponentIndex = Mathf.Clamp(opponentIndex + 1, 0, opponentIds.Count - 1);
    }

    /// <summary>
    /// Back to the story mode at the bottom of the ladder with no items, so the mode still resolves.
    /// </summary>
    public void ResetValues()
    {
        gameModeId = storyModeId;
        opponentIndex = 0;
        PlayerFirstItem = -1;
        PlayerSecondItem = -1;
    }
}
