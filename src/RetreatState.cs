/*
 * Backs an AI wrestler away while its animator sits in this state, using a negative ramp of the
 * forward factor. Only Lewato moves the body; on entry it also starts a 3.25 s timer that fires
 * RetreatEnd on the state's animator, and the timer is stopped on exit so leaving early cancels
 * the trigger. Init must run before entry.
 */
using System.Collections;
using UnityEngine;

public class RetreatState : StateMachineBehaviour
{
    public float forward = 0f;

    public Transform transform;
    public Animator animator;
    public Animator bodyAnimator;
    public AIState stateScript;
    public AIBrain brainScript;
    public CharacterController controller;
    protected GameObject go;

    private IEnumerator retreatWaitCoroutine;

    //Variables
    public float Stamina
    {
        get { return brainScript ? brainScript.currentStats.stamina : 0; }
        set
        {
            if (!brainScript) return;
            brainScript.currentStats.stamina = value;
        }
    }

    public float MaxStamina { get { return brainScript ? brainScript.wrestlerData.Stats.stamina : 0; } }
    /// <summary>
    /// Reads the base speed stat from wrestlerData, not the current one.
    /// </summary>
    public float Speed { get { return brainScript ? brainScript.wrestlerData.Stats.speed : 0; } }
    public float LewatoSpeed { get { return Speed + 0.2f; } }

    public void Init(CharacterController controller, Transform transform, Animator bodyAnimator, AIBrain brainScript, AIState stateScript)
    {
        this.controller = controller;
        this.transform = transform;
        this.bodyAnimator = bodyAnimator;
        this.brainScript = brainScript;
        this.stateScript = stateScript;
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        this.animator = animator;
        // Starting at -0.1 gives nonzero backward parameters from the first frame.
        forward = -0.1f;

        WrestlerState state = brainScript.currentState;
        if (state == WrestlerState.Lewato)
        {
            bodyAnimator.SetBool("LewatoIdle", false);
            bodyAnimator.SetBool("LewatoMove", true);
            bodyAnimator.SetFloat("LewatoDir", LewatoSpeed * forward);
            bodyAnimator.SetFloat("Forward", Speed * forward);
            // With a non-negative Speed, Speed times a negative forward is always below 0.5, so
            // Breathe stays at its 0.5 floor throughout the retreat.
            bodyAnimator.SetFloat("Breathe", (Speed * forward) < 0.5f ? 0.5f : (Speed * forward));

            retreatWaitCoroutine = RetreatWait(3.25f);
            stateScript.StartCoroutine(retreatWaitCoroutine);
        }

        brainScript.moveDirection = MoveDirection.Backward;
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        brainScript.moveDirection = MoveDirection.None;
        if (retreatWaitCoroutine != null) stateScript.StopCoroutine(retreatWaitCoroutine);

        forward = 0;

        bodyAnimator.SetFloat("Forward", 0f);
        bodyAnimator.SetFloat("Breathe", 0.3f);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Retreat(animator);
    }

    private void Retreat(Animator animator)
    {
        if (brainScript.dead) return;

        // A non-Neutral action zeroes the ramp and stops movement; it restarts from -0.1 once the
        // action is Neutral again.
        if (brainScript.currentAction != WrestlerAction.Neutral)
        {
            forward = 0;

            bodyAnimator.SetFloat("Forward", 0f);
            return;
        }

        if (brainScript.currentState == WrestlerState.Lewato)
        {
            // The factor drops 0.1 per update and floors at -1; with Speed 0.8 and forward -0.5,
            // Forward is -0.4 and the body moves 0.5 units per second backward.
            forward -= 0.1f;
            forward = forward < -1 ? -1 : forward;

            bodyAnimator.SetFloat("LewatoDir", LewatoSpeed * forward);
            bodyAnimator.SetFloat("Forward", Speed * forward);
            bodyAnimator.SetFloat("Breathe", (Speed * forward) < 0.5f ? 0.5f : (Speed * forward));

            controller.Move(transform.forward * forward * Time.smoothDeltaTime);
        }
    }

    IEnumerator RetreatWait(float time)
    {
        yield return new WaitForSeconds(time);

        animator.SetTrigger("RetreatEnd");
    }
}
