/*
 * Copies this frame's InputMaster axes and buttons into the targets, then base.Update sends them
 * to the Kart.
 */
using UnityEngine;

public class KartInputPlayer : KartInput {
	public override void Update () {
		targetAccel = InputMaster.accelInput;
		targetBrake = InputMaster.brakeInput;
		targetSteer = InputMaster.steerInput;
		targetVertical = InputMaster.itemAimInput;

		drifting = InputMaster.driftButton;

		if(InputMaster.boostButtonDown) PressBoost();
		if(InputMaster.itemButtonDown) PressItem();

		base.Update();
	}
}
