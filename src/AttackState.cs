/*
 * Decides and runs the AI's attacks as a behaviour on the decision state machine built by AIBrain.
 * On entering the state it rolls an attack burst and, in Lewato, may start a Roffo; in Roffo Smash
 * it starts the repeating smash loop instead. Each update then fires a punch on the body Animator
 * unless one is already playing. AttackWaitTime holds currentAction at Attack for the clip's
 * length, then counts the burst down into the state machine's AttackBurst parameter. Exiting the
 * state resets that count and releases the action.
 */
using System.Collections;
using UnityEngine;

public class AttackState : StateMachineBehaviour {
    /// <summary>
    /// Attacks left in this visit to the state. AttackWaitTime decrements it, with a floor of 0.
    /// </summary>
    private int attackBurst;
    /// <summary>
    /// True while AttackWaitTime is running, which gates OnStateUpdate so only one attack plays at
    /// a time.
    /// </summary>
    public bool attacking;

    public Animator animator;
    /// <summary>
    /// animator is the decision state machine, captured in OnStateEnter. bodyAnimator is the
    /// wrestler's animator from Init, which receives the punch triggers.
    /// </summary>
    public Animator bodyAnimator;

    //References
    public AIState stateScript;
    public AIBrain brainScript;
    protected GameObject go;

    //Originals
    public Color origAura;
    /// <summary>
    /// Body material shared with AIState's status effects, which tint its _RimColor and then
    /// restore origAura.
    /// </summary>
    public Material aiMat;

    private IEnumerator attackWaitCoroutine;

    #region Passed Information to External Script
    public float AttackDamage {
        get {
            return (brainScript != null) ? brainScript.currentStats.power : 0;
        }
    }

    public float Stamina {
        get {
            return (brainScript != null) ? brainScript.currentStats.stamina : 0;
        }
    }

    public float HealthPercent {
        get {
            return (brainScript != null) ? brainScript.currentStats.health / brainScript.wrestlerData.Stats.health : 0;
        }
    }

    /// <summary>
    /// Used as the attack's duration; it is 0 if Init never ran.
    /// </summary>
    public float CurrentClipTime {
        get {
            return (bodyAnimator != null) ? bodyAnimator.GetCurrentAnimatorStateInfo(0).length : 0;
        }
    }

    public bool IsDead {
        get {
            return (brainScript != null) ? brainScript.dead : false;
        }
    }
    #endregion

    /// <summary>
    /// Called by AIBrain.Init. brainScript and stateScript must be set before OnStateEnter runs.
    /// </summary>
    public void Init(GameObject go, Animator bodyAnimator, AIBrain brainScript, AIState stateScript, Material aiMat) {
        this.go = go;
        this.bodyAnimator = bodyAnimator;
        this.brainScript = brainScript;
        this.stateScript = stateScript;
        this.aiMat = aiMat;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        this.animator = animator;
        WrestlerState state = brainScript.currentState;
        RoffoMode roffoType = brainScript.currentRoffo;
        WrestlerAIStats aiStats = brainScript.currentAIStats;

        if (state == WrestlerState.Lewato) {
            // The int overload is used, so maxAttackBurst itself is never rolled.
            attackBurst = Random.Range(aiStats.minAttackBurst, aiStats.maxAttackBurst);

            // A Roffo needs a visible target, health at or below the tolerance fraction, 5 stamina
            // to spend and range within FightManager's limit. Random.Range(1, rate) excludes rate,
            // so Smart rolls 1..49 with 25 values passing, and others roll 1..99 with 50 passing,
            // both close to even odds.
            if (!stateScript.invisibleTarget && HealthPercent <= aiStats.minRoffoTolerance && Stamina >= 5 && animator.GetFloat("TargetDistance") <= SingletonBase<FightManager>.Instance.minRoffoDistance) {
                int rate;

                if (aiStats.intellectType == IntellectType.Smart) {
                    rate = 50;
                } else {
                    rate = 100;
                }

                int chance = Random.Range(1, rate);

                if (chance >= rate / 2) {
                    stateScript.ExpendStamina(-5);
                    SingletonBase<FightManager>.Instance.InitiateRoffo(brainScript.playerNumber);
                }
            }
        } else if (state == WrestlerState.Roffo) {
            if (roffoType == RoffoMode.Prepare) {
                attackBurst = Random.Range(aiStats.minAttackBurst, aiStats.maxAttackBurst);
            } else if (roffoType == RoffoMode.Smash) {
                // Only one smash loop runs at a time; AIState stops it once a winner is known.
                if (stateScript.smashCoroutine != null) {
                    return;
                }

                stateScript.smashCoroutine = SmashTime();
                stateScript.StartCoroutine(stateScript.smashCoroutine);
            }
        }
    }

