/*
 * Wraps whichever attack component, a PlayerAttack or an AttackState, was handed to Init, and
 * answers attack queries for it. Each method tests the stored object against both types in that
 * order and reads the matching member, so callers need not know whether the attacker is a player
 * or AI; any other object yields false or 0.
 */
using UnityEngine;

public class AttackPoint : MonoBehaviour
{
    public Object attackScript;

    public void Init(Object attackScript)
    {
        this.attackScript = attackScript;
    }

    public bool IsAttacking()
    {
        if ((attackScript as PlayerAttack) != null)
        {
            PlayerAttack script = attackScript as PlayerAttack;
            return script.attacking;
        }
        else if ((attackScript as AttackState) != null)
        {
            AttackState script = attackScript as AttackState;
            return script.attacking;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The player side reads the attack type from the PlayerInfo on the attack component's own
    /// GameObject; the AI side reads it from the AIBrain linked to the state.
    /// </summary>
    public bool HitMatch(HitboxType hitboxType)
    {
        if ((attackScript as PlayerAttack) != null)
        {
            PlayerInfo info = (attackScript as PlayerAttack).GetComponent<PlayerInfo>();
            return hitboxType == info.attackType;
        }
        else if ((attackScript as AttackState) != null)
        {
            AIBrain brain = (attackScript as AttackState).brainScript;
            return hitboxType == brain.attackType;
        }
        else
        {
            return false;
        }
    }

    public float AttackDamage()
    {
        if ((attackScript as PlayerAttack) != null)
        {
            PlayerAttack script = attackScript as PlayerAttack;
            return script.AttackDamage;
        }
        else if ((attackScript as AttackState) != null)
        {
            AttackState script = attackScript as AttackState;
            return script.AttackDamage;
        }
        else
        {
            return 0;
        }
    }

    public float AttackDuration()
    {
        // Unity object truthiness returns 0 here when nothing is stored or the stored object was
        // destroyed.
        if (!attackScript) return 0;

        if ((attackScript as PlayerAttack) != null)
        {
            PlayerAttack script = attackScript as PlayerAttack;
            return script.CurrentClipTime;
        }
        else if ((attackScript as AttackState) != null)
        {
            AttackState script = attackScript as AttackState;
            return script.CurrentClipTime;
        }
        else
        {
            return 0;
        }
    }
}
