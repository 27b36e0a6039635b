using System.Collections;
using UnityEngine;

/// <summary>
/// Offsets the camera at random by up to amount on each axis every frame for duration seconds of
/// real time, then takes the offset back.
/// </summary>
public class CameraShake : MonoBehaviour
{
    public Vector3 offset;

    public void ShakeCamera(float duration, float amount)
    {
        StopAllCoroutines();
        StartCoroutine(Shake(duration, amount));
    }

    private IEnumerator Shake(float duration, float amount)
    {
        float end = Time.realtimeSinceStartup + duration;
        while (Time.realtimeSinceStartup < end)
        {
            transform.position -= offset;
            offset = new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0);
            transform.position += offset;
            yield return null;
        }
        transform.position -= offset;
        offset = Vector3.zero;
    }
}
