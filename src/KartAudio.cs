/*
 * Plays a kart's engine, jump, boost, tire and burner sounds from the state of the Kart component
 * on the same object. Start gives each looping source a random start point and turns on doppler
 * only for AI karts. Update works out an engine pitch target from speed, boost and burnout,
 * smooths the pitch toward it, and starts, retunes or stops each looping source from the kart's
 * one-frame flags and timers. Other code calls PlayCollisionSnd with a volume.
 */
using UnityEngine;

public class KartAudio : MonoBehaviour {
	public AudioSource engineSnd;
	float targetPitch;
	Kart theKart;
	public float minPitch, maxPitch;

	public float referenceVelocity;

	public SharedSnd jumpSnd;
	public SharedSnd boostStartSnd;
	public AudioSource boostSnd;
	public AudioSource tireScreechSnd;

	bool sliding;

	public RandomSnd collisionSnd;
	public SharedSnd ItemSnd;
	public AudioSource burnerSnd;

	float airPitchFactor = 1;
	
	void Start () {
		theKart = GetComponent<Kart>();

		// Karts that share a clip start at different points in it; Mathf.Max keeps the range from
		// going negative for clips shorter than 0.1 s.
		engineSnd.time = Random.Range(0, Mathf.Max(0, engineSnd.clip.length - 0.1f));
		engineSnd.dopplerLevel = theKart.isAi ? 1 : 0;
		engineSnd.Play();

		jumpSnd.src.dopplerLevel = theKart.isAi ? 1 : 0;
		boostStartSnd.src.dopplerLevel = theKart.isAi ? 1 : 0;

		boostSnd.dopplerLevel = theKart.isAi ? 0.5f : 0f;
		boostSnd.time = Random.Range(0, Mathf.Max(0, boostSnd.clip.length - 0.1f));

		tireScreechSnd.dopplerLevel = theKart.isAi ? 1 : 0;

		collisionSnd.src.dopplerLevel = theKart.isAi ? 1 : 0;

		burnerSnd.dopplerLevel = theKart.isAi ? 0.5f : 0f;
	}
	
	void Update () {
		// In the air the factor drops by 0.2 per second to a floor of 0.3, which takes 3.5 s, so
		// the engine note sinks; landing snaps it back to 1.
		airPitchFactor = theKart.grounded ? 1 : Mathf.Max(0.3f, airPitchFactor - Time.deltaTime * 0.2f);
		// Speed over referenceVelocity is capped at 0.8, boost can lift it higher, and the sum is
		// clamped to 0..1. For example, |z| 10 over a reference of 20 gives 0.5. A boostTime of
		// 0.5 then takes off 0.15, and a burnout adds 1. Before the start, pitch follows boostTime
		// instead.
		if(!theKart.waitingToStart) targetPitch = Mathf.Clamp01(Mathf.Max(Mathf.Min(Mathf.Abs(theKart.localVel.z) / referenceVelocity * airPitchFactor, 0.8f), theKart.boostForce * 0.4f) + theKart.boostForce*0.1f) - (theKart.boostTime > 0 ? (1-theKart.boostTime) * 0.3f : 0f) + (theKart.burnout?1:0);
		else targetPitch = theKart.boostTime;
		// targetPitch can pass 1 during a burnout, so it is clamped again to keep the pitch
		// between minPitch and maxPitch; the 20 × deltaTime lerp smooths sudden jumps.
		engineSnd.pitch = Mathf.Lerp(engineSnd.pitch, minPitch + (maxPitch - minPitch) * Mathf.Clamp01(targetPitch), Time.deltaTime * 20f);
		// Volume uses the unclamped target, and AI karts play at half volume.
		engineSnd.volume = (0.3f + targetPitch * 0.7f) * (theKart.isAi ? 0.5f : 1f);

		// The jump source plays clip index 0 for take-off and 1 for landing.
		if(theKart.justJumped) jumpSnd.PlayOneShot(0);
		if(theKart.justGrounded) jumpSnd.PlayOneShot(1);
		if(theKart.justBoosted) boostStartSnd.PlayOneShot(0);
		if (theKart.justFailedBoost) {
			// A failed boost is silent only for AI karts still waiting at the start.
			if(!theKart.waitingToStart || !theKart.isAi) boostStartSnd.PlayOneShot(1);
		}

		if(boostSnd.isPlaying) {
			// The boost loop plays while boostForce is above zero. Volume follows the force
			// clamped to 0..1, and pitch follows volume, from 1 up to 1.5.
			if(theKart.boostForce == 0) boostSnd.Stop();
			else {
				boostSnd.volume = Mathf.Clamp01(theKart.boostForce);
				boostSnd.pitch = 1f + boostSnd.volume * 0.5f;
			}
		}
		else if(theKart.boostForce > 0f) boostSnd.Play();

		// Only the first wheel's surface is checked; alwaysScrape surfaces screech even when
		// driving straight, and nothing screeches in the air.
		sliding = ((theKart.drifting && theKart.driftDir != 0) || theKart.burnout || theKart.spinningOut || GroundSurfaceMaster.surfaceTypesStatic[theKart.wheels[0].surfaceType].alwaysScrape) && theKart.grounded;
		if(sliding) {
			if(!tireScreechSnd.isPlaying) tireScreechSnd.Play();
			tireScreechSnd.clip = GroundSurfaceMaster.surfaceTypesStatic[theKart.wheels[0].surfaceType].tireSnd;
			// Volume is 1 in a burnout; otherwise velMag 5 gives 0.5 volume and 0.95 pitch.
			tireScreechSnd.volume = Mathf.Clamp01(theKart.burnout ? 1f : theKart.velMag * 0.1f);
			tireScreechSnd.pitch = 0.7f + tireScreechSnd.volume * 0.5f;
		} else if(tireScreechSnd.isPlaying) {
			tireScreechSnd.Stop ();
		}

		if(!burnerSnd.isPlaying) {
			// The burner starts at full volume when burnTimer turns positive.
			if(theKart.burnTimer > 0) {
				burnerSnd.Play();
				burnerSnd.volume = 1;
			}
		}
		else {
			if(theKart.burnTimer == 0) {
				// Once burnTimer is exactly 0, volume fades by 1 per second and the source stops
				// when it reaches zero.
				if(burnerSnd.volume > 0) burnerSnd.volume -= Time.deltaTime;
				else burnerSnd.Stop();
			}
		}
	}

	public void PlayCollisionSnd(float vol) {
		collisionSnd.Play(vol);
	}
}
