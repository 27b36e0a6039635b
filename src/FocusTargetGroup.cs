/*
 * Each late update, moves this object to the midpoint of the two fighters that FightManager held
 * at Start.
 */
using UnityEngine;

public class FocusTargetGroup : MonoBehaviour
{
    public Transform firstTarget;

    public Transform secondTarget;

    void Start()
    {
        firstTarget = FightManager.Instance.firstPlayer.transform;
        secondTarget = FightManager.Instance.secondPlayer.transform;
    }

    private void LateUpdate()
    {
        // Skips while either fighter is unset or destroyed.
        if (!firstTarget || !secondTarget) { return; }

        transform.position = Vector3.Lerp(firstTarget.position, secondTarget.position, 0.5f);
    }
}
