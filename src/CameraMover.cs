/*
 * Holds a target pose and field of view that other code reads to place the camera.
 */
using UnityEngine;

public class CameraMover : MonoBehaviour
{
    [System.NonSerialized]
    public float targetFov;
    [System.NonSerialized]
    public Vector3 targetPos = Vector3.zero;
    [System.NonSerialized]
    public Quaternion targetRot = Quaternion.identity;
}
