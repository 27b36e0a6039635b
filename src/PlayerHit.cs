/*
 * Resolves hits reported by the fighter's child Hitboxes. In Lewato a neutral fighter blocks, a
 * dodging one is untouched, and an attacking or stunned one takes damage with a hitstop; at zero
 * health the fighter kneels and FightManager ends the round by knockout. In Roffo's Prepare mode
 * the damage is scaled down and passed to FightManager.RoffoHit instead of lowering health here.
 * Health lives in the sibling PlayerInfo, capped at the wrestler's base health.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerHit : MonoBehaviour
{
    public float Health
    {
        get
        {
            return infoScript != null ? infoScript.currentStats.health : 0;
        }

        // Writes are dropped without PlayerInfo and capped at MaxHealth; GetHit floors it at zero
        // itself.
        set
        {
            if (!infoScript) { return; }
            
            infoScript.currentStats.health = value > MaxHealth ? MaxHealth : value;

        }
    }

    public float MaxHealth
    {
        get
        {
            return infoScript != null ? infoScript.wrestlerData.Stats.health : 0;
        }
    }

    public GameObject blockParticle;

    public GameObject hitParticle;

    public Animator animator;

    public FightUIManager uiScript;

    public GameCam camScript;

    public PlayerInfo infoScript;

    public bool hitstopping;

    public IEnumerator hitstopCoroutine;

    public IEnumerator blockCoroutine;

    private void Awake()
    {
        infoScript = GetComponent<PlayerInfo>();

        animator = GetComponent<Animator>();

        uiScript = FindObjectOfType<FightUIManager>();

        camScript = FindObjectOfType<GameCam>();

        blockParticle = Database.Instance.GetParticle(0);
        hitParticle = Database.Instance.GetParticle(1);

        Hitbox[] hitboxes = GetComponentsInChildren<Hitbox>();
        foreach (var hitbox in hitboxes)
        {
            hitbox.Init(this);
        }
    }

    public void GetHit(float damage, Vector3 contactPoint, HitboxType hitboxType)
    {
        // Ignored once dead and during a hitstop, so overlapping hits during the pause are
        // dropped.
        if (infoScript.dead || hitstopping) { return; }

        #region LEWATO
        if (infoScript.currentState == WrestlerState.Lewato)
        {
            if (infoScript.currentAction == WrestlerAction.Neutral)
            {
                PoolManager.Instance.UseParticle(0, contactPoint);

                if (hitboxType == HitboxType.High)
                {
                    animator.SetTrigger("Block");
                }
                else if (hitboxType == HitboxType.Middle)
                {
                    animator.SetTrigger("Block2");
                }

                SoundManager.Instance.PlaySFX("daan");

                // Restarting the guard timer keeps an earlier block's timer from ending this
                // block's window early.
                if (blockCoroutine != null)
                {
                    StopCoroutine(blockCoroutine);
                }
                blockCoroutine = WaitBlock();
                StartCoroutine(blockCoroutine);
                return;
            }
            else if (infoScript.currentAction == WrestlerAction.Dodge)
            {
                return;
            }
            else if (
                infoScript.currentAction == WrestlerAction.Attack ||
                infoScript.currentAction == WrestlerAction.Stunned
            )
            {
                PoolManager.Instance.UseParticle(1, contactPoint);
                // Subtract, then floor at zero: 3 health and 5 damage gives 0, which triggers the
                // knockout below.
                Health -= damage;

                Health = Health < 0 ? 0 : Health;

                float hitPauseTime = 0;

                // A knockout or middle hit pauses 0.03 s and a high hit 0.06 s, which Hitstop
                // stretches as described there.
                if (Health == 0)
                {
                    animator.SetTrigger("PunchHitHeavy");
                    hitPauseTime = 0.03f;
                }
                else if (hitboxType == HitboxType.High)
                {
                    var ranNum = Random.Range(0, 2) + 1;
                    if (ranNum == 1) { animator.SetTrigger("PunchHitLight"); }
                    else if (ranNum == 2) { animator.SetTrigger("PunchHitLight"); }
                    hitPauseTime = 0.06f;
                }
                else if (hitboxType == HitboxType.Middle)
                {
                    animator.SetTrigger("PunchHitLight");
                    hitPauseTime = 0.03f;
                }

                camScript.Shake();

                SoundManager.Instance.PlaySFX("punch");

                if (hitstopping)
                {
                    StopCoroutine(hitstopCoroutine);
                }
                hitstopCoroutine = Hitstop(hitPauseTime);
                StartCoroutine(hitstopCoroutine);
            }

            // Neutral and dodge return early above, so only the other actions reach this check.
            if (Health == 0)
            {
                animator.SetTrigger("SmashHitForward");
                animator.SetBool("Kneel", true);

                SoundManager.Instance.PlaySFX("daan");

                infoScript.dead = true;

                FightManager.Instance.EndRound(infoScript.playerNumber, WinType.Knockout);
            }

            // Runs after the knockout check, so the bar sees the final health.
            uiScript.TrailPlayerHealth(infoScript.playerNumber, this);
        }
        #endregion
        #region ROFFO
        else if (infoScript.currentState == WrestlerState.Roffo)
        {
            RoffoMode mode = FightManager.Instance.roffoMode;
            if (mode == RoffoMode.Prepare)
            {
                if (infoScript.currentAction == WrestlerAction.Neutral)
                {
                    PoolManager.Instance.UseParticle(0, contactPoint);
                    // A guarded Roffo hit passes a sixth of the damage and a hit mid-attack a
                    // third, e.g. 12 damage gives 2 or 4; health is not changed here.
                    float damageInflict = damage / 6;
                    FightManager.Instance.RoffoHit(damageInflict, infoScript.playerNumber);
                    SoundManager.Instance.PlaySFX("daan");
                }
                else if (infoScript.currentAction == WrestlerAction.Attack)
                {
                    PoolManager.Instance.UseParticle(1, contactPoint);
                    float damageInflict = damage / 3;
                    FightManager.Instance.RoffoHit(damageInflict, infoScript.playerNumber);

                    animator.SetTrigger("PunchHitRoffo");
                    camScript.Shake();

                    SoundManager.Instance.PlaySFX("punch");
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Freezes this fighter's Animator for twice the time, then both fighters' for the time once
    /// more, in real time; 0.06 freezes this one 0.18 s and the opponent 0.06 s.
    /// </summary>
    IEnumerator Hitstop(float time)
    {
        hitstopping = true;

        animator.enabled = false;
        yield return new WaitForSecondsRealtime(time * 2);
        var enemyAnim = infoScript.opponent.GetComponent<Animator>();
        enemyAnim.enabled = false;

        yield return new WaitForSecondsRealtime(time);
        animator.enabled = true;
        enemyAnim.enabled = true;

        hitstopping = false;
    }

    IEnumerator WaitBlock()
    {
        // Flags the fighter as dodging for 0.3 s after a block, so GetHit ignores follow-up hits
        // in that window.
        infoScript.currentAction = WrestlerAction.Dodge;

        yield return new WaitForSeconds(0.3f);

        infoScript.currentAction = WrestlerAction.Neutral;
    }
}
