/*
 * Computes once, at Start, a fixed pose that orbits the player kart's rotator by angle degrees at
 * dist and height, looking at it.
 */
using UnityEngine;

public class StartLookCamera : CameraMover
{
    Transform target;
    public float dist;
    public float height;
    public float angle;

    private void Start()
    {
        target = GlobalControl.playerKart.rotator;

        targetPos = target.TransformPoint(new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad) * dist, height, Mathf.Cos(angle * Mathf.Deg2Rad) * dist));
        targetRot = Quaternion.LookRotation((target.position - targetPos).normalized, Vector3.up);
    }
}
