/*
 * Turns contact with an attacking AttackPoint into a hit on this body part: the attack's damage,
 * its position and this hitbox's type go to the owner's PlayerHit or HitState, then further
 * contacts are ignored until the attack's duration has passed.
 */
using UnityEngine;

public class Hitbox : MonoBehaviour
{
    public HitboxType hitboxType;

    /// <summary>
    /// Typed as Object so a PlayerHit or a HitState can own it; any other type receives no call.
    /// </summary>
    public Object hitScript;

    public bool lastAttacking;

    public AttackPoint lastAttack;

    public void Init(Object hitScript)
    {
        this.hitScript = hitScript;
    }

    private void OnTriggerStay(Collider other)
    {
        if (!hitScript) { return; }
        if (lastAttacking) { return; }

        if (other.CompareTag("AttackPoint"))
        {
            AttackPoint attack = other.GetComponent<AttackPoint>();
            if (attack.IsAttacking())
            {
                Vector3 contactPoint = attack.transform.position;

                if (hitScript as PlayerHit != null)
                {
                    PlayerHit playerHit = hitScript as PlayerHit;
                    playerHit.GetHit(attack.AttackDamage(), contactPoint, hitboxType);
                }
                else if (hitScript as HitState != null)
                {
                    HitState hitState = hitScript as HitState;
                    hitState.GetHit(attack.AttackDamage(), contactPoint, hitboxType);
                }

                lastAttack = attack;

                lastAttacking = true;
                // Clamped to 0.03 to 10 s, so even a zero-length attack blocks repeats for 0.03 s.
                Invoke("SameHit", Mathf.Clamp(attack.AttackDuration(), 0.03f, 10));
            }
        }
    }

    void SameHit()
    {
        lastAttacking = false;
    }
}
