/*
 * Plays the "click" sound effect through the SoundManager singleton each time Click is called.
 */
using UnityEngine;
public class UIClick : MonoBehaviour
{
    public void Click()
    {
        SoundManager.Instance.PlaySFX("click");
    }
}
