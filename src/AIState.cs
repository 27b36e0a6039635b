/*
 * Runs the AI wrestler's body each frame. It pulls the fight and Roffo states from FightManager
 * into AIBrain, feeds stamina, health, distance and state flags to the decision state machine, and
 * sets the body Animator's parameters and layer 1 weight for the current fight phase. While an
 * action other than Neutral is active, it cancels movement and skips the phase animation and
 * stamina steps. LateUpdate keeps the body on the z = 0 plane and at its starting height. It also
 * owns stamina changes, timed status effects and hitstop helpers, and it hosts coroutines started
 * by AttackState.
 */
using System.Collections;
using UnityEngine;

public class AIState : MonoBehaviour {
    private Animator animator;
    public AIBrain brainScript;

    //States
    private bool smashEnd;
    /// <summary>
    /// While true, TargetDistance reports a random distance and AttackState will not start a Roffo.
    /// </summary>
    public bool invisibleTarget;

    //Layer Control
    public float layerWeight;
    public float origY;

    //Coroutines
    public IEnumerator smashCoroutine;

    /// <summary>
    /// Update reads brainScript.stateMachine and brainScript.opponent, so AIBrain.Init must have
    /// run before the first Update.
    /// </summary>
    private void Start() {
        //Instantiates Components
        animator = GetComponent<Animator>();
        brainScript = GetComponent<AIBrain>();
        // 1.1 is the normal playback speed, and ResetHitstop restores the same value.
        animator.speed = 1.1f;

        //Bot Layer Weight Storage
        layerWeight = animator.GetLayerWeight(1);
        origY = transform.position.y;
    }

    private void Update() {
        UpdateStates();
        UpdateStateMachine();

        // Once the fight leaves Standby, the state machine's Start flag is raised, and this class
        // never clears it.
        if (brainScript.currentState != WrestlerState.Standby) {
            if (!brainScript.stateMachine.GetBool("Start")) {
                brainScript.stateMachine.SetBool("Start", true);
            }
        }
        
        // Returning early also skips Move, so stamina neither regenerates nor drains while
        // attacking or stunned.
        if (brainScript.currentAction != WrestlerAction.Neutral) {
            //Cancel anything to do with movement while in certain action
            if (animator.GetBool("Move")) {
                animator.SetBool("Move", false);
            }
            
            // Attacks drop layer 1 at once, so that layer's animation does not blend over the
            // attack.
            if (brainScript.currentAction == WrestlerAction.Attack) {
                if (animator.GetLayerWeight(1) != 0) {
                    SetLayerWeight(1, 0);
                }
            }

            return;
        }

        //Animator States
        UpdateAnimatorStates();

        //Movement
        Move();
    }

    private void LateUpdate() {
        //Lock AI in usual 2D arena
        if (!Mathf.Approximately(transform.position.z, 0)) {
            transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.MoveTowards(transform.position.z, 0, 10 * Time.smoothDeltaTime));
        }

