/*
 * A wrestler's base stats, stored inline in Wrestler.Stats.
 */
using System;

[Serializable]
public class WrestlerStats
{
    public float health;
    public float power;
    public float speed;
    public float stamina;
}
