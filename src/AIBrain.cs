/*
 * Sets up an AI wrestler. Init copies the wrestler's base stats into a working copy and picks the
 * AI stats entry that matches the saved difficulty. It then builds a child GameObject whose
 * Animator runs that entry's controller as the decision state machine. It puts the whole hierarchy
 * on the player's physics layer, hands the AttackState and HitState behaviours to each active
 * attack point and hitbox, and initializes each state behaviour with the body's components. Other
 * scripts read and write the public state fields here every frame.
 */
using UnityEngine;

public class AIBrain : MonoBehaviour {
    //Main - Stats and AI Data
    public Wrestler wrestlerData;
    /// <summary>
    /// Working copy of the stats. wrestlerData.Stats stays as the maximum that AIState and
    /// AttackState use for ratios and clamps.
    /// </summary>
    public WrestlerStats currentStats;
    public WrestlerAIStats currentAIStats;

    public WrestlerState currentState;
    public RoffoMode currentRoffo;
    public MoveDirection moveDirection;
    public WrestlerAction currentAction;

    public HitboxType attackType;
    public DirectionType attackDirection;

    public PlayerNumber playerNumber;
    public bool dead;

    public Animator stateMachine;
    public Animator animator;
    public GameObject opponent;

    public int layer;
    //

    private void Awake() {
        animator = GetComponent<Animator>();
    }

    public void Init(Wrestler wrestlerData, PlayerNumber playerNumber, GameObject opponent) {
        //Data
        this.wrestlerData = wrestlerData;
        this.playerNumber = playerNumber;
        this.opponent = opponent;

        //Holder
        GameObject stateMachineHolder = new GameObject("AIBrain");
        stateMachineHolder.transform.SetParent(transform);
        stateMachine = stateMachineHolder.AddComponent<Animator>();

        //Stats
        currentStats = new WrestlerStats();
        currentStats.health = wrestlerData.Stats.health;
        currentStats.power = wrestlerData.Stats.power;
        currentStats.speed = wrestlerData.Stats.speed;
        currentStats.stamina = wrestlerData.Stats.stamina;
        // The first punch is a left, and AttackState alternates the side after each punch.
        attackDirection = DirectionType.Left;
        
        //AI Data
        for (int i = 0; i < wrestlerData.AIStats.Count; i++) {
            if (wrestlerData.AIStats[i].difficultyMode == SingletonBase<SaveManager>.Instance.SaveData.config.difficultyMode) {
                currentAIStats = wrestlerData.AIStats[i];
                break;
            }
        }

        //State Machine
        stateMachine.runtimeAnimatorController = currentAIStats.controller;

        //Layering
        layer = (int)playerNumber;
        gameObject.layer = layer;
        foreach (Transform child in GetComponentsInChildren<Transform>(true)) {
            child.gameObject.layer = layer;
        }

        //Hitboxes
        AttackPoint[] attackPoints = GetComponentsInChildren<AttackPoint>();
        foreach (AttackPoint attackPoint in attackPoints) {
            attackPoint.Init(stateMachine.GetBehaviour<AttackState>());
        }

        Hitbox[] hitboxes = GetComponentsInChildren<Hitbox>();
        foreach (Hitbox hitbox in hitboxes) {
            hitbox.Init(stateMachine.GetBehaviour<HitState>());
        }
        
        //Initialize Scripts
        stateMachine.GetBehaviour<IdleState>().Init(gameObject, animator, this, GetComponent<AIState>());
        stateMachine.GetBehaviour<AttackState>().Init(gameObject, animator, this, GetComponent<AIState>(), GetComponentInChildren<SkinnedMeshRenderer>().material);
        stateMachine.GetBehaviour<ChaseState>().Init(GetComponent<CharacterController>(), transform, animator, this);
        stateMachine.GetBehaviour<HitState>().Init(gameObject, animator, this, GetComponent<AIState>());
        stateMachine.GetBehaviour<RetreatState>().Init(GetComponent<CharacterController>(), transform, animator, this, GetComponent<AIState>());
    }
}
