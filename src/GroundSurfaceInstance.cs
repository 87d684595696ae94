/*
 * At start, copies the friction of the chosen shared surface type onto this object.
 */
using UnityEngine;

public class GroundSurfaceInstance : MonoBehaviour {
	[Tooltip("Which surface type to use from the GroundSurfaceMaster list of surface types")]
	public int surfaceType;
	
	[System.NonSerialized]
	public float friction;
	
	void Start() {
		friction = GroundSurfaceMaster.surfaceTypesStatic[surfaceType].friction;
	}
	
}
