/*
 * Checks the boost rules: the start boost paid from the charge held when the countdown ends, and,
 * inside a loaded race, how drift charge turns into boosts. The drift tests call Race, then Drift,
 * then ChargeTo and PressBoost in that order; all of them share the kart field.
 */
using UnityEngine;
using Xunit;

public class KartRulesTests : Rules
{
	/// <summary>
	/// The kart waits to start with boostTime preset as its charge, and StartRace then decides the
	/// start boost from that charge.
	/// </summary>
	static Kart Starter(float charge)
	{
		Kart kart = BareKart();
		kart.rb = kart.gameObject.AddComponent<Rigidbody>();
		kart.forwardDir = Vector3.forward;
		kart.waitingToStart = true;
		kart.boostTime = charge;
		kart.StartRace();
		return kart;
	}

	[Fact]
	public void StartBoostNeedsHalfAChargeAndPaysTwiceIt()
	{
		// A charge of 0.4 is below half and gets nothing; 0.8 pays 2 × 0.8 = 1.6 boostForce and a
		// forward speed of 10.
		Kart early = Starter(0.4f), ready = Starter(0.8f);
		Host.Run(0.05f);
		Assert.Equal(0, early.boostForce);
		Assert.Equal(1.6f, ready.boostForce, 4);
		Assert.Equal(10, ready.rb.velocity.z, 4);
		Assert.False(early.waitingToStart || ready.waitingToStart);
	}

	/// <summary>
	/// The player's kart in the current race, set by Race and read by the drift helpers.
	/// </summary>
	Kart kart;

	// The race, with the player's kart moved during the countdown to the east end of the north
	// straight, heading west, where nothing is in the way.
	void Race()
	{
		Start();
		Application.LoadLevel(2);
		Host.Run(1);
		kart = GlobalControl.playerKart;
		kart.transform.position = new Vector3(24, 0.5f, 15.5f);
		kart.rotator.localPosition = Vector3.zero;
		kart.rotator.rotation = Quaternion.LookRotation(Vector3.left);
		// Together with the first second, 2.1 s more takes the race past the countdown, which the
		// assert confirms.
		Host.Run(2.1f);
		Assert.False(kart.waitingToStart);
	}

	// Jumps into a drift to the right, then counter-steers to keep the turn wide.
	void Drift()
	{
		Do("hold UpArrow", "wait 0.6", "hold RightArrow", "hold Space", "wait 0.2", "release RightArrow", "hold LeftArrow");
		Assert.Equal(1, kart.driftDir);
	}

	void ChargeTo(float charge)
	{
		// Capped at 120 steps, so a charge that never arrives stops the loop and the caller's
		// asserts fail instead of hanging.
		for (int i = 0; i < 120 && kart.boostTime < charge; i++) Host.Step();
	}

	// The boost that pressing boost adds, and the charge it was pressed at.
	float PressBoost(out float charge)
	{
		Host.SetKey(KeyCode.LeftControl, true);
		Host.Step();
		// The charge is read on the frame the key goes down, before the press can use it up.
		charge = kart.boostTime;
		float before = kart.boostForce;
		Host.SetKey(KeyCode.LeftControl, false);
		Host.Step();
		return kart.boostForce - before;
	}

	[Fact]
	public void DriftBoostsGrowWithTheirPlaceInTheChainUpToMaxBoosts()
	{
		Race();
		kart.maxBoosts = 2;
		Drift();
		ChargeTo(0.5f);
		float boost = PressBoost(out float charge);
		// In a chain of two, the first boost pays its charge and the second pays twice its charge,
		// so equal charges of 0.5 give 0.5, then 1.0.
		Assert.Equal(charge, boost, 0.05f);
		ChargeTo(0.5f);
		boost = PressBoost(out charge);
		Assert.Equal(2 * charge, boost, 0.05f);
		// Once maxBoosts has been reached, the drift goes on but its charge stays at 0.
		Host.Run(0.2f);
		Assert.True(kart.drifting);
		Assert.Equal(0, kart.boostTime);
	}

	[Fact]
	public void EarlyBoostPressWastesTheChargeUntilTheDriftEnds()
	{
		Race();
		Drift();
		ChargeTo(0.3f);
		// Pressing at 0.3, below half a charge, adds nothing and wastes the drift's charge.
		Assert.Equal(0, PressBoost(out _));
		Host.Run(0.3f);
		Assert.True(kart.drifting);
		Assert.Equal(0, kart.boostTime);
		// Only releasing Space and pressing it again starts a new drift that charges.
		Do("release Space", "wait 0.1", "hold Space", "wait 0.4");
		Assert.True(kart.boostTime > 0);
	}

	[Fact]
	public void SpinOutEndsTheDriftAndItsCharge()
	{
		Race();
		Drift();
		ChargeTo(0.3f);
		kart.SpinOut(0, 1);
		Host.Run(0.2f);
		Assert.True(kart.spinningOut);
		Assert.False(kart.drifting);
		Assert.Equal(0, kart.boostTime);
	}

	[Fact]
	public void HoldingPastFullChargeWastesIt()
	{
		Race();
		Drift();
		ChargeTo(0.9f);
		// Held past 0.9, the charge drops to 0, so a later press adds nothing.
		Host.Run(0.2f);
		Assert.True(kart.drifting);
		Assert.Equal(0, kart.boostTime);
		Assert.Equal(0, PressBoost(out _));
	}
}
