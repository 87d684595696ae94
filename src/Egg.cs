/*
 * Egg rolls as a whole egg spinning about its local forward axis, counting wall hits with a
 * five-step cooldown. Once the hit count exceeds maxWallHits, or the egg strikes another item, it
 * switches to a yolk. The yolk flies aligned with its velocity until it lands, then sticks flat to
 * the ground. Hitting a kart spins the kart out, plays the leftover at the egg's position and
 * deactivates the egg.
 */
using UnityEngine;

public class Egg : Item
{
	private Transform yolk;
	private MeshRenderer yolkFly;
	private MeshRenderer yolkGround;
	float rotSpeed;
	int wallHits = 0;
	public int maxWallHits;
	int colTime = 0;
	bool yolkOut;
	bool flyingYolk;
	bool yolkGrounded;
	AudioSource rollSnd;
	public RandomSnd hitSnd;
	Leftover leftover;

	public override void Awake()
	{
		base.Awake();
		yolk = transform.GetChild(0);
		yolkFly = yolk.GetComponent<MeshRenderer>();
		yolkGround = yolk.GetChild(0).GetComponent<MeshRenderer>();
		rollSnd = GetComponent<AudioSource>();
		leftover = GetComponentInChildren<Leftover>();
		// Detaching the leftover lets it stay where it was played instead of following the egg
		// around.
		leftover.transform.parent = null;
	}

	public override void Activate(ItemLaunchProperties props)
	{
		// This undoes the kinematic freeze that a grounded yolk leaves behind, and it has to run
		// before base.Activate sets the body's velocity.
		rb.isKinematic = false;
		base.Activate(props);
		yolkOut = false;
		flyingYolk = false;
		yolkGrounded = false;
		rend.enabled = true;
		yolk.gameObject.SetActive(false);
		transform.rotation = Quaternion.LookRotation(Vector3.up, Vector3.forward);
		// The egg spins at 10 degrees per fixed step, clockwise or anticlockwise at random.
		rotSpeed = 10 * Mathf.Sign(Random.value - 0.5f);
		wallHits = 0;
		colTime = 0;
		rollSnd.Play();
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		if (wallHits > maxWallHits && !yolkOut)
		{
			LeaveYolk();
		}

		if (yolkOut)	//Level 2, unrolling
		{
			colTime = 0;
			// yolkGrounded is only cleared in Activate, so once the yolk lands it never flies
			// again during that launch.
			flyingYolk = !grounded && !yolkGrounded;
			if (flyingYolk)
			{
				transform.rotation = Quaternion.LookRotation(rb.velocity.normalized, Vector3.up);
				yolkFly.enabled = true;
				yolkGround.enabled = false;
			}
			else
			{
				yolkGrounded = true;
				rb.isKinematic = true;
				col.enabled = false;
				// With the body kinematic and its collider off, the yolk is pinned 0.2 above the
				// last ground hit and faces the surface normal.
				transform.position = groundPoint + Vector3.up * 0.2f;
				transform.rotation = Quaternion.LookRotation(groundNormal, transform.up);
				yolkGround.enabled = true;
				yolkFly.enabled = false;
			}

		}
		else  //Level 1, the whole egg
		{
			flyingYolk = false;
			// The wall-hit cooldown only counts down while the egg is whole, one per fixed step.
			colTime = Mathf.Max(0, colTime - 1);
			transform.Rotate(Vector3.forward * rotSpeed, Space.Self);
		}
	}

	public override void CollideAction(ItemCollideType colType)
	{
		switch (colType)
		{
			case ItemCollideType.Wall:
				// Because of the cooldown, repeated contacts within 5 steps count as one hit. With
				// maxWallHits 2, the third counted hit makes wallHits 3, and the next FixedUpdate
				// releases the yolk.
				if (colTime == 0)
				{
					wallHits++;
					colTime = 5;
					hitSnd.Play(1f);
				}
				break;
			case ItemCollideType.Item:
				LeaveYolk();
				break;
		}
	}

	public override void CollideAction(Kart hitKart)
	{
		base.CollideAction(hitKart);
		hitKart.SpinOut(0, 2);
		// The leftover arguments depend on whether the kart hit a whole egg or a flying yolk.
		leftover.Play(transform.position, yolkOut ? 1 : 0, yolkOut ? 1 : -1);
		Deactivate();
	}

	public void LeaveYolk()
	{
		yolkOut = true;
		yolk.gameObject.SetActive(true);
		rend.enabled = false;
		rollSnd.Stop();
		leftover.Play(transform.position, 0, 0);
	}

	public override void Deactivate()
	{
		rollSnd.Stop();
		base.Deactivate();
	}
}
