/*
 * While on, each use is counted and sets the kart's burn timer, using the longer value if charged,
 * then adds boost and flame effects.
 */
using UnityEngine;

public class BurnerBoost : HeldItem
{
    public float burnTime;
    public float burnTimeCharged;

    public override void Use(ItemLaunchProperties props)
    {
        if (on)
        {
            startedUses = true;
            usedUses++;
            
            launchKart.burnTimer = props.theKart.charged ? burnTimeCharged : burnTime;

            launchKart.AddBoost(0, 20f);
            launchKart.effects.PlayBurnerFire();
        }
    }
}
