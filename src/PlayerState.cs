/*
 * Translates fight state from FightManager into Animator parameters for one wrestler each frame.
 * Update first copies this player's state and the Roffo mode into PlayerInfo. If the wrestler is
 * in Standby or an action is running, it does only minimal animator work and stops there.
 * Otherwise UpdateAnimatorStates sets the booleans, floats and triggers for Idle, Lewato, Roffo or
 * Extras. Layer 1's weight is either set at once or blended over time, and the cached layerWeight
 * keeps that blend continuous. Movement values come from PlayerMove.forward.
 */
using UnityEngine;
public class PlayerState : MonoBehaviour
{
    public float Speed { get { return infoScript != null ? infoScript.currentStats.speed : 0; } }
    /// <summary>
    /// Lewato movement speed is always 0.2 faster than the base speed stat, which is 0 when
    /// PlayerInfo is missing.
    /// </summary>
    public float LewatoSpeed { get { return Speed + 0.2f; } }
    /// <summary>
    /// Cached copy of layer 1's weight, used as the starting point for LerpLayerWeight.
    /// </summary>
    public float layerWeight;
    /// <summary>
    /// Once the smash ending has been played it stays set for this component, so that ending's
    /// triggers fire only once.
    /// </summary>
    private bool smashEnd;
    private Animator animator;
    public PlayerMove moveScript;
    public PlayerInfo infoScript;
    void Start()
    {
        animator = GetComponent<Animator>();
        infoScript = GetComponent<PlayerInfo>();
        moveScript = GetComponent<PlayerMove>();
        animator.speed = 1.1f;
        // Seeds the cache from the controller's current weight, so the first blend starts from the
        // true value.
        layerWeight = animator.GetLayerWeight(1);
    }
    void Update()
    {
        //The game is halted
        if(FightManager.Instance.countingDown)
        {
            // While FightManager is counting down, any key press resumes the fight. State syncing
            // below still runs on the same frame.
            if(Input.anyKeyDown)
            {
                FightManager.Instance.ContinueFight();
            }
        }
        UpdateStates();
        // In Standby the Lewato idle pose is forced. If the fight's priority state is already
        // Roffo, the Roffo booleans are raised early, before this player's own state changes.
        if (infoScript.currentState == WrestlerState.Standby)
        {
            animator.SetBool("LewatoIdle", true);
            animator.SetBool("LewatoMove", false);
            animator.SetFloat("Forward", 0);
            if (FightManager.Instance.GetPriorityFightState() == WrestlerState.Roffo)
            {
                if (animator.GetLayerWeight(1) != 0)
                {
                    animator.SetLayerWeight(1, 0);
                }
                animator.SetBool("Lewato", false);
                animator.SetBool("Move", false);
                animator.SetBool("Idle", false);
                animator.SetBool("Extras", false);
                animator.SetBool("Roffo", true);
                animator.SetBool("RoffoMove", false);
            }
            return;
        }
        // During an action the regular animator update is skipped. Only Move is cleared, and layer
        // 1 is dropped for attacks.
        if(infoScript.currentAction != WrestlerAction.Null)
        {
            if (animator.GetBool("Move"))
            {
                animator.SetBool("Move", false);
            }
            if (infoScript.currentAction == WrestlerAction.Attack && animator.GetLayerWeight(1) != 0)
            {
                SetLayerWeight(1, 0);
            }
            return;
        }
        UpdateAnimatorStates();
    }
    /// <summary>
    /// Always goes through here for instant changes so that the cache matches the animator.
    /// Otherwise a later blend would start from a stale value.
    /// </summary>
    private void SetLayerWeight(int targetLayer, int targetWeight)
    {
        animator.SetLayerWeight(targetLayer, targetWeight);
        layerWeight = targetWeight;
    }
    /// <summary>
    /// Moves the cached weight by damp × deltaTime toward the target and clamps it to 0–1. With
    /// damp 1.5 at 60 fps each step is 0.025, so blending from 0 to 1 takes about 40 frames, or
    /// roughly 0.67 s.
    /// </summary>
    private void LerpLayerWeight(int targetLayer, int targetWeight, float damp)
    {
        if (layerWeight != targetWeight)
        {
            layerWeight += layerWeight < targetWeight ? damp * Time.deltaTime : -damp * Time.deltaTime;
        }
        layerWeight = layerWeight > 1 ? 1 : layerWeight;
        layerWeight = layerWeight < 0 ? 0 : layerWeight;
        animator.SetLayerWeight(targetLayer, layerWeight);
    }
    private void UpdateStates()
    {
        WrestlerState newFightState = FightManager.Instance.GetFightState(infoScript.playerNumber);
        if (infoScript.currentState != newFightState)
        {
            infoScript.currentState = newFightState;
        }
        // PlayerInfo.currentRoffo is only updated while this wrestler is in Roffo, so it keeps its
        // last value at other times.
        RoffoMode newRoffoMode = FightManager.Instance.roffoMode;
        if (infoScript.currentState == WrestlerState.Roffo && infoScript.currentRoffo != newRoffoMode)
        {
            infoScript.currentRoffo = newRoffoMode;
        }
    }
    private void UpdateAnimatorStates()
    {
        if (infoScript.currentState == WrestlerState.Idle)
        {
            if (animator.GetLayerWeight(1) != 1)
            {
                SetLayerWeight(1, 1);
            }
            animator.SetBool("Idle", true);
            animator.SetFloat("Forward", 0);
            animator.SetBool("Lewato", false);
            animator.SetBool("Roffo", false);
            animator.SetBool("Extras", false);
        }
        else if (infoScript.currentState == WrestlerState.Lewato)
        {
            animator.SetBool("Idle", true);
            animator.SetBool("Roffo", false);
            animator.SetBool("Extras", false);
            animator.SetBool("Lewato", false);
            // Standing still blends layer 1 in gradually, while starting to move drops it to 0 at
            // once.
            if (moveScript.forward == 0)
            {
                if (animator.GetLayerWeight(1) != 1)
                {
                    LerpLayerWeight(1, 1, 1.5f);
                }
                // Within 3.5 world units of the opponent the wrestler waves its hands; farther
                // away it raises them.
                if (TargetDistance() <= 3.5f)
                {
                    animator.SetBool("WavingHands", true);
                    animator.SetBool("RaisedHands", false);
                }
                else
                {
                    animator.SetBool("WavingHands", false);
                    animator.SetBool("RaisedHands", true);
                }
                animator.SetBool("Move", false);
                animator.SetBool("LewatoMove", false);
                animator.SetFloat("Forward", 0);
                animator.SetFloat("Breathe",0.3f);
            }
            else
            {
                if (animator.GetLayerWeight(1) != 0)
                {
                    SetLayerWeight(1, 0);
                }
                animator.SetBool("Move", true);
                animator.SetBool("LewatoIdle", false);
                if (moveScript.forward > 0)
                {
                    // LewatoDir keeps the sign of forward, so moving backward gives a negative
                    // value. With forward 0.5 and speed 0.8 the value is 0.5 × 1.0 = 0.5.
                    animator.SetFloat("LewatoDir", moveScript.forward * LewatoSpeed);
                }
                else if (moveScript.forward < 0)
                {
                    animator.SetFloat("LewatoDir", moveScript.forward * LewatoSpeed);
                }
                animator.SetFloat("Forward", moveScript.forward * Speed);
                // Breathe is held at 0.5 while forward × Speed is below 0.5. Otherwise it takes
                // forward alone, so forward 1 with Speed 0.8 gives 1.
                animator.SetFloat("Breathe", moveScript.forward * Speed < 0.5f ? 0.5f : moveScript.forward);
            }
        }
        else if (infoScript.currentState == WrestlerState.Roffo)
        {
            if (animator.GetLayerWeight(1) != 0)
            {
                SetLayerWeight(1, 0);
            }
            animator.SetBool("Lewato", false);
            animator.SetBool("Move", false);
            animator.SetBool("Idle", false);
            animator.SetBool("Extras", false);
            animator.SetBool("Roffo", true);
            animator.SetFloat("Forward", 0);
            RoffoMode roffoMode = FightManager.Instance.roffoMode;
            PlayerNumber roffoWinner = FightManager.Instance.winner;
            // The smash ending needs Smash mode and a declared winner. The winner plays SmashType,
            // with RoffoDir for knockdown type 1 or the Smash trigger for type 2. The loser plays
            // the matching hit trigger and kneels.
            if (roffoMode == RoffoMode.Smash && roffoWinner != PlayerNumber.Null && !smashEnd)
            {
                animator.SetBool("End", true);
                int knockdownType = FightManager.Instance.knockdownType;
                if(roffoWinner == infoScript.playerNumber)
                {
                    animator.SetInteger("SmashType", knockdownType);
                    if(knockdownType == 1)
                    {
                        animator.SetFloat("RoffoDir", FightManager.Instance.roffoCharge);
                    }
                    else if(knockdownType == 2)
                    {
                        animator.SetTrigger("Smash");
                    }
                    animator.SetBool("Win", true);
                }
                else
                {
                    if (knockdownType == 1)
                    {
                        animator.SetTrigger("SmashHitForward");
                    }
                    else if (knockdownType == 2)
                    {
                        animator.SetTrigger("SmashHit");
                    }

                    animator.SetBool("Kneel", true);
                }
                smashEnd = true;
            }
            else
            {
                // Before the smash, RoffoMove runs only in Start mode, and RoffoDir then follows
                // the shared charge value.
                if(roffoMode == RoffoMode.Start)
                {
                    animator.SetBool("RoffoMove", true);
                    animator.SetFloat("RoffoDir", FightManager.Instance.roffoCharge);
                }
                else
                {
                    animator.SetBool("RoffoMove", false);
                }
            }
        }
        else if (infoScript.currentState == WrestlerState.Extras)
        {
            if (animator.GetLayerWeight(1) != 0)
            {
                SetLayerWeight(1, 0);
            }
            animator.SetBool("Roffo", false);
            animator.SetBool("RoffoMove", false);
            animator.SetBool("Lewato", false);
            animator.SetBool("Move", false);
            animator.SetBool("Idle", false);
            animator.SetFloat("Forward", 0);

            //Dance animator management
            if (!animator.GetBool("Dance1") && !animator.GetBool("Dance2"))
            {
                // A dance is chosen only when neither dance is active. A danceType other than 1 or
                // 2 leaves both off, so the check runs again next frame.
                int danceType = FightManager.Instance.danceType;
                animator.SetBool("Dance1", false);
                animator.SetBool("Dance2", false);
                if (danceType == 1)
                {
                    animator.SetBool("Dance1", true);
                }
                else if (danceType == 2)
                {
                    animator.SetBool("Dance2", true);
                }
            }
            animator.SetBool("Extras", true);
        }
    }

    /// <summary>
    /// Straight-line world distance to the opponent, which must be assigned on PlayerInfo.
    /// </summary>
    private float TargetDistance()
    {
        return Vector3.Distance(transform.position, infoScript.opponent.transform.position);
    }
}
