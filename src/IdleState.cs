/*
 * Sets up an AI wrestler's idle pause when its animator enters this state, based on the brain's
 * current state. In Lewato and in Roffo Prepare mode it raises the animator's Idle bool and starts
 * a random-length timer on stateScript that clears it; in Standby it may cancel a pending grab.
 * Init must run first, and the animator is stored on entry so the timer can reach it later.
 */
using System.Collections;
using UnityEngine;

public class IdleState : StateMachineBehaviour
{
    public Animator animator;
    public Animator bodyAnimator;
    public AIState stateScript;
    public AIBrain brainScript;
    protected GameObject go;

    public void Init(GameObject go, Animator bodyAnimator, AIBrain brainScript, AIState stateScript)
    {
        this.go = go;
        this.bodyAnimator = bodyAnimator;
        this.brainScript = brainScript;
        this.stateScript = stateScript;
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        this.animator = animator;

        WrestlerState state = brainScript.currentState;
        RoffoMode mode = brainScript.currentRoffo;
        if (state == WrestlerState.Standby)
        {
            if (FightManager.Instance.GetPriorityFightState() == WrestlerState.Roffo)
            {
                // The roll runs from 1 to 100 and cancels when above the intellect's threshold:
                // Dumb cancels 10 percent of the time, Average 40, Smart 70; any other type leaves
                // the threshold at 0 and always cancels.
                int value = Random.Range(0, 100) + 1;
                int chance = 0;
                WrestlerAIStats stat = brainScript.currentAIStats;
                if (stat.intellectType == IntellectType.Dumb)
                    chance = 90;
                else if (stat.intellectType == IntellectType.Average)
                    chance = 60;
                else if (stat.intellectType == IntellectType.Smart)
                    chance = 30;

                if (value > chance)
                    FightManager.Instance.CancelGrab();
            }
        }
        else if (state == WrestlerState.Lewato)
        {
            bodyAnimator.SetBool("LewatoMove", false);
            bodyAnimator.SetBool("LewatoIdle", true);
            bodyAnimator.SetFloat("Forward", 0f);

            stateScript.StartCoroutine(IdleWait(IdleTime(state)));
        }
        else if (state == WrestlerState.Roffo)
        {
            bodyAnimator.SetFloat("Forward", 0f);
            bodyAnimator.SetBool("RoffoMove", false);
            bodyAnimator.SetFloat("RoffoDir", 0);
            if (mode == RoffoMode.Prepare)
            {
                stateScript.StartCoroutine(IdleWait(IdleTime(state)));
            }
        }
        // Idle is set after the branches so every entry raises it, even though Standby and
        // non-Prepare Roffo start no timer.
        animator.SetBool("Idle", true);

        brainScript.moveDirection = MoveDirection.None;
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("Idle", false);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    /// <summary>
    /// Float Random.Range may return either bound, so a minimum equal to the maximum gives a fixed
    /// wait.
    /// </summary>
    float IdleTime(WrestlerState state)
    {
        WrestlerAIStats stat = brainScript.currentAIStats;
        if (state == WrestlerState.Lewato)
            return Random.Range(stat.minIdleTime, stat.maxIdleTime);
        else if (state == WrestlerState.Roffo)
            return Random.Range(stat.minRoffoIdleTime, stat.maxRoffoIdleTime);
        return 0;
    }

    IEnumerator IdleWait(float time)
    {
        yield return new WaitForSeconds(time);

        animator.SetBool("Idle", false);
    }
}
