/*
 * Turns a fighter's inputs into light punches, uppercuts, dodges and Roffo actions. Power and
 * stamina live in the sibling PlayerInfo's currentStats and are capped at the wrestler's base
 * stats. Each move checks death, a decided winner and the fighter's state, spends stamina, fires
 * Animator triggers and flags the action on PlayerInfo for a clip length. Awake hands this script
 * to every child AttackPoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerAttack : MonoBehaviour
{
    /// <summary>
    /// Reads 0 without PlayerInfo; writes are capped at the base power MaxAttack, with no lower
    /// bound.
    /// </summary>
    public float AttackDamage
    {
        get
        {
            if (infoScript == null) { return 0; }
            return infoScript.currentStats.power;
        }
        
        set
        {
            infoScript.currentStats.power = value > MaxAttack ? MaxAttack : value;
        }
    }

    public float Stamina
    {
        get
        {
            return infoScript != null ? infoScript.currentStats.stamina : 0;
        }

        set
        {
            // Writes are dropped without PlayerInfo and capped at MaxStamina; the floor of 0 comes
            // from ExpendStamina.
            if (!infoScript) { return; }

            infoScript.currentStats.stamina = value > MaxStamina ? MaxStamina : value;
        }
    }

    public float MaxAttack
    {
        get
        {
            return infoScript != null ? infoScript.wrestlerData.Stats.power : 0;
        }
    }

    public float MaxStamina
    {
        get
        {
            return infoScript != null ? infoScript.wrestlerData.Stats.stamina : 0;
        }
    }

    public bool IsDead
    {
        get
        {
            if (infoScript == null) { return false; }
            return infoScript.dead;
        }
    }

    public bool attacking;

    public bool dodging;

    public Animator animator;

    public PlayerInfo infoScript;

    /// <summary>
    /// Triggers set just before take effect on the Animator's next update, so this is the length of
    /// the state playing when the move was pressed; it sets how long the action stays flagged.
    /// </summary>
    public float CurrentClipTime => animator.GetCurrentAnimatorStateInfo(0).length;

    IEnumerator toggleCoroutine;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        infoScript = GetComponent<PlayerInfo>();

        AttackPoint[] attackPoints = GetComponentsInChildren<AttackPoint>();
        foreach (var attackPoint in attackPoints)
        {
            attackPoint.Init(this);
        }
    }

    public void LightPunch()
    {
        // Vibrates on every press, including ones the checks below reject.
        HandheldUtils.Vibrate(60);

        if (
            IsDead ||
            FightManager.Instance.winner != PlayerNumber.None ||
            infoScript.currentState == WrestlerState.Standby ||
            infoScript.currentState == WrestlerState.Emote
        ) { return; }
        
        // Both branches mirror each other: the punch uses the hand in attackDirection, then flips
        // it, so presses alternate Left, Right, Left.
        DirectionType curDir = infoScript.attackDirection;
        if (curDir == DirectionType.Left)
        {
            // Needs at least the 1.1 stamina the punch costs.
            if (Stamina < 1.1f) { return; }

            animator.SetTrigger("LeftPunch");
            // Outside Roffo the LightPunch trigger is added and the hit lands high; in Roffo only
            // the hand trigger fires and the hit counts as middle.
            if (infoScript.currentState != WrestlerState.Roffo)
            {
                animator.SetTrigger("LightPunch");
                infoScript.attackType = HitboxType.High;
            }
            else if (infoScript.currentState == WrestlerState.Roffo)
            {
                infoScript.attackType = HitboxType.Middle;
            }

            ExpendStamina(-1.1f);
            ToggleAction(WrestlerAction.Attack, CurrentClipTime);
            infoScript.attackDirection = DirectionType.Right;
        }
        else if (curDir == DirectionType.Right)
        {
            if (Stamina < 1.1f) { return; }

            animator.SetTrigger("RightPunch");
            if (infoScript.currentState != WrestlerState.Roffo)
            {
                animator.SetTrigger("LightPunch");
                infoScript.attackType = HitboxType.High;
            }
            else if (infoScript.currentState == WrestlerState.Roffo)
            {
                infoScript.attackType = HitboxType.Middle;
            }

            ExpendStamina(-1.1f);
            ToggleAction(WrestlerAction.Attack, CurrentClipTime);
            infoScript.attackDirection = DirectionType.Left;
        }
    }

    public void UppercutPunch()
    {
        HandheldUtils.Vibrate(60);

        // Unlike the light punch, an uppercut is refused while an attack is flagged and is allowed
        // only in Lewato.
        if (IsDead ||
            attacking ||
            FightManager.Instance.winner != PlayerNumber.None ||
            infoScript.currentState != WrestlerState.Lewato) { return; }

        DirectionType curDir = infoScript.attackDirection;
        if (curDir == DirectionType.Left)
        {
            // Costs 3 stamina, always hits high and alternates hands like the light punch.
            if (Stamina < 3) { return; }

            animator.SetTrigger("Uppercut");
            animator.SetTrigger("LeftPunch");
            infoScript.attackType = HitboxType.High;
            ExpendStamina(-3);
            ToggleAction(WrestlerAction.Attack, CurrentClipTime);
            infoScript.attackDirection = DirectionType.Right;
        }
        else if (curDir == DirectionType.Right)
        {
            if (Stamina < 3) { return; }

            animator.SetTrigger("Uppercut");
            animator.SetTrigger("RightPunch");
            infoScript.attackType = HitboxType.High;
            ExpendStamina(-3);
            ToggleAction(WrestlerAction.Attack, CurrentClipTime);
            infoScript.attackDirection = DirectionType.Left;
        }
    }

    public void Dodge()
    {
        // There is no stamina check; ExpendStamina floors the result, so 0.5 stamina becomes 0
        // rather than -0.2.
        if (IsDead || attacking || FightManager.Instance.winner != PlayerNumber.None)
        { return; }

        animator.SetTrigger("Dodge");
        ExpendStamina(-0.7f);

        ToggleAction(WrestlerAction.Dodge, CurrentClipTime);
    }

    public void RoffoStance()
    {
        HandheldUtils.Vibrate(45);

        // Refused when the opponent stands farther away than FightManager.minRoffoDistance.
        if (IsDead ||
            FightManager.Instance.winner != PlayerNumber.None ||
            Vector3.Distance(transform.position, infoScript.opponent.transform.position) > FightManager.Instance.minRoffoDistance ||
            infoScript.currentState == WrestlerState.Emote
        ) { return; }

        // Three outcomes: outside Roffo while FightManager reports Roffo as the priority state,
        // the press cancels the grab; outside Roffo with at least 5 stamina, it spends 5 and
        // starts Roffo; inside Roffo it smashes, but only in Smash mode.
        if (infoScript.currentState != WrestlerState.Roffo &&
            FightManager.Instance.GetPriorityFightState() == WrestlerState.Roffo
        )
        {
            FightManager.Instance.CancelGrab();
        }
        else if (infoScript.currentState != WrestlerState.Roffo && Stamina >= 5)
        {
            ExpendStamina(-5);
            FightManager.Instance.InitiateRoffo(infoScript.playerNumber);
        }
        else if (infoScript.currentState == WrestlerState.Roffo)
        {
            RoffoMode mode = FightManager.Instance.roffoMode;
            if (mode == RoffoMode.Smash)
            {
                FightManager.Instance.RoffoSmash(infoScript.playerNumber);
            }
        }
    }

    /// <summary>
    /// cost is negative when spending; the result is clamped to 0..MaxStamina, e.g. 2 plus -3 gives
    /// 0.
    /// </summary>
    void ExpendStamina(float cost)
    {
        Stamina += cost;

        Stamina = Stamina < 0 ? 0 : Stamina;
        Stamina = Stamina > MaxStamina ? MaxStamina : Stamina;
    }

    /// <summary>
    /// A new action replaces a running one: the old timer is stopped and the flags reset first, so
    /// the old timer cannot clear the new action when it finishes.
    /// </summary>
    void ToggleAction(WrestlerAction action, float duration)
    {
        if (attacking || dodging)
        {
            StopCoroutine(toggleCoroutine);
            attacking = false;
            dodging = false;
            infoScript.currentAction = WrestlerAction.Neutral;
        }

        toggleCoroutine = ToggleActionTime(action, duration);
        StartCoroutine(toggleCoroutine);
    }

    /// <summary>
    /// Flags the action on this script and on PlayerInfo for duration seconds of scaled time, then
    /// returns both to neutral.
    /// </summary>
    IEnumerator ToggleActionTime(WrestlerAction action, float duration)
    {
        if (action == WrestlerAction.Attack) { attacking = true; }
        else if (action == WrestlerAction.Dodge) { dodging = true; }

        infoScript.currentAction = action;

        yield return new WaitForSeconds(duration);

        infoScript.currentAction = WrestlerAction.Neutral;

        if (action == WrestlerAction.Attack) { attacking = false; }
        else if (action == WrestlerAction.Dodge) { dodging = false; }
    }
}
