/*
 * Uses low-poly meshes without shadow objects for AI karts and high-poly meshes with shadows for
 * player karts. For player karts, Update then switches the shadows on or off to follow
 * SettingsManager.shadowMode.
 */
using UnityEngine;

public class KartLod : MonoBehaviour {
	Kart theKart;
	public GameObject shadow0, shadow1;

	public LodMesh[] meshes;

	/// <summary>
	/// Starts true to match the shadows Start turns on for player karts.
	/// </summary>
	bool prevShadowsOn = true;

	void Start () {
		theKart = GetComponent<Kart>();
		bool setMesh = theKart.isAi;
		foreach(LodMesh m in meshes) m.theFilter.sharedMesh = setMesh ? m.lowPoly : m.highPoly;
		if(setMesh) {
			shadow0.SetActive(false);
			shadow1.SetActive(false);
		}
		else {
			shadow0.SetActive(true);
			shadow1.SetActive(true);
		}
	}

	void Update () {
		// The shadow objects change only when the setting changes, not every frame.
		if(!theKart.isAi && prevShadowsOn != (SettingsManager.shadowMode != 0)) {
			prevShadowsOn = SettingsManager.shadowMode != 0;
			shadow0.SetActive(prevShadowsOn);
			shadow1.SetActive(prevShadowsOn);
		}
	}
}

[System.Serializable]
public class LodMesh {
	public MeshFilter theFilter;
	public Mesh highPoly;
	public Mesh lowPoly;
}
