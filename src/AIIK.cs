/*
 * Drives the wrestler's inverse kinematics. While the fight is in Lewato it turns the head lightly
 * toward lookTarget. In Roffo or Standby it pins both hands to the tracked points when a
 * Player-tagged collider is inside its trigger and the wrestler is neutral, and releases hand
 * positions otherwise. The near flag links the trigger callbacks to the IK pass.
 */
using UnityEngine;

public class AIIK : MonoBehaviour {
    //Data
    public bool near;
    public Transform lookTarget;
    public Animator animator;
    public AIBrain brainScript;
    public Transform leftHandPoint; //To track
    public Transform rightHandPoint; //To track

    private void Awake() {
        animator = GetComponent<Animator>();
        brainScript = GetComponent<AIBrain>();
    }

    public void Init(Transform leftHandPoint, Transform rightHandPoint, Transform lookTarget) {
        this.leftHandPoint = leftHandPoint;
        this.rightHandPoint = rightHandPoint;
        this.lookTarget = lookTarget;
    }

    /// <summary>
    /// Unity calls this only for layers with IK Pass enabled, and the goals set here apply to that
    /// pass.
    /// </summary>
    private void OnAnimatorIK(int layerIndex) {
        //Lewato
        if (brainScript.currentState == WrestlerState.Lewato && lookTarget) {
            // A weight of 0.3 blends the look-at only partly, so the animation's own head motion
            // still shows.
            animator.SetLookAtWeight(0.3f);
            animator.SetLookAtPosition(lookTarget.position);
        }

        //Roffo & Standby
        if (brainScript.currentState == WrestlerState.Roffo || brainScript.currentState == WrestlerState.Standby) {
            if (near && brainScript.currentAction == WrestlerAction.Neutral) {
                if (leftHandPoint) {
                    animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
                    animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);
                    animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandPoint.position);
                    animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandPoint.rotation);
                }

                if (rightHandPoint) {
                    animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
                    animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);
                    animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandPoint.position);
                    animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandPoint.rotation);
                }
            } else {
                animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0);
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0);
            }
        }
    }

    /// <summary>
    /// Set on every physics step while a Player-tagged collider overlaps the trigger; only the exit
    /// callback clears it.
    /// </summary>
    private void OnTriggerStay(Collider other) {
        if (other.CompareTag("Player")) {
            near = true;
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.CompareTag("Player")) {
            near = false;
        }
    }
}
