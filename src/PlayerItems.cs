/*
 * Applies consumable items during a fight. UseItem takes the item from the save, refreshes the
 * item buttons, then applies its EffectStats: an instant stamina refill, health given in steps
 * over time, or a timed effect such as slowing or stunning an AI opponent, raising power, or
 * hiding from the AI. A rim colour on the player's material marks effects, and ResetAura restores
 * the colour read in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerItems : MonoBehaviour
{
    public float MaxStamina
    {
        get
        {
            return infoScript != null ? infoScript.wrestlerData.Stats.stamina : 0;
        }
    }

    public float MaxHealth
    {
        get
        {
            return infoScript != null ? infoScript.wrestlerData.Stats.health : 0;
        }
    }

    public float MaxPower
    {
        get
        {
            return infoScript != null ? infoScript.wrestlerData.Stats.power : 0;
        }
    }

    public float MaxSpeed
    {
        get
        {
            return infoScript != null ? infoScript.wrestlerData.Stats.speed : 0;
        }
    }

    public PlayerAttack attackScript;
    public PlayerHit hitScript;
    public PlayerInfo infoScript;

    public Color origAura;
    public Material playerMat;

    public FightUIManager uiScript;

    void Awake()
    {
        infoScript = GetComponent<PlayerInfo>();
        hitScript = GetComponent<PlayerHit>();
        attackScript = GetComponent<PlayerAttack>();

        uiScript = FindObjectOfType<FightUIManager>();

        // Renderer.material returns this renderer's own material instance, so rim colour changes
        // affect only this fighter.
        playerMat = SceneUtils.GetTransformByTag(transform, "PlayerModel").GetComponent<SkinnedMeshRenderer>().material;
        origAura = playerMat.GetColor("_RimColor");
    }

    /// <summary>
    /// Outside Lewato the item does nothing and is kept; otherwise it is consumed from the save.
    /// </summary>
    public void UseItem(int id)
    {
        if (infoScript.currentState != WrestlerState.Lewato) { return; }
        // Stops when the save reports the item could not be used, so the buttons and effect are
        // skipped.
        if (!SaveManager.Instance.SaveData.properties.UseItem(id)) { return; }

        uiScript.UpdateItemButtons();

        Item itemData = Database.Instance.GetItem(id);
        EffectStats stats = itemData.EffectStats;

        // Of the instant effects only a personal stamina restore does anything, but any instant
        // item schedules the aura reset after 5 s.
        if (stats.durationType == EffectDuration.Instant)
        {
            if (stats.effect == EffectType.Restore)
            {
                if (stats.targetStat == StatType.Stamina)
                {
                    if (stats.target == TargetType.Personal)
                    {
                        playerMat.SetColor("_RimColor", Color.yellow);
                        // Refills to the base maximum through PlayerAttack's capped setter.
                        attackScript.Stamina = attackScript.MaxStamina;
                    }
                }
            }

            Invoke("ResetAura", 5);
        }
        else if (stats.durationType == EffectDuration.Gradual)
        {
            StartCoroutine(GradualEffect(stats));
        }
        else if (stats.durationType == EffectDuration.Reset)
        {
            StartCoroutine(ResetableEffect(stats));
        }
    }

    void ResetAura()
    {
        playerMat.SetColor("_RimColor", origAura);
    }

    IEnumerator GradualEffect(EffectStats stats)
    {
        if (stats.target == TargetType.Personal)
        {
            if (stats.targetStat == StatType.Health)
            {
                playerMat.SetColor("_RimColor", Color.green);
            }
        }

        // Each pass applies amount, waits 0.5 s and lowers durationTime by 1, so 3 gives three
        // ticks over 1.5 s; 0 or less still applies once.
        float time = stats.durationTime;
        do
        {
            if (stats.target == TargetType.Personal)
            {
                if (stats.targetStat == StatType.Health)
                {
                    // The Health setter caps at MaxHealth, so healing never passes base health.
                    hitScript.Health += stats.amount;
                }
            }

            yield return new WaitForSeconds(0.5f);
            time -= 1;

        } while (time > 0);

        Invoke("ResetAura", 0);
    }

    IEnumerator ResetableEffect(EffectStats stats)
    {
        // Here durationTime is a wait in seconds.
        float time = stats.durationTime;
        float origStat = 0;

        if (stats.target == TargetType.Enemy)
        {
            if (stats.effect == EffectType.Debuff)
            {
                if (stats.targetStat == StatType.Speed)
                {
                    // An opponent without AIBrain is left alone.
                    if (infoScript.opponent.GetComponent<AIBrain>())
                    {
                        ChaseState moveState = infoScript.opponent.GetComponent<AIBrain>().stateMachine.GetBehaviour<ChaseState>();
                        origStat = moveState.Speed;

                        infoScript.opponent.GetComponent<AIState>().Slow(time);

                        // Amounts below 1 are fractions of this fighter's own MaxSpeed, others are
                        // absolute; 0.25 with MaxSpeed 8 removes 2.
                        if (stats.amount < 1)
                        {
                            moveState.Speed -= MaxSpeed * stats.amount;
                        }
                        else
                        {
                            moveState.Speed -= stats.amount;
                        }

                        // The speed the debuff took is given back afterwards, so overlapping
                        // debuffs each undo only their own part.
                        origStat -= moveState.Speed;
                        yield return new WaitForSeconds(time);
                        moveState.Speed += origStat;
                    }
                }
            }
            else if (stats.effect == EffectType.Activate)
            {
                if (stats.targetStat == StatType.Paralysis)
                {
                    if (infoScript.opponent.GetComponent<AIBrain>())
                    {
                        // Only an opponent with AIBrain is stunned, given durationTime.
                        infoScript.opponent.GetComponent<AIState>().Stun(time);
                    }
                }
            }
        }
        else if (stats.target == TargetType.Personal)
        {
            if (stats.effect == EffectType.Buff)
            {
                if (stats.targetStat == StatType.Power)
                {
                    playerMat.SetColor("_RimColor", Color.red);
                    origStat = attackScript.AttackDamage;

                    // Below 1 is a fraction of MaxAttack, otherwise a flat add; 0.5 with base
                    // power 10 adds 5. The setter caps the result at MaxAttack, and the change
                    // kept below is measured after that cap.
                    if (stats.amount < 1) { attackScript.AttackDamage += attackScript.MaxAttack * stats.amount; }
                    else { attackScript.AttackDamage += stats.amount; }

                    // Only the power this buff added is taken off again, so overlapping buffs each
                    // undo their own part.
                    origStat = attackScript.AttackDamage - origStat;
                    yield return new WaitForSeconds(time);
                    attackScript.AttackDamage -= origStat;

                    Invoke("ResetAura", 0);
                }
            }
            else if (stats.effect == EffectType.Activate)
            {
                if (stats.targetStat == StatType.Visibility)
                {
                    playerMat.SetColor("_RimColor", Color.cyan);

                    // The opponent's AIState is given durationTime, and the cyan rim lasts the
                    // same time.
                    infoScript.opponent.GetComponent<AIState>().TargetInvisible(time);

                    Invoke("ResetAura", time);
                }
            }
        }
    }
}
