/*
 * Holds one fighter's shared state that the other player scripts read and write: wrestler data,
 * live stats, state, action, attack type and direction, player number, death flag and opponent.
 */
using UnityEngine;

public class PlayerInfo : MonoBehaviour
{
    public Wrestler wrestlerData;
    public WrestlerStats currentStats;

    public WrestlerState currentState;
    public RoffoMode currentRoffo;
    public MoveDirection moveDirection;
    public WrestlerAction currentAction;

    public HitboxType attackType;
    public DirectionType attackDirection;

    public PlayerNumber playerNumber;

    public bool dead;

    public GameObject opponent;

    public int layer;

    void Awake()
    {
        // Light punches start with the left hand.
        attackDirection = DirectionType.Left;
    }

    /// <summary>
    /// Copies the four base stats into a new currentStats, so changes to it leave
    /// wrestlerData.Stats untouched, and puts this object and all its children, inactive ones too,
    /// on the layer numbered by playerNumber.
    /// </summary>
    public void Init(Wrestler wrestlerData, PlayerNumber playerNumber, GameObject opponent)
    {
        this.wrestlerData = wrestlerData;
        this.playerNumber = playerNumber;
        this.opponent = opponent;

        layer = (int)playerNumber;

        currentStats = new WrestlerStats();
        currentStats.health = wrestlerData.Stats.health;
        currentStats.power = wrestlerData.Stats.power;
        currentStats.speed = wrestlerData.Stats.speed;
        currentStats.stamina = wrestlerData.Stats.stamina;

        gameObject.layer = layer;

        foreach (Transform tr in GetComponentsInChildren<Transform>(true))
        {
            tr.gameObject.layer = layer;
        }
    }
}
