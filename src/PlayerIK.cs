/*
 * Drives the fighter's Animator IK. In Lewato it eases the look-at weight toward 0.3 on the look
 * target; in Roffo or Standby, while near another player and in the neutral action, it eases both
 * hands' position and rotation weights toward 0.5 on the hand points, and back toward 0 otherwise.
 * Weights move at a fixed rate per second instead of jumping.
 */
using UnityEngine;

public class PlayerIK : MonoBehaviour
{
    enum TranslativeWeight
    {
        Position,
        Rotation
    }

    /// <summary>
    /// Set while a Player-tagged collider stays in this object's trigger and cleared when one
    /// leaves; with two overlapping, one exit clears it until the next stay callback sets it again.
    /// </summary>
    public bool near;

    public Transform lookTarget;

    public Animator animator;

    public PlayerInfo infoScript;

    public Transform leftHandPoint;

    public Transform rightHandPoint;

    public float lookAtWeight;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        infoScript = GetComponent<PlayerInfo>();

        lookAtWeight = 0;
    }

    /// <summary>
    /// Supplies the hand and look targets; a null one skips that part of the IK.
    /// </summary>
    public void Init(Transform leftHandPoint, Transform rightHandPoint, Transform lookTarget)
    {
        this.leftHandPoint = leftHandPoint;
        this.rightHandPoint = rightHandPoint;
        this.lookTarget = lookTarget;
    }

    /// <summary>
    /// Steps the weight by damp per second toward the target, then clamps it to 0..1; damp 1.5
    /// takes 0.2 s to go from 0 to 0.3.
    /// </summary>
    void LerpLookWeight(float targetWeight, float damp)
    {
        if (lookAtWeight != targetWeight)
        {
            lookAtWeight += lookAtWeight < targetWeight ? damp * Time.deltaTime : -damp * Time.deltaTime;
        }

        lookAtWeight = lookAtWeight > 1 ? 1 : lookAtWeight;
        lookAtWeight = lookAtWeight < 0 ? 0 : lookAtWeight;

        animator.SetLookAtWeight(lookAtWeight);
    }

    void LerpTranslativeWeight(TranslativeWeight weightType, AvatarIKGoal goal, float targetWeight, float damp)
    {
        // Starts from the weight the Animator currently reports for that goal and kind.
        float weightValue = weightType == TranslativeWeight.Rotation ? animator.GetIKRotationWeight(goal) : animator.GetIKPositionWeight(goal);

        if (weightValue != targetWeight)
        {
            weightValue += weightValue < targetWeight ? damp * Time.deltaTime : -damp * Time.deltaTime;
        }

        weightValue = weightValue > 1 ? 1 : weightValue;
        weightValue = weightValue < 0 ? 0 : weightValue;

        if (weightType == TranslativeWeight.Rotation) { animator.SetIKRotationWeight(goal, weightValue); }
        else { animator.SetIKPositionWeight(goal, weightValue); }
    }

    /// <summary>
    /// Unity calls this in the IK pass, the only place the IK setters take effect.
    /// </summary>
    void OnAnimatorIK(int layerIndex)
    {
        if (infoScript.currentState == WrestlerState.Lewato)
        {
            if (lookTarget)
            {
                LerpLookWeight(0.3f, 1.5f);

                animator.SetLookAtPosition(lookTarget.position);
            }
        }

        if (infoScript.currentState == WrestlerState.Roffo || infoScript.currentState == WrestlerState.Standby)
        {
            if (near && infoScript.currentAction == WrestlerAction.Neutral)
            {
                if (leftHandPoint)
                {
                    LerpTranslativeWeight(TranslativeWeight.Position, AvatarIKGoal.LeftHand, 0.5f, 1.5f);
                    LerpTranslativeWeight(TranslativeWeight.Rotation, AvatarIKGoal.LeftHand, 0.5f, 1.5f);
                    

                    animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandPoint.position);
                    animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandPoint.rotation);
                }

                if (rightHandPoint)
                {
                    LerpTranslativeWeight(TranslativeWeight.Position, AvatarIKGoal.RightHand, 0.5f, 1.5f);
                    LerpTranslativeWeight(TranslativeWeight.Rotation, AvatarIKGoal.RightHand, 0.5f, 1.5f);
                    animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandPoint.position);
                    animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandPoint.rotation);
                }
            }
            else
            {
                // Fades the hand weights out whenever the condition fails, even without hand
                // points assigned.
                LerpTranslativeWeight(TranslativeWeight.Position, AvatarIKGoal.LeftHand, 0, 1.5f);
                LerpTranslativeWeight(TranslativeWeight.Rotation, AvatarIKGoal.LeftHand, 0, 1.5f);

                LerpTranslativeWeight(TranslativeWeight.Position, AvatarIKGoal.RightHand, 0, 1.5f);
                LerpTranslativeWeight(TranslativeWeight.Rotation, AvatarIKGoal.RightHand, 0, 1.5f);
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            near = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            near = false;
        }
    }
}
