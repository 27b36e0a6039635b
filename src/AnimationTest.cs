/*
 * Fires Animator triggers from key presses each frame, for triggering animations by hand. Awake
 * caches the Animator, and Update reads the keys in three independent groups: P alone, a punch
 * group and a hit-reaction group.
 */
using UnityEngine;

public class AnimationTest : MonoBehaviour
{
    public Animator animator;

    void Awake()
    {
        // Replaces any Animator assigned in the inspector with the one on this GameObject.
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            animator.SetTrigger("SotiMew");
        }

        // Because of the else-if chain, only the first of V, B, N, M pressed in a frame fires; for
        // example, pressing V and M together sets only LightPunch and LeftPunch.
        if (Input.GetKeyDown(KeyCode.V))
        {
            // Each punch sets two triggers together: one for strength and one for side.
            animator.SetTrigger("LightPunch");
            animator.SetTrigger("LeftPunch");
        }
        else if (Input.GetKeyDown(KeyCode.B))
        {
            animator.SetTrigger("LightPunch");
            animator.SetTrigger("RightPunch");
        }
        else if (Input.GetKeyDown(KeyCode.N))
        {
            animator.SetTrigger("Uppercut");
            animator.SetTrigger("LeftPunch");
        }
        else if (Input.GetKeyDown(KeyCode.M))
        {
            animator.SetTrigger("Uppercut");
            animator.SetTrigger("RightPunch");
        }

        // This group is separate from the punch group, so a punch and a hit reaction can fire in
        // the same frame; Z takes priority over X.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            animator.SetTrigger("PunchHitLight");
        }
        else if (Input.GetKeyDown(KeyCode.X))
        {
            animator.SetTrigger("PunchHitHeavy");
        }
    }
}
