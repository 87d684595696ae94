/*
 * Draws an editor gizmo sphere and a wire box whose center follows this object's position.
 */
using UnityEngine;

public class HeadlightBounds : MonoBehaviour {
	public Bounds mainBounds;
	
	void OnDrawGizmos() {
		mainBounds.center = transform.position;
		
		Gizmos.color = Color.white;
		Gizmos.DrawSphere(transform.position, 1);
		
		Gizmos.DrawWireCube(mainBounds.center, mainBounds.size);
	}
}
