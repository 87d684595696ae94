/*
 * A thrown salt or pepper shaker. Backward throws lob up, settle against the ground and stop.
 * Forward throws roll, keeping speed and direction while spinning along their heading. A charged
 * kart makes it pepper, with matching materials and trail tint. Any item, wall or kart contact
 * deactivates it, which sets off the detached SaltExplosion and leftover at its position.
 */
using UnityEngine;

public class Salt : Item
{
	Transform explosion;
	bool thrownBack;
	float spinAngle;
	Vector3 finalRot;
	Vector3 normVel;

	public Material saltMat;
	public Material pepperMat;
	bool charged;

	AudioSource rollSnd;
	Leftover leftover;

	Material trailMat;
	Color saltTrailColor;
	Color pepperTrailColor;

	public override void Awake()
	{
		explosion = transform.GetChild(0);
		// Detaching the explosion leaves it in the world to play out after the shaker is
		// deactivated.
		explosion.parent = null;
		explosion.rotation = Quaternion.LookRotation(Vector3.up, Vector3.forward);
		base.Awake();
		rollSnd = GetComponent<AudioSource>();
		leftover = GetComponentInChildren<Leftover>();
		leftover.transform.parent = null;

		// Copying the material keeps the tint change on this instance's trail only.
		trailMat = new Material(trail.sharedMaterial);
		trail.sharedMaterial = trailMat;

		// Both trail colours keep the alpha of the material's original tint.
		saltTrailColor = new Color(1, 1, 1, trailMat.GetColor("_TintColor").a);
		pepperTrailColor = new Color(0.2f, 0.2f, 0.2f, trailMat.GetColor("_TintColor").a);
	}

	public override void Activate(ItemLaunchProperties props)
	{
		// These settings must be in place before base.Activate, which reads throwAngle, keepSpeed
		// and keepStraight to build the launch velocity.
		if (props.launchDir == -1)
		{
			throwAngle = new Vector3(0, 0.5f, 0.5f);
			keepSpeed = false;
			keepStraight = false;
			thrownBack = true;
			transform.rotation = Quaternion.LookRotation(Vector3.up, props.launchRotation * Vector3.back);
		}
		else
		{
			throwAngle = Vector3.forward;
			keepSpeed = true;
			keepStraight = true;
			thrownBack = false;
			transform.rotation = Quaternion.LookRotation(props.launchRotation * Vector3.right, props.launchRotation * Vector3.forward);
			rollSnd.Play();
		}
		rb.isKinematic = false;

		charged = props.theKart.charged;
		GetComponent<MeshRenderer>().sharedMaterial = charged ? pepperMat : saltMat;

		if (trailMat)
		{
			trailMat.SetColor("_TintColor", charged ? pepperTrailColor : saltTrailColor);
		}

		base.Activate(props);
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();

		if (thrownBack)
		{
			if (grounded)
			{
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(groundNormal, Vector3.ProjectOnPlane(transform.up, groundNormal)), 0.2f);
				
				if (launcherIgnoreTime <= 0 || (actualLaunchDir < 0 && launcherIgnoreTime < 40))	//the salt gets thrown from the low direction so it's in that range for ~2 frame
				{
					// Horizontal velocity is braked with a gain of 20, and the body freezes once
					// its speed drops below √5.
					rb.AddForce(new Vector3(-flatVel.x, 0, -flatVel.z) * 20, ForceMode.Acceleration);
					if (rb.velocity.sqrMagnitude < 5)
					{
						rb.isKinematic = true;
					}
				}
			}
		}
		else
		{
			if (rb.velocity.sqrMagnitude > 5)
			{
				// The spin advances 10 degrees per fixed step, only while the speed is above √5.
				spinAngle += 10;
				normVel = rb.velocity.normalized;
				if (grounded)
				{
					// The up vector swings between vertical and the heading as the spin advances;
					// on the ground, it uses the heading projected onto the slope.
					finalRot = new Vector3(Mathf.Sin(spinAngle * Mathf.Deg2Rad) * Vector3.ProjectOnPlane(normVel, groundNormal).x, Mathf.Cos(spinAngle * Mathf.Deg2Rad) * groundNormal.y, Mathf.Sin(spinAngle * Mathf.Deg2Rad) * Vector3.ProjectOnPlane(normVel, groundNormal).z);
				}
				else
				{
					finalRot = new Vector3(Mathf.Sin(spinAngle * Mathf.Deg2Rad) * normVel.x, Mathf.Cos(spinAngle * Mathf.Deg2Rad), Mathf.Sin(spinAngle * Mathf.Deg2Rad) * normVel.z);
				}
					// orthoVel is only refreshed by the base class when slides is set.
					transform.rotation = Quaternion.Lerp(transform.rotation, (grounded ? Quaternion.LookRotation(Vector3.ProjectOnPlane(orthoVel.normalized, groundNormal), finalRot) : Quaternion.LookRotation(orthoVel.normalized, finalRot)), 0.1f);
			}
		}
	}

	public override void CollideAction (ItemCollideType colType)
	{
		if (colType == ItemCollideType.Item || colType == ItemCollideType.Wall)
		{
			Deactivate();
		}
	}

	public override void CollideAction (Kart hitKart)
	{
		Deactivate();
	}

	public override void Deactivate()
	{
		explosion.gameObject.SetActive(true);
		explosion.position = transform.position;
		explosion.GetComponent<SaltExplosion>().Explode(charged);
		explosion.GetComponent<SaltExplosion>().launcher = launcher;
		// The leftover variant follows the charge, matching the explosion's salt or pepper look.
		leftover.Play(transform.position, 0, charged ? 1 : 0);
		rollSnd.Stop();
		base.Deactivate();
	}
}
