/*
 * Base class for pooled launched items. Activate places the item at the launch point and ignores
 * collision with the launcher for 50 fixed steps. It then picks a forward or backward direction
 * and sets an initial velocity from throw angle, launch speed and kart velocity. FixedUpdate
 * restores launcher collision, raycasts for ground, limits falling and steers sliding items, and
 * deactivates items that leave the level bounds. Collision and trigger callbacks route to the
 * overridable CollideAction methods. Deactivate hands the item back to ItemManager.
 */
using UnityEngine;
using System.Collections;

public class Item : MonoBehaviour
{
	[System.NonSerialized]
	public ItemManager im;
	[System.NonSerialized]
	public int poolIndex;
	[System.NonSerialized]
	public int instanceIndex;
	protected Rigidbody rb;
	protected Collider col;
	public int typeIndex = 0;
	public bool multiUse;
	public bool throwable;
	public bool slides;
	public float bounceForce;
	public float moveSpeed;
	float presetMoveSpeed;
	public bool keepSpeed;
	public bool keepStraight;
	public float maxFallSpeed;
	public LayerMask groundMask;
	public bool throwsBack;
	public Vector3 throwAngle;
	Vector3 actualThrowAngle;
	public float throwForce;
	Vector3 moveDir = Vector3.forward;
	protected int actualLaunchDir = 1;
	protected Vector3 groundPoint;
	protected Vector3 groundNormal = Vector3.up;
	protected bool grounded;
	[System.NonSerialized]
	public Vector3 flatVel;
	protected Vector3 orthoVel;
	public float wallBounceForce = 1;

	protected Kart launcher;
	[System.NonSerialized]
	public int launcherIgnoreTime;
	Collider launcherCol;

	protected MeshRenderer rend;
	protected TrailRenderer trail;

	public bool resetWhenOutOfLevel = true;

	public virtual void Awake()
	{
		rend = GetComponent<MeshRenderer>();
		// The inspector speed is kept because Activate overwrites moveSpeed for sliding items.
		presetMoveSpeed = moveSpeed;
		if (GetComponent<Rigidbody>())
		{
			rb = GetComponent<Rigidbody>();
			col = GetComponent<Collider>();
		}
		if (GetComponentInChildren<TrailRenderer>())
		{
			trail = GetComponentInChildren<TrailRenderer>();
		}
	}

	public virtual void Activate(ItemLaunchProperties props)
	{
		launcher = props.theKart;
		transform.position = props.launchPoint;

		if (rb)
		{
			col.enabled = true;
			launcherCol = props.launchCol;
			Physics.IgnoreCollision(col, launcherCol);
			launcherIgnoreTime = 50;
		}

		// A launchDir of -1 always throws backward; throwsBack items also go backward for 0.
		if ((throwsBack && props.launchDir < 1) || props.launchDir == -1)
		{
			actualLaunchDir = -1;
		}
		else
		{
			actualLaunchDir = 1;
		}
		props.theKart.SetUsedItemDirection(actualLaunchDir);


		// The throw angle is rotated into the launch frame with z flipped for backward throws.
		// Lift is scaled by 1 plus 3 times the upward tilt of the launch forward: level gives 1,
		// and a forward with 0.5 upward dot gives 2.5.
		actualThrowAngle = (props.launchRotation * new Vector3(throwAngle.x, 0, throwAngle.z * actualLaunchDir)) + (Vector3.up * throwAngle.y * (1 + 3 * Vector3.Dot(props.launchRotation * Vector3.forward, Vector3.up)));

		if (slides)
		{
			// Speed is 0.5 × launchSpeed × throwForce × (1 + dot of throw direction and kart
			// motion). With launchSpeed 20 and throwForce 1, a throw along the motion gives 20 and
			// one against it gives 0, floored at the preset speed.
			moveSpeed = Mathf.Max(presetMoveSpeed, props.launchSpeed * 0.5f * throwForce * (1 + Vector3.Dot(props.launchRotation * Vector3.forward * actualLaunchDir, props.kartVel.normalized)));
			moveDir = new Vector3(actualThrowAngle.x, 0, actualThrowAngle.z);
			rb.velocity = moveDir * moveSpeed + (Vector3.up * actualThrowAngle.y * throwForce * ((actualLaunchDir < 0) ? 0.5f : 10));
		}
		else if (throwable)
		{
			// Clamping the dot keeps a throw against the kart's motion at half speed. Below a
			// speed of 1, the kart's facing stands in for its motion direction.
			moveSpeed =  props.launchSpeed * 0.5f * throwForce * (1 + Mathf.Clamp01(Vector3.Dot(props.launchRotation * Vector3.forward * actualLaunchDir, props.kartVel.sqrMagnitude > 1 ? props.kartVel.normalized : props.launchRotation * Vector3.forward)));
			moveDir = new Vector3(actualThrowAngle.x, 0, actualThrowAngle.z);
			// Forward throws get 10 times the lift; backward throws get 0.5.
			rb.velocity = moveDir * moveSpeed + (Vector3.up * actualThrowAngle.y * throwForce * ((actualLaunchDir < 0) ? 0.5f : 10));
		}
		
		if (trail)
		{
			trail.transform.parent = transform;
			trail.transform.localPosition = Vector3.zero;
		}

		// Trails are cleared after the teleport so no streak is drawn from the previous position.
		ClearTrail();
	}
	
	public virtual void Deactivate()
	{
		if (col && col.gameObject.activeInHierarchy)
		{
			col.enabled = true;
			Physics.IgnoreCollision(col, launcherCol, false);
		}
		if (trail)
		{
			trail.transform.parent = null;
		}
		im.DeactivateItem(this);
	}

