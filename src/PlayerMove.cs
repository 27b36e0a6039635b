/*
 * Drives a wrestler's forward and backward movement along its facing direction, and keeps its
 * stamina in step with that movement. Input comes either from the horizontal axis or from
 * MoveForward and MoveBackward, which set flags that ramp a value each frame. Update skips all of
 * this while an action runs or the state is Standby. LateUpdate then pulls the body back toward z
 * = 0 and pins its height to the value captured at Start. Stamina and state live on the sibling
 * PlayerInfo component.
 */
using UnityEngine;
public class PlayerMove : MonoBehaviour
{
    /// <summary>
    /// Reads and writes the current stamina on PlayerInfo. It returns 0 when that component is
    /// missing, and writes are then dropped.
    /// </summary>
    public float Stamina { get { return infoScript != null ? infoScript.currentStats.stamina : 0; } set
        {
            if (!infoScript)
                return;
            infoScript.currentStats.stamina = value;
        }
    }
    public float MaxStamina { get { return infoScript != null ? infoScript.wrestlerData.Stats.stamina : 0; } }
    /// <summary>
    /// forward is the value used this frame, read by PlayerState. forwardValue is the ramp built up
    /// by the move flags.
    /// </summary>
    public float forward, forwardValue;
    public float origY;
    [SerializeField]
    private bool moveForward, moveBackward;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private CharacterController controller;
    [SerializeField]
    private PlayerInfo infoScript;
    void Start()
    {
        animator = GetComponent<Animator>();
        controller = GetComponent<CharacterController>();
        infoScript = GetComponent<PlayerInfo>();
        // Captured once here so that LateUpdate can hold the body at its starting height.
        origY = transform.position.y;
    }
    void Update()
    {
        // Zeroing forward here also makes PlayerState treat the wrestler as standing still.
        if(infoScript.currentAction != WrestlerAction.Null || infoScript.currentState == WrestlerState.Standby)
        {
            forward = 0;
            return;
        }
        forward = Input.GetAxis("Horizontal");
        // The ramp changes by 0.1 each frame and is clamped to ±1, so it reaches full speed in ten
        // frames. A nonzero ramp overrides the axis value.
        if (moveForward)
        {
            forwardValue += 0.1f;
            forwardValue = forwardValue > 1 ? 1 : forwardValue;
        }
        else if(moveBackward)
        {
            forwardValue -= 0.1f;
            forwardValue = forwardValue < -1 ? -1 : forwardValue;
        }
        forward = forwardValue != 0 ? forwardValue : forward;
        // In Lewato the speed is forward units per second, at most 1. In Roffo with mode Start,
        // the wrestler advances at a fixed 4 units per second whatever the input.
        if(infoScript.currentState == WrestlerState.Lewato && forward != 0)
        {
            controller.Move(transform.forward * forward * Time.smoothDeltaTime);
        }
        else if(infoScript.currentState == WrestlerState.Roffo && FightManager.Instance.roffoMode == RoffoMode.Start)
        {
            controller.Move(transform.forward * 4 * Time.smoothDeltaTime);
        }
        // Any movement, a partial ramp or axis value included, spends stamina; standing still
        // regenerates it.
        if (forward == 0)
        {
            ExpendStamina(0.03f);
        }
        else
        {
            ExpendStamina(-0.06f);
        }
    }
    void LateUpdate()
    {
        // Eases any drift off the z = 0 plane back at 10 units per second, while height is snapped
        // back at once.
        if (!Mathf.Approximately(transform.position.z, 0))
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.MoveTowards(transform.position.z, 0, 10 * Time.smoothDeltaTime));
        }
        if(!Mathf.Approximately(transform.position.y, origY))
        {
            transform.position = new Vector3(transform.position.x, origY, transform.position.z);
        }
    }
    /// <summary>
    /// Setting one direction clears the opposite flag. Releasing either direction resets the ramp
    /// to 0 and the direction to None.
    /// </summary>
    public void MoveForward(bool forward)
    {
        if(forward)
        {
            moveBackward = false;
            infoScript.moveDirection = MoveDirection.Forward;
        }
        else
        {
            forwardValue = 0;
            infoScript.moveDirection = MoveDirection.None;
        }
        moveForward = forward;
    }
    public void MoveBackward(bool backward)
    {
        if (backward)
        {
            moveForward = false;
            infoScript.moveDirection = MoveDirection.Backward;
        }
        else
        {
            forwardValue = 0;
            infoScript.moveDirection = MoveDirection.None;
        }
        moveBackward = backward;
    }
    /// <summary>
    /// Adds the amount, so a negative value spends stamina, then clamps the result to the range 0
    /// to MaxStamina.
    /// </summary>
    private void ExpendStamina(float amount)
    {
        Stamina += amount;
        Stamina = Stamina < 0 ? 0 : Stamina;
        Stamina = Stamina > MaxStamina ? MaxStamina : Stamina;
    }
}
