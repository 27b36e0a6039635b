/*
 * Drives an AI wrestler forward while its animator sits in this state, ramping a forward factor
 * and feeding it to the body animator. Init must run before the state is entered, since the
 * callbacks use the brain, controller and body animator without checks. Movement and body
 * parameters depend on the brain's current state, Lewato or Roffo, and any non-Neutral action
 * halts the chase until the action ends.
 */
using UnityEngine;

public class ChaseState : StateMachineBehaviour
{
    public Animator bodyAnimator;
    public AIBrain brainScript;
    public CharacterController controller;
    protected Transform transform;
    protected GameObject go;

    private float forward = 0;

    //Variables
    public float Stamina
    {
        get { return brainScript? brainScript.currentStats.stamina : 0; }
        set
        {
            if (!brainScript) return;
            brainScript.currentStats.stamina = value;
        }
    }

    public float MaxStamina { get { return brainScript? brainScript.wrestlerData.Stats.stamina : 0; } }
    public float MaxSpeed { get { return brainScript ? brainScript.wrestlerData.Stats.speed : 0; } }

    public float Speed
    {
        get { return brainScript? brainScript.currentStats.speed : 0; }
        // The setter clamps to the base speed stat, so assigning 2 with a base of 1.5 stores 1.5.
        set { brainScript.currentStats.speed = value > MaxSpeed ? MaxSpeed : value; }
    }

    public float LewatoSpeed { get { return Speed + 0.2f; } }

    public void Init(CharacterController controller, Transform transform, Animator bodyAnimator, AIBrain brainScript)
    {
        this.controller = controller;
        this.transform = transform;
        this.go = this.transform.gameObject;
        this.bodyAnimator = bodyAnimator;
        this.brainScript = brainScript;
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Starting at 0.1 rather than 0 makes the first parameters nonzero. Example with Speed
        // 0.8: Forward is 0.08 and Breathe is raised to its 0.5 floor.
        forward = 0.1f;

        WrestlerState state = brainScript.currentState;
        WrestlerAIStats stat = brainScript.currentAIStats;
        if (state == WrestlerState.Lewato)
        {
            bodyAnimator.SetBool("LewatoIdle", false);
            bodyAnimator.SetBool("LewatoMove", true);
            bodyAnimator.SetFloat("LewatoDir", LewatoSpeed * forward);
            bodyAnimator.SetFloat("Forward", Speed * forward);
            bodyAnimator.SetFloat("Breathe", (Speed * forward) < 0.5f ? 0.5f : (Speed * forward));
        }
        else if (state == WrestlerState.Roffo)
        {
            bodyAnimator.SetFloat("Forward", 0);
            RoffoMode mode = brainScript.currentRoffo;
            if (mode == RoffoMode.Charge)
            {
                bodyAnimator.SetBool("RoffoMove", true);
                bodyAnimator.SetFloat("RoffoDir", FightManager.Instance.roffoCharge);
            }
            else
            {
                bodyAnimator.SetBool("RoffoMove", false);
                bodyAnimator.SetFloat("RoffoDir", 1);
            }
        }

        brainScript.moveDirection = MoveDirection.Forward;
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        brainScript.moveDirection = MoveDirection.None;

        forward = 0;

        bodyAnimator.SetFloat("Forward", 0f);
        bodyAnimator.SetFloat("Breathe", 0.3f);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (brainScript.currentAction != WrestlerAction.Neutral)
        {
            // Resetting forward here means the ramp restarts from 0.1 once the action returns to
            // Neutral.
            forward = 0;

            bodyAnimator.SetFloat("Forward", 0f);

            return;
        }

        Chase(animator);

        // The factor grows by 0.1 per update and caps at 1, so full speed takes about ten updates
        // after entry.
        forward += 0.1f;
        forward = forward > 1 ? 1 : forward;

        WrestlerState state = brainScript.currentState;
        if (state == WrestlerState.Lewato)
        {
            bodyAnimator.SetFloat("LewatoDir", LewatoSpeed * forward);
            bodyAnimator.SetFloat("Forward", Speed * forward);
            bodyAnimator.SetFloat("Breathe", (Speed * forward) < 0.5f ? 0.5f : (Speed * forward));
        }
    }

    private void Chase(Animator animator)
    {
        if (brainScript.currentState == WrestlerState.Lewato)
        {
            // Lewato movement uses forward alone, so the body moves at most 1 unit per second
            // regardless of Speed, which only scales the animator parameters.
            controller.Move(transform.forward * forward * Time.smoothDeltaTime);
        }
        else if (brainScript.currentState == WrestlerState.Roffo)
        {
            // Roffo movement reads RoffoCharge from the animator running this state, not from
            // bodyAnimator, and moves at a fixed 4 units per second.
            if (animator.GetBool("RoffoCharge"))
            {
                controller.Move(transform.forward * 4 * Time.smoothDeltaTime);
            }
        }
    }
}