	public virtual void FixedUpdate()
	{
		if (launcherCol && col.enabled)
		{
			if (launcherIgnoreTime > 0)
			{
				launcherIgnoreTime--;
			}
			else
			{
				Physics.IgnoreCollision(col, launcherCol, false);
			}
		}

		if (rb)
		{
			flatVel = new Vector3(rb.velocity.x, 0, rb.velocity.z);
		}

		if (throwable)
		{
			RaycastHit hit;
			// The item counts as grounded only when ground lies within 0.5 below its origin.
			if (Physics.Raycast(transform.position, Vector3.down, out hit, 0.5f, groundMask, QueryTriggerInteraction.Ignore))
			{
				grounded = true;
				groundNormal = hit.normal;
				groundPoint = hit.point;
			}
			else
			{
				grounded = false;
			}

			if (!grounded)
			{
				// Past maxFallSpeed, an acceleration of 10 times the vertical speed pushes against
				// the fall; otherwise an extra 30 units per second squared of downward pull
				// applies.
				if (Mathf.Abs(rb.velocity.y) > maxFallSpeed)
				{
					rb.AddForce(Vector3.up * rb.velocity.y * -10, ForceMode.Acceleration);
				}
				else
				{
					rb.AddForce(Vector3.down * 30, ForceMode.Acceleration);
				}
			}

			if (slides)
			{
				// orthoVel is the horizontal direction 90 degrees from moveDir: a moveDir of
				// (0,0,1) gives an angle of π/2 and orthoVel (1,0,0).
				float cosAng = Mathf.Atan2(moveDir.x, moveDir.z) + Mathf.PI / 2;
				orthoVel = new Vector3(Mathf.Sin(cosAng), 0, Mathf.Cos(cosAng));

				if (grounded)
				{
					if (keepSpeed)
					{
						// A spring with gain 20 pulls velocity toward moveDir × moveSpeed, and
						// keepStraight damps the sideways component along orthoVel.
						rb.AddForce(((moveDir * moveSpeed) - rb.velocity) * 20, ForceMode.Acceleration);
					}
					if (keepStraight)
					{
						rb.AddForce(orthoVel * Vector3.Dot(orthoVel, rb.velocity.normalized) * -20, ForceMode.Acceleration);
					}
				}
				else if (flatVel.sqrMagnitude > 5)
				{
					// While airborne and faster than √5, the heading follows the actual flight, so
					// the item keeps sliding that way after landing.
					moveDir = flatVel.normalized;
				}
			}
		}

		if (resetWhenOutOfLevel)
		{
			if (RespawnBoundsManager.PointIsInLevelBounds(transform.position) == 2)
			{
				Deactivate();
			}
		}
	}
	
	public virtual void CollideAction(ItemCollideType colType) {}
	public virtual void CollideAction(Kart hitKart)
	{
		// The launcher is only credited for hitting another kart, never itself.
		if (hitKart != launcher)
		{
			launcher.HitSuccess();
		}
	}

	public enum ItemCollideType
	{
		Wall,
		Item,
	}

	public virtual void OnCollisionEnter(Collision col)
	{
		foreach (ContactPoint contact in col.contacts)
		{
			// Only the first wall or item contact is handled. A wall bounce reflects the relative
			// velocity, and zeroing the ignore timer lets the rebound hit the launcher.
			if (contact.otherCollider.gameObject.layer == LayerMask.NameToLayer("Walls"))
			{	
				launcherIgnoreTime = 0;
				moveDir = Vector3.ProjectOnPlane(Vector3.Reflect(moveDir, contact.normal), Vector3.up).normalized;
				rb.velocity = Vector3.Reflect(-col.relativeVelocity, contact.normal) * wallBounceForce;
				if (grounded)
				{
					rb.velocity = Vector3.ProjectOnPlane(rb.velocity, groundNormal);
				}
				CollideAction(ItemCollideType.Wall);
				break;
			}
			if (contact.otherCollider.gameObject.layer == LayerMask.NameToLayer("Items"))
			{
				CollideAction(ItemCollideType.Item);
				break;
			}
		}
	}

	void OnCollisionStay(Collision col)
	{
		if (bounceForce > 0)
		{
			foreach (ContactPoint contact in col.contacts)
			{
				// This tests whether the contact's layer bit is set in groundMask.
				if ((groundMask.value & (1 << contact.otherCollider.gameObject.layer)) == (1 << contact.otherCollider.gameObject.layer))
				{
					// The bounce scales with the contact's steepness: a flat contact (dot 1) gives
					// 1×, a dot of 0.95 gives 1.95×, and steeper contacts cap at 2×. The push
					// follows the stored groundNormal.
					rb.AddForce(groundNormal * bounceForce * Mathf.Min(2, 20 - 19 * Mathf.Clamp01(Vector3.Dot(contact.normal, Vector3.up))), ForceMode.VelocityChange);
					GroundBounce();
					break;
				}
			}
		}
	}

	public virtual void GroundBounce()
	{

	}

	public virtual void OnTriggerEnter(Collider trig)
	{
		if (trig.gameObject.layer == LayerMask.NameToLayer("Kart Item Trigger"))
		{
			CollideAction(trig.transform.root.GetComponent<Kart>());
		}
	}

	protected void ClearTrail()
	{
		if (trail)
		{
			StartCoroutine("TrailClearer");
		}
	}

	IEnumerator TrailClearer()
	{
		// Zeroing the trail time for one frame drops old points, and the original length is
		// restored afterward.
		var trailTime = trail.time;
		trail.time = 0;
		yield return null;
		trail.time = trailTime;
	}
}
