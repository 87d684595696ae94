using UnityEngine;

/// <summary>
/// The scene's list of ground surfaces. Entry 0 is also used for ground without a
/// GroundSurfaceInstance, so the list needs at least one entry.
/// </summary>
public class GroundSurfaceMaster : MonoBehaviour {

	public GroundSurface[] surfaceTypes;
	public static GroundSurface[] surfaceTypesStatic;

	void Awake() {
		surfaceTypesStatic = surfaceTypes;
	}
}

[System.Serializable]
public class GroundSurface {
	public float friction = 1;
	public float speed = 1;
	//screech even when driving straight
	public bool alwaysScrape;
	public AudioClip tireSnd;
}
