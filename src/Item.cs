/*
 * Item asset; SaveProperties shows its Icon only while at least one is owned.
 */
using UnityEngine;

public class Item : ScriptableObject
{
    public int ID;
    public Sprite Icon;
    public EffectStats EffectStats;
}
