/*
 * Keeps a main box and a warning box at least as large, drawn as editor gizmos.
 */
using UnityEngine;

public class RespawnBounds : MonoBehaviour {
	public Bounds mainBounds;
	public Bounds warningBounds;
	
	void Awake() {
		// Widens each warning axis to at least the main box's extent, so a warning x of 2 against
		// a main x of 5 becomes 5.
		warningBounds.extents = new Vector3(Mathf.Max(warningBounds.extents.x, mainBounds.extents.x), Mathf.Max(warningBounds.extents.y, mainBounds.extents.y), Mathf.Max(warningBounds.extents.z, mainBounds.extents.z));
	}
	
	void OnDrawGizmos() {
		mainBounds.center = transform.position;
		warningBounds.center = mainBounds.center;
		
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(transform.position, 1);
		
		Gizmos.DrawWireCube(mainBounds.center, mainBounds.size);
		
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(warningBounds.center, warningBounds.size);
	}
}
