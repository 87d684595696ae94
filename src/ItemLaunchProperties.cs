using UnityEngine;

/// <summary>
/// What a kart hands to an item when using it.
/// </summary>
public class ItemLaunchProperties {
	public Vector3 launchPoint;
	public Quaternion launchRotation;
	public float launchSpeed;
	public Collider launchCol;
	//1 forward, -1 back, 0 when no aim is held
	public int launchDir;
	public Vector3 kartVel;
	public Transform trans;
	public Kart theKart;
}
