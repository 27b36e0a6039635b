/*
 * An item's effect settings; Serializable, so Unity saves them inside the Item asset.
 */
using System;

[Serializable]
public class EffectStats
{
    public EffectDuration durationType;
    public EffectType effect;
    public StatType targetStat;
    public TargetType target;
    public float amount;
    public float durationTime;
}
