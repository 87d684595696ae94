/*
 * The first Activate parents a kinematic shield at localOffset on the kart, turns its collider off
 * and registers it as the kart's shield. The second Activate places it at the same offset,
 * unparents it and lets it fly as a physical projectile, clearing the kart's shield. Only a
 * launched shield reacts to collisions and triggers, and any collision ends it.
 */
using UnityEngine;

public class Shield : Item
{
	bool used;
	bool launched;
	public Vector3 localOffset;

	public override void Activate(ItemLaunchProperties props)
	{
		// base.Activate sets the velocity first, which matters only for the launched case.
		base.Activate(props);
		if (used)
		{
			launched = true;
			rb.isKinematic = false;
			transform.parent = props.trans;
			transform.localPosition = localOffset;
			transform.localRotation = Quaternion.LookRotation(Vector3.up, Vector3.right);
			transform.parent = null;
			props.theKart.shield = null;
		}
		else
		{
			used = true;
			rb.isKinematic = true;
			transform.parent = props.trans;
			transform.localPosition = localOffset;
			transform.localRotation = Quaternion.LookRotation(Vector3.up, Vector3.right);
			props.theKart.shield = this;
		}

		col.enabled = launched;
	}

	public override void Deactivate()
	{
		// Resetting the flags makes the next pooled activation start as a held shield.
		used = false;
		launched = false;
		transform.parent = null;
		base.Deactivate();
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		if (launched)
		{
			// A launched shield turns toward its velocity tilted upward by one unit.
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(rb.velocity.normalized + Vector3.up, Vector3.ProjectOnPlane(transform.up, Vector3.up)), 0.1f);
		}
	}

	public override void OnCollisionEnter(Collision col)
	{
		if (launched)
		{
			base.OnCollisionEnter(col);
			// The base wall and item handling runs before deactivation.
			Deactivate();
		}
	}

	public override void OnTriggerEnter(Collider trig)
	{
		if (launched)
		{
			base.OnTriggerEnter(trig);
		}
	}

	public override void CollideAction(ItemCollideType colType)
	{
		if (colType == ItemCollideType.Item)
		{
			Deactivate();
		}
	}

	public override void CollideAction(Kart hitKart)
	{
		base.CollideAction(hitKart);
		hitKart.SpinOut(0, 2);
		Deactivate();
	}
}
