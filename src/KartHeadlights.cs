/*
 * Switches a kart's headlights on inside the headlight bounds areas and drives the taillights as
 * brake lights. Real Light components are enabled only for player karts when
 * SettingsManager.exLights is set; AI karts only swap materials.
 */
using UnityEngine;

public class KartHeadlights : MonoBehaviour {
	Kart theKart;
	bool on, wasOn;
	bool brakeOn;

	public MeshRenderer headlightMesh, taillightMesh;
	public Material headlightOnMat, headlightOffMat, taillightOnMat, taillightOffMat;

	public Light headlight;
	public Light taillight;

	void Start () {
		theKart = GetComponent<Kart>();
	}
	
	void Update () {
		wasOn = on;
		on = HeadlightBoundsManager.BoundsContainsPoint(theKart.rotator.position);
		// The brake light shows when braking while moving forward, accelerating while rolling
		// backward, or waiting at the start.
		brakeOn = (theKart.brakeInput > 0 && theKart.localVel.z > 0) || (theKart.accelInput > 0 && theKart.localVel.z < 0) || theKart.waitingToStart;
		// The headlight is updated only when the in-bounds state changes.
		if(on != wasOn) {
			headlightMesh.sharedMaterial = on ? headlightOnMat : headlightOffMat;
			headlight.enabled = on && !theKart.isAi && SettingsManager.exLights;
		}
		// While the game is paused the taillight keeps its last state.
		if(Time.timeScale > 0) {
			taillight.enabled = brakeOn && on && !theKart.isAi && SettingsManager.exLights;
			taillightMesh.sharedMaterial = (brakeOn || on) ? taillightOnMat : taillightOffMat;
		}
	}
}
