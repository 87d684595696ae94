/*
 * Post-race camera that jumps to the look point nearest the target on activation, then keeps
 * looking at the target each fixed step.
 */
using UnityEngine;

public class ZoomCam : PostRaceCamSetup
{
    public Transform[] lookPoints;

    private void FixedUpdate()
    {
        if (active)
        {
            transform.LookAt(target, Vector3.up);
        }
    }

    public override void Activate()
    {
        base.Activate();

        targetFov = 0;

        float shortest = Mathf.Infinity;
        float dist;

        foreach (Transform t in lookPoints)
        {
            // Squared distances suffice for comparison; with no look points the position stays
            // put.
            dist = (target.position - t.position).sqrMagnitude;

            if (dist < shortest)
            {
                shortest = dist;
                transform.position = t.position;
            }
        }
    }
}
