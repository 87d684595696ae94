/*
 * Makes a thrown item that slides along the ground and turns to face its motion, with a slide
 * sound and particles that run only while it moves fast enough. It disappears on touching another
 * item or a kart, spinning the kart out, and leaves a detached leftover effect.
 */
using UnityEngine;

public class Butter : Item
{
    AudioSource slideSnd;
    public AudioSource hitSnd;
    Leftover leftover;

    public ParticleSystem slideParticles;

    public override void Awake()
    {
        base.Awake();

        slideSnd = GetComponent<AudioSource>();
        leftover = GetComponentInChildren<Leftover>();
        // Detached so the leftover can play after this object is deactivated.
        leftover.transform.parent = null;
    }

    public override void Activate(ItemLaunchProperties props)
    {
        base.Activate(props);

        transform.rotation = Quaternion.LookRotation(props.launchRotation * Vector3.forward * actualLaunchDir, Vector3.up);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // Squared-speed threshold: above about 2.24 units per second it slides and turns 10% per
        // fixed step toward its velocity. That velocity is projected onto the ground when grounded
        // and flattened otherwise.
        if (rb.velocity.sqrMagnitude > 5)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, grounded ? Quaternion.LookRotation(Vector3.ProjectOnPlane(rb.velocity, groundNormal).normalized, groundNormal) : Quaternion.LookRotation(flatVel.normalized, Vector3.up), 0.1f);

            if (!slideSnd.isPlaying)
            {
                slideSnd.Play();
            }
            if (!slideParticles.isPlaying)
            {
                slideParticles.Play();
            }
        }
        else
        {
            if (slideSnd.isPlaying)
            {
                slideSnd.Stop();
            }
            if (slideParticles.isPlaying)
            {
                slideParticles.Stop();
            }
        }

        if (slideSnd.isPlaying)
        {
            // Volume follows horizontal speed, so 25 gives 0.5 and 50 or more gives 1. Pitch then
            // spans 0.5 to 1.3.
            slideSnd.volume = Mathf.Clamp01(flatVel.magnitude * 0.02f);
            slideSnd.pitch = 0.5f + slideSnd.volume * 0.8f;
        }
    }

    public override void CollideAction(ItemCollideType colType)
    {
        if (colType == ItemCollideType.Item)
        {
            Deactivate();
        }
        else if (colType == ItemCollideType.Wall)
        {
            hitSnd.Play();
        }
    }

    public override void CollideAction(Kart hitKart)
    {
        base.CollideAction(hitKart);

        hitKart.SpinOut(0, 2);

        Deactivate();
    }

    public override void Deactivate()
    {
        slideSnd.Stop();
        leftover.Play(transform.position, 0, 0);
        base.Deactivate();
    }
}
