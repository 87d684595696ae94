using System.Linq;
using UnityEngine;
using Xunit;

public class ItemAndAiTests : Play
{
	/// <summary>Sets the kart down at a spot, at rest, as RespawnRoutine does.</summary>
	static void Place(Kart kart, Vector3 at, Vector3 facing)
	{
		kart.transform.position = new Vector3(at.x, 0.5f, at.z);
		kart.rotator.localPosition = Vector3.zero;
		kart.rotator.rotation = Quaternion.LookRotation(facing);
		kart.rb.velocity = Vector3.zero;
	}

	static Transform Point(int index) { return Find<GlobalControl>().track.points[index].transform; }

	[Fact]
	public void CookieRollsAnItemByPlaceAndEachOfTheNineIsUsed()
	{
		StartRace();
		Do("wait 4");
		Kart kart = GlobalControl.playerKart;
		// Through a cookie of the east bend, northwards.
		FortuneCookie cookie = Object.FindObjectsOfType<FortuneCookie>().First(c => c.transform.position.x > 0);
		Place(kart, cookie.transform.position + Vector3.back * 5, Vector3.forward);
		Do("hold UpArrow", "wait 1.5", "release UpArrow");
		Assert.True(kart.itemCycleTime > 0);
		Do("wait 2.6");
		Assert.True(kart.heldItems[kart.itemType].on);
		Assert.True(GlobalControl.gotItem);

		// The leader never rolls salt or a burner; the last kart often gets a burner.
		int[] Rolls(int place) => Enumerable.Range(0, 40).Select(i => { kart.racePosition = place; kart.GetItem(); return kart.itemType; }).ToArray();
		int[] first = Rolls(0);
		Assert.DoesNotContain(4, first);
		Assert.DoesNotContain(8, first);
		Assert.Contains(8, Rolls(7));

		// Each item in turn, used on the north straight: thrown out, the shield held, the mug and burner boosting.
		Place(kart, Point(5).position, Point(5).forward);
		for (int i = 0; i < 9; i++)
		{
			kart.itemType = i;
			kart.heldItems[i].Activate();
			Do("wait 0.1", "tap LeftShift");
			Assert.True(i == 7 ? kart.boostForce > 1 : i == 8 ? kart.burnTimer > 0 : kart.im.pools[i].instances.Any(g => g.activeSelf));
			if (i == 6) Assert.NotNull(kart.shield);
		}
	}

	[Fact]
	public void HitsSpinKartsOutAShieldTakesOneAndChargedSaltLeavesPepper()
	{
		StartRace();
		Do("wait 4");
		Kart kart = GlobalControl.playerKart, target = GlobalControl.allKarts[2];
		// The player's kart set 4 m behind the target at its speed, throwing forward.
		void Throw(int item)
		{
			kart.itemType = item;
			kart.heldItems[item].Activate();
			Place(kart, target.rotator.position - target.forwardDir * 4, target.forwardDir);
			kart.rb.velocity = target.rb.velocity;
			Do("wait 0.05", "tap LeftShift", "wait 0.5");
		}
		target.itemType = 6;
		target.heldItems[6].Activate();
		target.PressItem();
		Do("wait 0.05");
		Assert.NotNull(target.shield);
		Throw(0);
		Assert.Null(target.shield);
		Assert.False(target.spinningOut);
		Throw(0);
		Assert.True(target.spinningOut);
		kart.doughBits = 10;
		Throw(4);
		Assert.True(target.pepperStunTime > 0);
	}

