/*
 * A pickup that tumbles its mesh while on screen. GiveItem starts the receiver's item cycle if the
 * kart holds no item and is still racing, bursts particles, and hides the cookie and disables its
 * collider. Update counts down spawnTime seconds and then shows the cookie again.
 */
using UnityEngine;

public class FortuneCookie : MonoBehaviour
{
	Transform cookie;
	MeshRenderer rend;
	Vector3 rotAxis;
	Vector3 rotOffset;
	Collider col;
	public float spawnTime;
	float inactiveTime;
	public bool grounded = true;	// placeholders or if they're in the air at the beginning
	ParticleSystem breakParticles;

	void Awake()
	{
		col = GetComponent<Collider>();
		cookie = transform.GetChild(0);
		rend = cookie.GetComponent<MeshRenderer>();
		rend.transform.rotation = Random.rotation;
		rotAxis = Random.rotation * Vector3.forward;
		rotOffset = new Vector3(Random.Range(0, 2 * Mathf.PI), Random.Range(0, 2 * Mathf.PI), Random.Range(0, 2 * Mathf.PI));

		breakParticles = GetComponent<ParticleSystem>();

		// Grounded cookies snap down at start: a ray from 1 unit above, reaching 10 units down
		// against layer 0 only, places them 0.9 above the hit.
		if (grounded)
		{
			RaycastHit hit;
			if (Physics.Raycast(transform.position + (Vector3.up * 1),
								Vector3.down, out hit, 10, 1 << 0, QueryTriggerInteraction.Ignore))
			{
				transform.position = hit.point + Vector3.up * 0.9f;
			}
		}
	}

	void Update()
	{
		if (rend.isVisible)
		{
			// The tumble axis drifts with sine and cosine of time. The random phase offsets make
			// each cookie wobble differently, at 200 degrees per second.
			rotAxis = new Vector3(Mathf.Sin(Time.time + rotOffset.x),
								  Mathf.Cos(Time.time + rotOffset.y),
								  Mathf.Sin(Time.time + rotOffset.z));
			rend.transform.Rotate(rotAxis.normalized * 200 * Time.deltaTime, Space.World);
		}

		inactiveTime = Mathf.Max(0, inactiveTime - Time.deltaTime);

		// The renderer check keeps re-enabling from repeating every frame once the cookie is back.
		if (inactiveTime == 0 && !rend.enabled)
		{
			rend.enabled = true;
			col.enabled = true;
		}
	}

	public void GiveItem(Kart receiver)
	{

		if (receiver.itemType == -1 && !receiver.finishedRace)
		{
			receiver.StartItemCycle();
		}
		breakParticles.Play();
		inactiveTime = spawnTime;
		rend.enabled = false;
		col.enabled = false;
	}
}
