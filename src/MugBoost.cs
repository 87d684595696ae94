/*
 * Each Use while the item is on counts one use and boosts the kart instead of launching anything,
 * so HeldItem's charge and use limits still decide when it disappears.
 */
using UnityEngine;

public class MugBoost : HeldItem
{
	public float boostForce;

	public override void Use (ItemLaunchProperties props)
	{
		if (on)
		{
			startedUses = true;
			usedUses++;
			launchKart.AddBoost(boostForce, boostForce * 3);	//3 times as long
		}
	}
}
