/*
 * Asset that holds one character's looks, sounds and handling values; each field's default is used
 * until it is set in the created asset.
 */
using UnityEngine;

[CreateAssetMenu]
public class KartPreset : ScriptableObject {

	public string charName;
	public Sprite charIcon;
	public GameObject character;
	public Material bodyMat;
	public Material wheelMat;
	public Material tireMarkMat;
	public AudioClip engineSnd;
	public float mass = 1;
	/// <summary>
	/// The default speed curve eases from 0 to 20 as its input goes from 0 to 1.
	/// </summary>
	public AnimationCurve speedCurve = AnimationCurve.EaseInOut(0, 0, 1, 20);
	public float acceleration = 1;
	/// <summary>
	/// The default steer curve eases from 0 to 1 as its input goes from 0 to 20.
	/// </summary>
	public AnimationCurve steerCurve = AnimationCurve.EaseInOut(0, 0, 20, 1);
	public float airSteer = 0.3f;
	public float springForce = 50;
	public float springDampening = 0.1f;
	public float sidewaysFriction = 10;
	public float minDriftAngle = 0.5f;
	public float maxDriftAngle = 1.5f;
	public float driftSwingDuration = 0.5f;
	public float driftSwingForce = 1;
	public float boostPower = 1;
	public int maxBoosts = 3;
	public float boostRate = 1;
	public float minPitch = 0.6f;
	public float maxPitch = 2f;
}