    /// <summary>
    /// Leaving the state cancels any pending wait and sends 0, so the state machine does not see a
    /// stale burst count.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        attacking = false;
        attackBurst = 0;
        if (attackWaitCoroutine != null) {
            stateScript.StopCoroutine(attackWaitCoroutine);
        }
        animator.SetInteger("AttackBurst", attackBurst);

        if (brainScript.currentAction == WrestlerAction.Attack) {
            brainScript.currentAction = WrestlerAction.Neutral;
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (attacking) {
            return;
        }

        Attack(animator);
    }

    private void Attack(Animator animator) {
        if (IsDead) {
            return;
        }

        // Both rolls are 1..10. chance2 above 8 (20%) picks the uppercut over the punch, and
        // chance of 5 or below (50%) picks the left hand in Roffo Prepare.
        int chance = Random.Range(0, 10) + 1;
        int chance2 = Random.Range(0, 10) + 1;
        if (brainScript.currentState == WrestlerState.Lewato) {
            //Punches
            if (chance2 <= 8 && !attacking) {
                if (SingletonBase<FightManager>.Instance.winner != PlayerNumber.None) {
                    return;
                }

                if (Stamina < 1.1f) {
                    return;
                }

                bodyAnimator.SetTrigger("LightPunch");

                // Punches alternate hands through the shared attackDirection.
                if (brainScript.attackDirection == DirectionType.Left) {
                    bodyAnimator.SetTrigger("LeftPunch");
                    brainScript.attackDirection = DirectionType.Right;
                } else if (brainScript.attackDirection == DirectionType.Right) {
                    bodyAnimator.SetTrigger("RightPunch");
                    brainScript.attackDirection = DirectionType.Left;
                }

                brainScript.attackType = HitboxType.High;
                // A punch costs 1.1 stamina and the uppercut 3, matching the minimums checked
                // above.
                AttackWait(CurrentClipTime);
                stateScript.ExpendStamina(-1.1f);
            }
            //Special Uppercut
            else if (chance2 > 8 && !attacking) {
                if (SingletonBase<FightManager>.Instance.winner != PlayerNumber.None) {
                    return;
                }

                if (Stamina < 3) {
                    return;
                }

                bodyAnimator.SetTrigger("Uppercut");

                if (brainScript.attackDirection == DirectionType.Left) {
                    bodyAnimator.SetTrigger("LeftPunch");
                    brainScript.attackDirection = DirectionType.Right;
                } else if (brainScript.attackDirection == DirectionType.Right) {
                    bodyAnimator.SetTrigger("RightPunch");
                    brainScript.attackDirection = DirectionType.Left;
                }

                brainScript.attackType = HitboxType.High;
                AttackWait(CurrentClipTime);
                stateScript.ExpendStamina(-3);
            }
        } else if (brainScript.currentState == WrestlerState.Roffo) {
            RoffoMode roffoType = brainScript.currentRoffo;

            // Roffo Prepare punches cost no stamina and target the Middle hitbox.
            if (roffoType == RoffoMode.Prepare) {
                if (SingletonBase<FightManager>.Instance.winner != PlayerNumber.None) {
                    return;
                }

                if (chance <= 5) {
                    bodyAnimator.SetTrigger("LeftPunch");
                } else {
                    bodyAnimator.SetTrigger("RightPunch");
                }
                
                brainScript.attackType = HitboxType.Middle;
                AttackWait(CurrentClipTime);
            }
        }
    }

    private void AttackWait(float time) {
        attackWaitCoroutine = AttackWaitTime(time);
        stateScript.StartCoroutine(attackWaitCoroutine);
    }

    private void SpecialMove() {
        aiMat.SetColor("_RimColor", Color.red);
    }

    /// <summary>
    /// Uses the animator captured in OnStateEnter, so the state must have been entered first.
    /// </summary>
    private IEnumerator AttackWaitTime(float time) {
        attacking = true;
        brainScript.currentAction = WrestlerAction.Attack;
        yield return new WaitForSeconds(time);
        brainScript.currentAction = WrestlerAction.Neutral;
        attackBurst--;
        attackBurst = (attackBurst < 0) ? 0 : attackBurst;
        animator.SetInteger("AttackBurst", attackBurst);
        attacking = false;
    }

    /// <summary>
    /// Calls RoffoSmash at random intervals between minSmashRate and maxSmashRate until AIState
    /// stops the coroutine.
    /// </summary>
    private IEnumerator SmashTime() {
        WrestlerAIStats aiStats = brainScript.currentAIStats;
        PlayerNumber number = brainScript.playerNumber;

        while (true) {
            yield return new WaitForSeconds(Random.Range(aiStats.minSmashRate, aiStats.maxSmashRate));
            SingletonBase<FightManager>.Instance.RoffoSmash(number);
        }
    }
}
