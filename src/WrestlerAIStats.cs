using System;
using UnityEngine;

/// <summary>
/// The AI's settings for one difficulty. controller is the decision state machine AIBrain runs.
/// </summary>
[Serializable]
public class WrestlerAIStats
{
    public DifficultyMode difficultyMode;
    public RuntimeAnimatorController controller;
    public IntellectType intellectType;
    public float minIdleTime;
    public float maxIdleTime;
    public float minRoffoIdleTime;
    public float maxRoffoIdleTime;
    public float minSmashRate;
    public float maxSmashRate;
    public int minAttackBurst;
    public int maxAttackBurst;
    public float minRoffoTolerance;
}
