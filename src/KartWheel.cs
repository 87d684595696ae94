using UnityEngine;

/// <summary>
/// One wheel's ground cast. Kart casts down from it each physics step and writes what it found.
/// </summary>
public class KartWheel : MonoBehaviour {

	//length of the ground cast below the wheel
	public float suspensionDistance = 1;

	[System.NonSerialized]
	public bool grounded;
	[System.NonSerialized]
	public Vector3 localVel;
	[System.NonSerialized]
	public Vector3 contactPoint;
	[System.NonSerialized]
	public Vector3 contactNormal;
	[System.NonSerialized]
	public Transform contactTr;
	[System.NonSerialized]
	public float contactDistance;
	[System.NonSerialized]
	public int surfaceType;
	[System.NonSerialized]
	public float surfaceFriction;
	[System.NonSerialized]
	public float surfaceSpeed;
}
