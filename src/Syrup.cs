/*
 * Models a syrup item that lands, tilts to the ground and brakes until it freezes as kinematic. A
 * kart hit spins that kart out and removes the syrup, an item hit only removes it, and a wall hit
 * plays a sound.
 */
using UnityEngine;

public class Syrup : Item
{
    bool wasGrounded = false;

    AudioSource hitSnd;
    Leftover leftover;

    public override void Awake() {
        base.Awake();

        hitSnd = GetComponent<AudioSource>();
        leftover = GetComponentInChildren<Leftover>();
        // Detaches the leftover so it no longer follows this item's transform.
        leftover.transform.parent = null;
    }

    public override void Activate(ItemLaunchProperties props) {
        rb.isKinematic = false;

        base.Activate(props);

        transform.rotation = Quaternion.LookRotation(props.launchRotation * Vector3.forward * actualLaunchDir, props.launchRotation * Vector3.up);
    }

    public override void FixedUpdate() {
        // Captures the previous step's grounded flag before base.FixedUpdate updates it, so the
        // landing sound plays only on the first grounded step.
        wasGrounded = grounded;

        base.FixedUpdate();

        if (grounded) {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, groundNormal), groundNormal), 0.2f);
            // Braking waits until the launcher ignore time runs out, or only until it drops below
            // 40 when the launch direction is negative.
            if (launcherIgnoreTime <= 0 || actualLaunchDir < 0 && launcherIgnoreTime < 40) {
                rb.AddForce(new Vector3(-flatVel.x, 0, -flatVel.z) * 20f, ForceMode.Acceleration);
                // A squared speed under 5 is about 2.2 units per second.
                if (rb.velocity.sqrMagnitude < 5f) {
                    rb.isKinematic = true;
                }
            }
            if (!wasGrounded && launcherIgnoreTime < 45) {
                hitSnd.Play();
                hitSnd.pitch = Random.Range(0.9f, 1.1f);
            }
        }
    }

    public override void CollideAction(Item.ItemCollideType colType) {
        switch (colType) {
            case ItemCollideType.Item:
                Deactivate();
                break;
            case ItemCollideType.Wall:
                hitSnd.Play();
                hitSnd.pitch = Random.Range(0.9f, 1.1f);
                break;
        }
    }

    public override void CollideAction(Kart hitKart) {
        base.CollideAction(hitKart);

        hitKart.SpinOut(0, 2);

        Deactivate();
    }

    public override void Deactivate() {
        // Plays the leftover effect where the syrup stopped, before the base removal.
        leftover.Play(transform.position, 0, -1);

        base.Deactivate();
    }
}
