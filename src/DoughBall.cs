/*
 * Thrown item that brakes its horizontal motion while grounded and grows by 2 on each axis
 * whenever another item touches it. It spins out any kart it hits, then deactivates.
 */
using UnityEngine;

public class DoughBall : Item
{
    public override void Activate(ItemLaunchProperties props)
    {
        base.Activate(props);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (grounded)
        {
            rb.AddForce(-flatVel, ForceMode.Acceleration);
        }
    }

    public override void CollideAction(ItemCollideType colType)
    {
        if (colType == ItemCollideType.Item)
        {
            transform.localScale += Vector3.one * 2;
        }
    }

    public override void CollideAction(Kart hitKart)
    {
        base.CollideAction(hitKart);

        hitKart.SpinOut(0, 2);

        Deactivate();
    }
}