	[Fact]
	public void AiKartsFollowTheTrackDriftBoostUseItemsAndBackOutWhenStuck()
	{
		StartRace();
		Do("wait 4");
		Kart[] ai = GlobalControl.allKarts.Where(k => k.isAi).ToArray();
		bool drifted = false, boosted = false;
		for (int i = 0; i < 1800 && !ai.Any(k => k.finishedRace); i++)
		{
			float[] force = ai.Select(k => k.boostForce).ToArray();
			Host.Step();
			drifted |= ai.Any(k => k.driftDir != 0);
			// A first drift boost adds its charge, 0.5 to 1, at once; the pad adds 2, a mug 1.5, a landing less.
			boosted |= ai.Where((k, j) => k.drifting && k.boostForce - force[j] > 0.4f && k.boostForce - force[j] < 1).Any();
		}
		Assert.Contains(ai, k => k.finishedRace);
		Assert.All(ai, k => Assert.True(k.racePositionValue > 50));
		Assert.True(drifted && boosted);
		Assert.Contains(Object.FindObjectsOfType<HeldItem>(), h => h.launchKart.isAi && h.usedUses > 0);

		// Nose to the south wall, a kart stuck for 3 s backs out.
		Kart stuck = ai.First(k => !k.finishedRace);
		float wall = Object.FindObjectsOfType<Collider>().First(c => c.name == "Wall South").bounds.max.z;
		Place(stuck, new Vector3(20, 0, wall + 1.5f), Vector3.back);
		float slowest = 0;
		for (int i = 0; i < 300; i++, Host.Step()) slowest = Mathf.Min(slowest, stuck.localVel.z);
		Assert.True(slowest < -1);
	}

	[Fact]
	public void KartLooksAndSoundsFollowTheDriving()
	{
		StartRace();
		Kart kart = GlobalControl.playerKart;
		// From the north straight heading west, into the dark west bend and on into its wall.
		Place(kart, Point(5).position, Point(5).forward);
		Do("wait 4");
		KartAudio aud = kart.GetComponent<KartAudio>();
		KartEffects fx = kart.effects;
		KartHeadlights lights = kart.GetComponent<KartHeadlights>();
		Animator driver = kart.myChar.GetComponent<Animator>();
		float idle = aud.engineSnd.pitch;
		Do("hold UpArrow", "wait 0.6");
		Assert.True(aud.engineSnd.pitch > idle + 0.3f);
		Do("hold LeftArrow", "hold Space", "wait 0.3", "release LeftArrow", "hold RightArrow", "wait 0.5");
		Assert.Same(aud.jumpSnd.clips[0], aud.jumpSnd.src.lastOneShot);
		Assert.True(driver.GetBool("Jump"));
		Assert.NotEqual(0.5f, driver.GetFloat("Steer"));
		Assert.True(kart.driftDir != 0 && aud.tireScreechSnd.isPlaying && fx.exhaust[0].isPlaying);
		Do("tap LeftControl", "release Space", "release RightArrow", "wait 0.1");
		Assert.Same(aud.boostStartSnd.clips[0], aud.boostStartSnd.src.lastOneShot);
		Assert.True(aud.boostSnd.isPlaying && fx.fire.isPlaying && !aud.tireScreechSnd.isPlaying);
		Assert.Same(lights.headlightOffMat, lights.headlightMesh.sharedMaterial);

		for (int i = 0; i < 300 && !fx.sparks.isPlaying; i++) Host.Step();
		Assert.True(fx.sparks.isPlaying);
		Assert.Contains(aud.collisionSnd.src.lastOneShot, aud.collisionSnd.clips);
		Assert.True(Find<HeadlightBounds>().mainBounds.Contains(kart.rotator.position));
		Assert.Same(lights.headlightOnMat, lights.headlightMesh.sharedMaterial);
		Assert.True(lights.headlight.enabled);

		// The player's kart in full detail with shadows, the computer's low and without.
		KartLod own = kart.GetComponent<KartLod>(), other = GlobalControl.allKarts[1].GetComponent<KartLod>();
		Assert.Same(own.meshes[0].highPoly, own.meshes[0].theFilter.sharedMesh);
		Assert.True(own.shadow0.activeSelf && own.shadow1.activeSelf);
		Assert.Same(other.meshes[0].lowPoly, other.meshes[0].theFilter.sharedMesh);
		Assert.False(other.shadow0.activeSelf || other.shadow1.activeSelf);
	}
}
