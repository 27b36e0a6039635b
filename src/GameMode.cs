/*
 * Mode asset found by ID through SelectionManager; OfflineMode and OnlineMode extend it.
 */
using UnityEngine;

public class GameMode : ScriptableObject
{
    public int ID;
    public bool HasChampionship;
    public ModeRewards ModeRewards;
}
