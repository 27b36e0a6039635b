/*
 * Provides public callbacks on a wrestler object: spawning a pooled particle along with a
 * knockdown slow motion, showing a bottle prop with a spawned effect at the head, and disabling
 * the CharacterController.
 */
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
    public Transform head;
    public GameObject bottle;
    GameObject milk;
    bool milkDone;

    public CharacterController controller;

    void Awake()
    {
        controller = GetComponent<CharacterController>();
        head = SceneUtils.GetTransformByTag(transform, "Top");
        bottle = SceneUtils.GetTransformByTag(transform, "Bottle").gameObject;
    }

    public void UseParticle(int id)
    {
        PoolManager.Instance.UseParticle(id, transform.position);
        FightManager.Instance.KnockdownSlowMotion();
    }

    /// <summary>
    /// The first call shows the bottle and spawns the effect; the second hides and destroys both
    /// and sets milkDone, so later calls do nothing.
    /// </summary>
    public void ToggleMilk()
    {
        if (milkDone) return;
        if (!bottle.activeInHierarchy)
        {
            bottle.SetActive(true);
            milk = Instantiate(Database.Instance.GetParticle(4));
            milk.transform.position = head.position;
        }
        else
        {
            DestroyMilk();

            milkDone = true;
        }
    }

    public void TogglePhysics()
    {
        controller.enabled = false;
    }

    public void DestroyMilk()
    {
        if (bottle.activeInHierarchy || milk.activeInHierarchy)
        {
            bottle.SetActive(false);
            milk.SetActive(false);

            Destroy(milk, 0.5f);
            Destroy(bottle, 1f);
        }
    }
}
