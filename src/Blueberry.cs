/*
 * Makes a tumbling thrown item that counts wall bounces and disappears after too many, or on
 * touching another item or a kart, leaving a detached leftover effect behind.
 */
using UnityEngine;

public class Blueberry : Item
{
    int wallHits = 0;
    public int maxWallHits;
    int colTime = 0;
    AudioSource bounceSnd;
    Leftover leftover;

    public override void Awake()
    {
        base.Awake();

        bounceSnd = GetComponent<AudioSource>();
        leftover = GetComponentInChildren<Leftover>();
        // Detached so the leftover can still play where the berry was after this object is
        // deactivated.
        leftover.transform.parent = null;
    }

    public override void Activate(ItemLaunchProperties props)
    {
        base.Activate(props);

        transform.rotation = Random.rotation;

        wallHits = 0;
        colTime = 0;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // Fixed steps left before another wall contact may count, so a contact lasting several
        // steps counts once.
        colTime = Mathf.Max(0, colTime - 1);

        transform.Rotate(orthoVel * 10, Space.World);

        // Strictly greater: with maxWallHits 3, the fourth counted hit deactivates it on the next
        // fixed step.
        if (wallHits > maxWallHits)
        {
            Deactivate();
        }
    }

    public override void CollideAction(ItemCollideType colType)
    {
        switch (colType)
        {
            case ItemCollideType.Wall:
                if (colTime == 0)
                {
                    wallHits++;
                    colTime = 5;
                    bounceSnd.Play();
                    bounceSnd.pitch = Random.Range(0.9f, 1.1f);
                }

                break;
            case ItemCollideType.Item:
                Deactivate();
                break;
        }
    }

    public override void CollideAction(Kart hitKart)
    {
        base.CollideAction(hitKart);

        hitKart.SpinOut(0, 1);

        Deactivate();
    }

    public override void GroundBounce()
    {
        base.GroundBounce();

        if (bounceSnd.isActiveAndEnabled)
        {
            bounceSnd.Play();
            bounceSnd.pitch = Random.Range(0.9f, 1.1f);
        }
    }

    public override void Deactivate()
    {
        // The leftover starts at the current spot before base deactivation runs.
        leftover.Play(transform.position, 0, 0);
        base.Deactivate();
    }
}