        if (!Mathf.Approximately(transform.position.y, origY)) {
            transform.position = new Vector3(transform.position.x, origY, transform.position.z);
        }
    }

    /// <summary>
    /// Sets the weight instantly and resyncs layerWeight, so a later lerp starts from this value.
    /// </summary>
    public void SetLayerWeight(int targetLayer, int targetWeight) {
        animator.SetLayerWeight(targetLayer, targetWeight);
        layerWeight = targetWeight;
    }

    /// <summary>
    /// Steps layerWeight toward targetWeight by damp per second, then clamps it to 0..1. Called
    /// each frame it converges; for example, damp 1.5 takes about 0.67 s to go from 0 to 1. The
    /// only call here targets 1, where the clamp stops any overshoot.
    /// </summary>
    private void LerpLayerWeight(int targetLayer, int targetWeight, float damp) {
        if (layerWeight != targetWeight) {
            layerWeight += (layerWeight < targetWeight) ? damp * Time.deltaTime : -damp * Time.deltaTime;
        }

        //Clamp
        layerWeight = (layerWeight > 1) ? 1 : layerWeight;
        layerWeight = (layerWeight < 0) ? 0 : layerWeight;
        animator.SetLayerWeight(targetLayer, layerWeight);
    }

    //Stamina Regen/Expulsion
    public void ExpendStamina(float amount) {
        brainScript.currentStats.stamina += amount;
        brainScript.currentStats.stamina = (brainScript.currentStats.stamina < 0) ? 0 : brainScript.currentStats.stamina;
        brainScript.currentStats.stamina = (brainScript.currentStats.stamina > brainScript.wrestlerData.Stats.stamina) ? brainScript.wrestlerData.Stats.stamina : brainScript.currentStats.stamina;
    }

    /// <summary>
    /// The Roffo mode is copied only while the fight is in Roffo, so currentRoffo keeps its last
    /// value in other states.
    /// </summary>
    private void UpdateStates() {
        //Fight State
        WrestlerState fightState = SingletonBase<FightManager>.Instance.GetFightState(brainScript.playerNumber);
        if (brainScript.currentState != fightState) {
            brainScript.currentState = fightState;
        }

        //Roffo State
        RoffoMode roffoState = SingletonBase<FightManager>.Instance.roffoMode;
        if (brainScript.currentState == WrestlerState.Roffo) {
            if (brainScript.currentRoffo != roffoState) {
                brainScript.currentRoffo = roffoState;
            }
        }
    }

    private void UpdateAnimatorStates() {
        //Standby
        if (brainScript.currentState == WrestlerState.Standby) {
            if (animator.GetLayerWeight(1) != 1) {
                SetLayerWeight(1, 1);
            }
            
            animator.SetBool("Idle", true);
            animator.SetBool("Lewato", false);
            animator.SetBool("Roffo", false);
            animator.SetBool("Extras", false);
        }
        
        //Lewato
        else if (brainScript.currentState == WrestlerState.Lewato) {
            animator.SetBool("Idle", true);
            animator.SetBool("Roffo", false);
            animator.SetBool("Extras", false);
            animator.SetBool("Lewato", false);
            
            // Forward 0 means standing. Layer 1 blends in over time, and the taunt depends on
            // range: waving hands within 3.5 units, raised hands beyond that.
            if (animator.GetFloat("Forward") == 0) {
                if (animator.GetLayerWeight(1) != 1) {
                    LerpLayerWeight(1, 1, 1.5f);
                }

                if (TargetDistance() <= 3.5f) {
                    animator.SetBool("WavingHands", true);
                    animator.SetBool("RaisedHands", false);
                } else {
                    animator.SetBool("RaisedHands", true);
                    animator.SetBool("WavingHands", false);
                }
                
                animator.SetBool("Move", false);
                animator.SetFloat("Forward", 0);
            } else {
                // Moving drops layer 1 at once rather than blending it out.
                if (animator.GetLayerWeight(1) != 0) {
                    SetLayerWeight(1, 0);
                }
                
                animator.SetBool("Move", true);
            }
        }

        //Roffo
        else if (brainScript.currentState == WrestlerState.Roffo) {
            if (animator.GetLayerWeight(1) != 0) {
                SetLayerWeight(1, 0);
            }
            
            animator.SetBool("Lewato", false);
            animator.SetBool("Idle", false);
            animator.SetBool("Extras", false);
            animator.SetBool("Roffo", true);
            animator.SetBool("Move", false);

            PlayerNumber winner = SingletonBase<FightManager>.Instance.winner;
            // smashEnd is set after this block and not cleared in this class, so the end sequence
            // plays once. It stops the smash loop started by AttackState and picks the end
            // animation by knockdownType: 1 uses the charge direction or the forward hit, and 2
            // uses the smash trigger or the plain hit.
            if (brainScript.currentRoffo == RoffoMode.Smash && winner != PlayerNumber.None && !smashEnd) {
                StopCoroutine(smashCoroutine);
                
                animator.SetBool("End", true);
                
                int knockdownType = SingletonBase<FightManager>.Instance.knockdownType;

                if (winner == brainScript.playerNumber) {
                    animator.SetInteger("SmashType", knockdownType);
                    
                    if (knockdownType == 1) {
                        animator.SetFloat("RoffoDir", SingletonBase<FightManager>.Instance.roffoCharge);
                    } else if (knockdownType == 2) {
                        animator.SetTrigger("Smash");
                    }
                    
                    animator.SetBool("Win", true);
                } else {
                    animator.SetBool("Kneel", true);

                    if (knockdownType == 1) {
                        animator.SetTrigger("SmashHitForward");
                    } else if (knockdownType == 2) {
                        animator.SetTrigger("SmashHit");
                    }
                }

                smashEnd = true;
            } else {
                if (brainScript.currentRoffo == RoffoMode.Charge) {
                    animator.SetBool("RoffoMove", true);
                    animator.SetFloat("RoffoDir", SingletonBase<FightManager>.Instance.roffoCharge);
                } else {
                    animator.SetBool("RoffoMove", false);
                }
            }
        }

        //Extras
        else if (brainScript.currentState == WrestlerState.Extras) {
            if (animator.GetLayerWeight(1) != 0) {
                SetLayerWeight(1, 0);
            }
            
            animator.SetBool("Roffo", false);
            animator.SetBool("RoffoMove", false);
            animator.SetBool("Lewato", false);
            animator.SetBool("Move", false);
            animator.SetBool("Idle", false);
            
            animator.SetFloat("Forward", 0);

            // A dance is picked only when neither dance flag is set, so it stays fixed for the
            // rest of Extras. A danceType other than 1 or 2 leaves both flags off, and the pick is
            // tried again next frame.
            if (!animator.GetBool("Dance1") && !animator.GetBool("Dance2")) {
                int danceType = SingletonBase<FightManager>.Instance.danceType;
                animator.SetBool("Dance1", false);
                animator.SetBool("Dance2", false);

                if (danceType == 1) {
                    animator.SetBool("Dance1", true);
                } else if (danceType == 2) {
                    animator.SetBool("Dance2", true);
                }
            }

            animator.SetBool("Extras", true);
        }
    }

    private void UpdateStateMachine() {
        // Stamina and Health are passed as fractions of the base stats; for example, 30 of 120
        // stamina gives 0.25. HasStamina turns false at 0.09 stamina or below.
        brainScript.stateMachine.SetFloat("Stamina", brainScript.currentStats.stamina / brainScript.wrestlerData.Stats.stamina);
        brainScript.stateMachine.SetBool("HasStamina", brainScript.currentStats.stamina > 0.09f);
        brainScript.stateMachine.SetFloat("Health", brainScript.currentStats.health / brainScript.wrestlerData.Stats.health);
        brainScript.stateMachine.SetFloat("TargetDistance", TargetDistance());

        brainScript.stateMachine.SetBool("Standby", brainScript.currentState == WrestlerState.Standby);
        brainScript.stateMachine.SetBool("Roffo", brainScript.currentState == WrestlerState.Roffo);
        brainScript.stateMachine.SetBool("RoffoCharge", brainScript.currentRoffo == RoffoMode.Charge);
        brainScript.stateMachine.SetBool("RoffoPrepare", brainScript.currentRoffo == RoffoMode.Prepare);
        brainScript.stateMachine.SetBool("RoffoSmash", brainScript.currentRoffo == RoffoMode.Smash);

        brainScript.stateMachine.SetBool("Neutral", brainScript.currentAction == WrestlerAction.Neutral);
    }

    /// <summary>
    /// The integer cast truncates, so any Forward between -1 and 1 counts as standing and regains
    /// 0.03 stamina. Moving costs 0.06. Both amounts apply per frame, not per second.
    /// </summary>
    private void Move() {
        float curForward = animator.GetFloat("Forward");

        //Modify Stamina
        if ((int)curForward == 0) {
            ExpendStamina(0.03f);
        } else {
            ExpendStamina(-0.06f);
        }
    }

    private float TargetDistance() {
        //Gives Exclusion to Opponent with Invisible Status
        if (!invisibleTarget) {
            return Vector3.Distance(transform.position, brainScript.opponent.transform.position);
        } else {
            return Random.Range(0.0f, Vector3.Distance(transform.position, brainScript.opponent.transform.position));
        }
    }

    #region Status Effects
    public void Stun(float time) {
        StartCoroutine(GetStunned(time));
    }

    public void Slow(float time) {
        StartCoroutine(GetSlowed(time));
    }

    public void TargetInvisible(float time) {
        StartCoroutine(SetTargetInvisible(time));
    }

    /// <summary>
    /// Only the rim colour changes here, and it is restored from AttackState.origAura after the
    /// time has passed.
    /// </summary>
    public IEnumerator GetSlowed(float time) {
        AttackState attackState = brainScript.stateMachine.GetBehaviour<AttackState>();
        attackState.aiMat.SetColor("_RimColor", Color.blue);

        yield return new WaitForSeconds(time);

        attackState.aiMat.SetColor("_RimColor", attackState.origAura);
    }

    private IEnumerator SetTargetInvisible(float time) {
        invisibleTarget = true;

        yield return new WaitForSeconds(time);

        invisibleTarget = false;
    }

    private IEnumerator GetStunned(float time) {
        float countdown = time;
        AttackState attackState = brainScript.stateMachine.GetBehaviour<AttackState>();
        attackState.aiMat.SetColor("_RimColor", Color.yellow);

        ChaseState moveState = brainScript.stateMachine.GetBehaviour<ChaseState>();
        // Speed is zeroed for the duration and the speed it took is given back at the end, so
        // overlapping stuns and slows each undo only their own change.
        float origSpeed = moveState.Speed;
        moveState.Speed = 0;

        // currentAction is set again on each step, so other scripts resetting it to Neutral cannot
        // end the stun early. countdown drops by each frame's deltaTime until it reaches 0.
        do {
            brainScript.currentAction = WrestlerAction.Stunned;

            float rate = Time.deltaTime;
            yield return new WaitForSeconds(rate);
            countdown -= rate;
        } while (countdown > 0);

        attackState.aiMat.SetColor("_RimColor", attackState.origAura);
        moveState.Speed += origSpeed;
        brainScript.currentAction = WrestlerAction.Neutral;
    }
    #endregion

    #region Hitstop
    /// <summary>
    /// Freezes the body almost completely (speed 0.03) for 0.06 s, after which ResetHitstop
    /// restores the normal speed.
    /// </summary>
    private void ResetInitialStop() {
        animator.speed = 0.03f;
        Invoke("ResetHitstop", 0.06f);
    }

    private void ResetHitstop() {
        animator.speed = 1.1f;
    }

    private void ResetEnemyHitstop() {
        Animator anim = brainScript.opponent.GetComponent<Animator>();
        anim.speed = 1.1f;
    }
    #endregion
}
