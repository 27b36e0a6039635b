/*
 * Moves the camera in two phases: it eases toward initialPoint's position and rotation until it
 * arrives, then follows focusPoint along x at focusSpeed while pulling y and z back to
 * initialPoint's values. The shake methods act only after arrival, each passing its own pair of
 * values to CameraShake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameCam : MonoBehaviour
{
    public Transform initialPoint;
    public float initialSpeed;

    public Transform focusPoint;
    public float focusSpeed;

    bool inPoint;
    bool animating;

    public Animator animator;
    public CameraShake camShake;

    float CurrentClipTime => animator.GetCurrentAnimatorStateInfo(0).length;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        camShake = GetComponent<CameraShake>();
    }

    private void LateUpdate()
    {
        // Does nothing until an initial point is assigned.
        if (!initialPoint) { return; }

        if (!inPoint)
        {
            // Unity's Vector3 equality tolerates a tiny difference; it is checked before this
            // frame's move, so tracking starts the frame after the camera lands.
            if (initialPoint.position == transform.position)
            {
                inPoint = true;
            }

            // The lerp factor is initialSpeed times smoothDeltaTime, capped at 1 by MoveTowards;
            // speed 3 at 0.02 s closes 6% of the remaining gap per frame.
            transform.position = Vector3.Lerp(transform.position, initialPoint.position, Mathf.MoveTowards(0, 1, initialSpeed * Time.smoothDeltaTime));
            transform.rotation = Quaternion.Lerp(transform.rotation, initialPoint.rotation, Mathf.MoveTowards(0, 1, initialSpeed * Time.smoothDeltaTime));
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(focusPoint.position.x, transform.position.y, transform.position.z), focusSpeed * Time.smoothDeltaTime);

            // While animating is set, y is left alone and only x and z move.
            if (!animating)
            {
                if (transform.position.y != initialPoint.position.y)
                {
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, initialPoint.position.y, transform.position.z), focusSpeed * Time.smoothDeltaTime);
                }
            }
            
            if (transform.position.z != initialPoint.position.z)
            {
                transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, transform.position.y, initialPoint.position.z), focusSpeed * Time.smoothDeltaTime);
            }
        }
    }

    public void Shake()
    {
        if (!inPoint) { return; }

        camShake.ShakeCamera(0.1f, 0.03f);
    }

    public void Zoom()
    {
        if (!inPoint) { return; }

        camShake.ShakeCamera(0.03f, 0.05f);
    }

    public void AnnounceZoom()
    {
        if (!inPoint) { return; }

        camShake.ShakeCamera(0.1f, 0.01f);
    }

    /// <summary>
    /// Sets animating for the given seconds of scaled time.
    /// </summary>
    IEnumerator AnimateCam(float time)
    {
        animating = true;

        yield return new WaitForSeconds(time);

        animating = false;
    }
}
