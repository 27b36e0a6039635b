/*
 * Wrestler asset; its ID indexes the save's wrestler table, seeded from SaveData.locked.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wrestler : ScriptableObject
{
    public int ID;
    public string Name;
    public GameObject Prefab;
    public WrestlerStats Stats;
    public List<WrestlerAIStats> AIStats;
    public WrestlerSaveData SaveData;
}
