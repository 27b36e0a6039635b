/*
 * Resolves incoming hits on an AI wrestler through GetHit; the animator state callbacks themselves
 * do nothing. In Lewato a Neutral wrestler blocks, while an attacking or stunned one loses health,
 * plays a reaction and triggers a hitstop that briefly freezes both fighters' animators; reaching
 * zero health ends the round by knockout. In Roffo, hits only count during Prepare mode and go to
 * FightManager as reduced damage. Coroutines run on stateScript because a StateMachineBehaviour
 * cannot start them itself.
 */
using System.Collections;
using UnityEngine;

public class HitState : StateMachineBehaviour
{
    public bool frameFreezing;
    public GameObject blockParticle;
    public GameObject hitParticle;

    public Animator bodyAnimator;
    public FightUIManager uiScript;
    public GameCam camScript;
    public AIBrain brainScript;
    public AIState stateScript;
    protected GameObject go;

    public bool hitstopping;
    public IEnumerator hitstopCoroutine;
    public IEnumerator blockCoroutine;

    //Variables
    public float Health
    {
        get { return brainScript ? brainScript.currentStats.health : 0; }
        set
        {
            if (!brainScript) return;
            brainScript.currentStats.health = value;
        }
    }

    public float MaxHealth { get { return brainScript? brainScript.wrestlerData.Stats.health : 0; } }

    public void Init(GameObject go, Animator bodyAnimator, AIBrain brainScript, AIState stateScript)
    {
        this.go = go;
        this.bodyAnimator = bodyAnimator;
        this.brainScript = brainScript;
        this.stateScript = stateScript;

        // FightUIManager and GameCam are found once by scene search, so both must exist when Init
        // runs.
        uiScript = FindObjectOfType<FightUIManager>();
        camScript = FindObjectOfType<GameCam>();

        blockParticle = Database.Instance.GetParticle(0);
        hitParticle = Database.Instance.GetParticle(1);
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public void GetHit(float damage, Vector3 contactPoint, HitboxType hitboxType)
    {
        // The dead flag set on knockout and the hitstopping flag set during a freeze both make
        // further hits ignored.
        if (brainScript.dead || hitstopping) return;

        if (brainScript.currentState == WrestlerState.Lewato)
        {
            if (brainScript.currentAction == WrestlerAction.Neutral)
            {
                PoolManager.Instance.UseParticle(0, contactPoint);

                if (hitboxType == HitboxType.High)
                    bodyAnimator.SetTrigger("Block");
                else if (hitboxType == HitboxType.Middle)
                    bodyAnimator.SetTrigger("Block2");

                SoundManager.Instance.PlaySFX("daan");

                // Restarting the block coroutine keeps the 0.3 s Dodge window measured from the
                // latest block.
                if (blockCoroutine != null) stateScript.StopCoroutine(blockCoroutine);
                blockCoroutine = WaitBlock();
                stateScript.StartCoroutine(blockCoroutine);
                return;
            }
            else if (brainScript.currentAction == WrestlerAction.Attack || brainScript.currentAction == WrestlerAction.Stunned)
            {
                PoolManager.Instance.UseParticle(1, contactPoint);

                Health -= damage;
                // Health is clamped at zero so the knockout check below compares exactly against
                // 0.
                Health = Health < 0 ? 0 : Health;

                // buffer sets the hitstop length: 0.03 s for a knockout or a middle hit, 0.06 s
                // for a high hit.
                float buffer = 0f;
                if (Health == 0)
                {
                    bodyAnimator.SetTrigger("PunchHitHeavy");
                    buffer = 0.03f;
                }
                else if (hitboxType == HitboxType.High)
                {
                    int chance = Random.Range(0, 2) + 1;
                    if (chance == 1)
                        bodyAnimator.SetTrigger("PunchHitLight");
                    else if (chance == 2)
                        bodyAnimator.SetTrigger("PunchHitLight");

                    buffer = 0.06f;
                }
                else if (hitboxType == HitboxType.Middle)
                {
                    bodyAnimator.SetTrigger("PunchHitLight");
                    buffer = 0.03f;
                }

                camScript.Shake();
                SoundManager.Instance.PlaySFX("punch");
                if (hitstopping) stateScript.StopCoroutine(hitstopCoroutine);
                hitstopCoroutine = Hitstop(buffer);
                stateScript.StartCoroutine(hitstopCoroutine);
            }

            // Reached by attacking or stunned hits and by any other non-Neutral action; setting
            // dead stops the knockout from firing twice.
            if (Health == 0)
            {
                stateScript.SetLayerWeight(1, 0);

                bodyAnimator.SetTrigger("SmashHitForward");
                bodyAnimator.SetBool("Kneel", true);

                SoundManager.Instance.PlaySFX("daan");

                brainScript.dead = true;

                FightManager.Instance.EndRound(brainScript.playerNumber, WinType.Knockout);
            }

            // The health bar is refreshed after every Lewato hit that is not blocked.
            uiScript.TrailPlayerHealth(brainScript.playerNumber, brainScript);
        }
        else if (brainScript.currentState == WrestlerState.Roffo)
        {
            RoffoMode mode = FightManager.Instance.roffoMode;
            if (mode == RoffoMode.Prepare)
            {
                if (brainScript.currentAction == WrestlerAction.Neutral)
                {
                    PoolManager.Instance.UseParticle(0, contactPoint);

                    // Roffo damage goes to FightManager instead of health: a 12 damage hit sends 2
                    // while Neutral and 4 while attacking.
                    float damageInflict = damage / 6;

                    FightManager.Instance.RoffoHit(damageInflict, brainScript.playerNumber);
                    camScript.Zoom();
                    SoundManager.Instance.PlaySFX("daan");
                }
                else if (brainScript.currentAction == WrestlerAction.Attack)
                {
                    PoolManager.Instance.UseParticle(1, contactPoint);

                    float damageInflict = damage / 3;

                    FightManager.Instance.RoffoHit(damageInflict, brainScript.playerNumber);
                    bodyAnimator.SetTrigger("PunchHitRoffo");

                    camScript.Zoom();
                    SoundManager.Instance.PlaySFX("punch");
                }
            }
        }
    }

    void HitstopTest()
    {
    }

    /// <summary>
    /// Waits twice the given time, then freezes this and the opponent's animator for the time
    /// itself; a 0.06 s buffer gives a 0.12 s delay and a 0.06 s freeze. Realtime waits keep the
    /// timing independent of timeScale.
    /// </summary>
    IEnumerator Hitstop(float time)
    {
        if (time == 0) yield return null;

        yield return new WaitForSecondsRealtime(time * 2);

        hitstopping = true;
        bodyAnimator.enabled = false;
        Animator enemyAnim = brainScript.opponent.GetComponent<Animator>();
        enemyAnim.enabled = false;

        yield return new WaitForSecondsRealtime(time);

        bodyAnimator.enabled = true;
        enemyAnim.enabled = true;

        hitstopping = false;
    }

    /// <summary>
    /// While the action is Dodge, GetHit neither blocks nor takes damage; after 0.3 s the wrestler
    /// returns to Neutral.
    /// </summary>
    IEnumerator WaitBlock()
    {
        brainScript.currentAction = WrestlerAction.Dodge;

        yield return new WaitForSeconds(0.3f);

        brainScript.currentAction = WrestlerAction.Neutral;
    }
}
