/*
 * Shows a kart's boost and damage visuals. Start copies the flame material, and Update sets that
 * copy's shader values, wobbles the engine, and toggles particle systems from Kart state. Landing
 * dust, exhaust and fire show only on player karts. PlaySparks and PlayBurnerFire are called from
 * elsewhere.
 */
using UnityEngine;

public class KartEffects : MonoBehaviour {
	Kart theKart;
	public MeshRenderer flames;
	Material flameMat;
	public Color fireColor, chargedFireColor;
	public Transform engine;

	public ParticleSystem landParticle;
	public ParticleSystem[] exhaust;

	public ParticleSystem sparks;
	public ParticleSystem fire;
	public ParticleSystem burnerStart;

	public ParticleSystem pepperParticles;

	void Start () {
		theKart = GetComponent<Kart>();
		// The copy keeps this kart's shader changes off every other renderer that shares the same
		// material.
		flameMat = new Material(flames.sharedMaterial);
		flames.sharedMaterial = flameMat;
	}
	
	void Update () {
		// The w component is boostForce clamped to 0.2..2 times 0.7, so it runs from 0.14 to 1.4.
		flameMat.SetVector("_DeformOffset",new Vector4(Time.time * 2, Time.time * 0.5f, 0f, Mathf.Clamp(theKart.boostForce, 0.2f, 2f) * 0.7f));
		flameMat.SetColor("_TintColor", theKart.charged ? chargedFireColor : fireColor);
		// Brightness is 0 with no boost and is capped at 10.
		flameMat.SetFloat("_Brightness", Mathf.Min(5f, theKart.boostForce) * 2f);

		// Rolls the engine back and forth by ±0.5 degrees.
		engine.localEulerAngles = new Vector3(0, 0, Mathf.Sin(Time.time * 50) * 0.5f);

		if(theKart.justGrounded && !theKart.isAi) landParticle.Play();

		for(int i = 0; i < exhaust.Length; ++i) {
			if((theKart.boostForce > 0 || theKart.boostTime > 0) && !theKart.isAi) {
				if(!exhaust[i].isPlaying) exhaust[i].Play();
				// Exhaust turns black once boostTime reaches 0.5 and stays white below that.
				exhaust[i].startColor = (theKart.boostTime >= 0.5f) ? Color.black : Color.white;
			}
			else {
				if(exhaust[i].isPlaying) exhaust[i].Stop();
			}
		}

		if(theKart.boostForce > 0 && !theKart.isAi) {
			if(!fire.isPlaying) fire.Play();
			fire.startColor = theKart.charged ? chargedFireColor : fireColor;
		}
		else {
			if(fire.isPlaying) fire.Stop();
		}

		if(theKart.pepperStunTime > 0) {
			if(!pepperParticles.isPlaying) pepperParticles.Play();
		}
		else {
			if(pepperParticles.isPlaying) pepperParticles.Stop();
		}
	}

	public void PlaySparks(Vector3 pos, Vector3 dir) {
		sparks.transform.position = pos;
		// Moves the shared spark system to the contact point and aims it along dir before each
		// burst.
		sparks.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
		sparks.Play();
	}

	public void PlayBurnerFire() {
		burnerStart.startColor = theKart.charged ? chargedFireColor : fireColor;
		burnerStart.Play();
	}
}
