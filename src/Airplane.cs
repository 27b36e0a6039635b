/*
 * Flies an object along waypoint transforms, easing its speed around one chosen waypoint where it
 * pauses, and returning to the first waypoint after the last. Update moves and turns toward the
 * current target, and a trigger hit from that same target advances the index in NextWaypoint. Both
 * pauses hold the suspend flag and are cleared by Invoke timers, which look the methods up by
 * name.
 */
using System.Collections.Generic;
using UnityEngine;

public class Airplane : MonoBehaviour
{
    public float speed;
    public float turnSpeed;
    public float awayTime;
    public float waitTime;

    public List<Transform> waypoints;
    public int currentWaypoint;
    public int suspendPoint;
    public bool suspend;

    void Update()
    {
        if (waypoints == null || waypoints.Count == 0 || suspend) return;

        float move = speed;
        // A suspendPoint of 0 turns off both the slowdown and the pause. Example with speed 10 and
        // suspendPoint 5: target 2 gives 5, target 3 gives 0.9, target 4 gives about 0.7 at a 0.02
        // s frame, target 5 gives 9.
        if (suspendPoint != 0)
        {
            if ((currentWaypoint + 3) == suspendPoint)
                move = move / 2;
            else if ((currentWaypoint + 2) == suspendPoint)
                move = move * 0.09f;
            else if ((currentWaypoint + 1) == suspendPoint)
                move = move * (Time.deltaTime + 0.05f);
            else if (currentWaypoint == suspendPoint)
                move = move * 0.9f;
            else if ((currentWaypoint - 1) == suspendPoint)
                move = move / 2;
        }

        transform.position = Vector3.MoveTowards(transform.position, waypoints[currentWaypoint].position, move * Time.smoothDeltaTime);
        transform.rotation = Quaternion.Slerp(transform.rotation, waypoints[currentWaypoint].rotation, turnSpeed * Time.smoothDeltaTime);
    }

    void OnTriggerEnter(Collider collider)
    {
        if (waypoints == null || waypoints.Count == 0 || suspend) return;

        if (collider.CompareTag("Waypoint") && waypoints[currentWaypoint].Equals(collider.transform))
        {
            NextWaypoint();
        }
    }

    void NextWaypoint()
    {
        currentWaypoint++;

        // Setting suspend first keeps Update from indexing past the list while the reset timer
        // runs.
        if (currentWaypoint >= waypoints.Count)
        {
            suspend = true;

            Invoke("ResetPlane", awayTime);
        }

        if (suspendPoint != 0 && suspendPoint == currentWaypoint)
        {
            suspend = true;

            Invoke("ResetSuspend", waitTime);
        }
    }

    void ResetPlane()
    {
        currentWaypoint = 0;
        transform.position = waypoints[0].position;

        Invoke("ResetSuspend", 0);
    }

    void ResetSuspend()
    {
        suspend = false;
    }
}
