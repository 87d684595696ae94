using System.Linq;
using UnityEngine;
using Xunit;

public class DrivingTests : Play
{
	Kart kart;

	// The player's kart set down at rest.
	void Place(Vector3 at, Vector3 heading)
	{
		kart.transform.position = at;
		kart.rotator.localPosition = Vector3.zero;
		kart.rotator.rotation = Quaternion.LookRotation(heading);
		kart.rb.velocity = Vector3.zero;
	}

	// Steps until the kart gets there, for at most 5 s.
	void Until(System.Func<bool> there)
	{
		for (int i = 0; i < 300 && !there(); i++) Host.Step();
	}

	static Bounds Box(string name) { return Object.FindObjectsOfType<BoxCollider>().First(c => c.name == name).bounds; }

	// The player's kart at GO, accelerating; if the others are held, their drivers are off and they stay
	// on the grid, out of its way.
	void Race(bool holdOthers = false)
	{
		StartRace();
		kart = GlobalControl.playerKart;
		foreach (Kart other in GlobalControl.allKarts.Where(k => holdOthers && k != kart))
		{
			other.GetComponent<KartInputAI>().enabled = false;
			other.SetAccel(0);
		}
		Do("wait 3.5", "hold UpArrow");
		Assert.False(kart.waitingToStart);
	}

	static bool OnTrack(Kart k) { return Find<TrackPath>().points.Any(p => Vector3.Distance(p.transform.position, k.transform.position) < 2); }

	[Fact]
	public void KartBurnsOutAcceleratesBrakesSteersAndMeetsWallMudAndBoostPad()
	{
		Race();
		Vector3 grid = kart.transform.position;
		// Both pedals at a standstill: a burnout, turning on the spot.
		Do("hold DownArrow", "hold LeftArrow", "wait 0.5");
		Assert.True(kart.burnout);
		Assert.True(kart.rotator.forward.z > 0.3f);
		Assert.True(Vector3.Distance(grid, kart.transform.position) < 0.5f);

		// Into the west wall at a slant: the kart slows hard and turns away from it.
		Bounds wall = Box("Wall West");
		Place(new Vector3(wall.max.x + 6, 0, wall.max.z - 5), new Vector3(-0.6f, 0, -1));
		Do("release DownArrow", "release LeftArrow");
		Until(() => kart.rotator.position.x < wall.max.x + 1);
		float speed = kart.velMag, heading = kart.rotator.forward.x;
		Do("wait 0.3");
		Assert.True(kart.velMag < speed / 2);
		Assert.True(kart.rotator.forward.x > heading + 0.1f);

		// A start from a standstill on the mud, then on the grid; braking into reverse; on over the boost pad; a turn left.
		Bounds mud = Find<GroundSurfaceInstance>().GetComponent<Collider>().bounds;
		Place(new Vector3(mud.max.x - 1.5f, mud.max.y, mud.max.z - 1.5f), Vector3.left);
		Do("wait 1.2");
		float onMud = kart.localVel.z;
		Place(grid, Vector3.right);
		Do("wait 1.2");
		speed = kart.localVel.z;
		Assert.True(onMud < speed / 2);
		Do("release UpArrow", "hold DownArrow", "wait 1");
		Assert.True(kart.localVel.z < speed * 0.4f);
		Do("wait 1.5");
		Assert.True(kart.localVel.z < -1);
		Bounds pad = Object.FindObjectsOfType<Collider>().First(c => c.CompareTag("Boost Pad")).bounds;
		Do("release DownArrow", "hold UpArrow");
		Until(() => kart.rotator.position.x > pad.min.x - 1.5f);
		speed = kart.localVel.z;
		Assert.Equal(0, kart.boostForce);
		Do("wait 0.2");
		Assert.True(kart.boostForce > 1.5f);
		Assert.True(kart.localVel.z > speed + 4);
		Do("hold LeftArrow", "wait 0.5");
		Assert.True(kart.rotator.forward.z > 0.3f);
	}

	[Fact]
	public void DoughPiecesUpToTenChargeTheKartAndAHitCostsThree()
	{
		Race(true);
		int picked = 0;
		// Along each row of the north straight from its east end, as the track runs.
		foreach (var row in Object.FindObjectsOfType<Dough>().GroupBy(d => d.transform.position.z))
		{
			float east = row.Max(d => d.transform.position.x), west = row.Min(d => d.transform.position.x);
			Place(new Vector3(east + 4, 0, row.Key), Vector3.left);
			Until(() => kart.rotator.position.x < west - 2);
			picked += row.Count();
			Assert.Equal(picked, kart.doughBits);
			Assert.Equal(picked == 10, kart.charged);
		}

		// A dough ball another kart dropped, lying ahead.
		Kart other = GlobalControl.allKarts[1];
		ItemManager im = Find<ItemManager>();
		im.pools[System.Array.FindIndex(im.items, i => i.usedItem.GetComponent<DoughBall>())].ActivateItem(new ItemLaunchProperties
			{ theKart = other, launchCol = other.itemCol, launchDir = -1, launchRotation = Quaternion.identity, launchPoint = kart.rotator.position + kart.rotator.forward * 5 });
		Do("wait 0.5");
		Assert.True(kart.spinningOut);
		Assert.Equal(7, kart.doughBits);
		Assert.False(kart.charged);
	}

	[Fact]
	public void KartsInThePitOrOutOfBoundsComeBackOnTheTrackThePlayerUnderAFade()
	{
		Race(true);
		Loader loader = Find<Loader>();
		// From the north straight's centre line through the gap in the wall, off the edge into the pit.
		float north = Find<TrackPath>().points.Max(p => p.transform.position.z);
		Place(new Vector3(Find<RespawnBounds>().transform.position.x, 0, north), Vector3.forward);
		Until(() => Loader.respawnWarning);
		Host.Step();
		Assert.Contains("Warning: Back to the track!", Do("look"));
		Until(() => kart.respawning);
		Assert.True(Loader.respawning);
		// The kart is moved back once the screen is dark, and the screen clears.
		Vector3 fell = kart.transform.position;
		float dark = 0;
		Until(() => { if (dark == 0 && kart.transform.position != fell) dark = loader.screen.alpha; return !Loader.respawning; });
		Assert.True(dark > 0.8f);
		Assert.Equal(0, loader.screen.alpha);
		Assert.True(OnTrack(kart));
		Do("wait 0.6");
		Assert.False(kart.respawning || Loader.respawnWarning);
		Assert.DoesNotContain("Back to the track!", Do("look"));

		// A computer kart out of the level's bounds comes back without a fade.
		Kart other = GlobalControl.allKarts[1];
		other.transform.position = RespawnBoundsManager.levelBoundsStatic.max + Vector3.one;
		Until(() => other.respawning);
		Do("wait 0.2");
		Assert.False(other.respawning || Loader.respawning);
		Assert.True(OnTrack(other));
	}
}
