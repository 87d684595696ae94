/*
 * Checks item rules on objects made by the Rules helpers instead of a loaded race: the order in
 * which an ItemPool reuses its instances, the speed a sliding item takes from its launch, a shield
 * absorbing a spin-out, when a charged held item runs out, and how a FortuneCookie hands out items
 * and comes back. Time moves forward with Host.Step or Host.Run.
 */
using UnityEngine;
using Xunit;

public class ItemRulesTests : Rules
{
	[Fact]
	public void FullPoolRelaunchesItsOldestItemAfterAnyFreeOne()
	{
		ItemPool pool = Pool(Prefab<Item>(false), 2).pools[0];
		ItemLaunchProperties props = Props(BareKart());
		// The pool holds two instances, so from the third activation on, one of them must be
		// reused.
		GameObject first = pool.ActivateItem(props), second = pool.ActivateItem(props);
		Assert.NotSame(first, second);
		// With both instances active, the third activation reuses first, the oldest, and the next
		// ones keep alternating between second and first.
		Assert.Same(first, pool.ActivateItem(props));
		Assert.Same(second, pool.ActivateItem(props));
		Assert.Same(first, pool.ActivateItem(props));
		// Freeing second makes it the next one taken, ahead of relaunching an instance that is
		// still active.
		pool.DeactivateItem(second.GetComponent<Item>().instanceIndex);
		Assert.Same(second, pool.ActivateItem(props));
	}

	[Fact]
	public void SlidingItemTakesEachLaunchsSpeedButNoLessThanItsOwn()
	{
		Item preset = Prefab<Item>(true).GetComponent<Item>();
		preset.slides = true;
		preset.moveSpeed = 15;
		preset.throwForce = 1;
		ItemPool pool = Pool(preset.gameObject, 1).pools[0];
		ItemLaunchProperties fast = Props(BareKart());
		// A launch speed of 100 is above the item's own 15, so the instance takes 100.
		fast.launchSpeed = 100;
		fast.kartVel = Vector3.forward;
		Item item = pool.ActivateItem(fast).GetComponent<Item>();
		Assert.Equal(100, item.moveSpeed);
		pool.DeactivateItem(item.instanceIndex);
		// The next launch, with Props' own speed, reads 15 again, which shows the reused instance
		// did not keep the earlier 100.
		Assert.Equal(15, pool.ActivateItem(Props(BareKart())).GetComponent<Item>().moveSpeed);
	}

	[Fact]
	public void ShieldTakesTheHitAndGoesBackToItsPool()
	{
		Kart kart = BareKart();
		kart.doughBits = 5;
		// Activating a shield from the pool registers it as kart.shield.
		GameObject shield = Pool(Prefab<Shield>(true), 1).pools[0].ActivateItem(Props(kart));
		Assert.Same(shield.GetComponent<Shield>(), kart.shield);
		// The shield absorbs the hit: no spin, no dough lost, the shield reference is cleared and
		// its object is deactivated.
		kart.SpinOut(0, 2);
		Assert.False(kart.spinningOut);
		Assert.Equal(5, kart.doughBits);
		Assert.Null(kart.shield);
		Assert.False(shield.activeSelf);
	}

	[Fact]
	public void SpinOutIsIgnoredDuringABurnOrASpinAndOtherwiseCostsThreeDough()
	{
		Kart kart = BareKart();
		kart.doughBits = 5;
		// While burnTimer is running, the spin-out is ignored entirely.
		kart.burnTimer = 1;
		kart.SpinOut(0, 1);
		Assert.False(kart.spinningOut);
		Assert.Equal(5, kart.doughBits);
		kart.burnTimer = 0;
		kart.SpinOut(0, 1);
		Assert.True(kart.spinningOut);
		// An unshielded spin-out costs 3 dough, so 5 becomes 2.
		Assert.Equal(2, kart.doughBits);
		// A second hit during the spin costs nothing more.
		kart.SpinOut(0, 1);
		Assert.Equal(2, kart.doughBits);
	}

	[Fact]
	public void ChargedUsesHoldOnceTheFirstUseIsMade()
	{
		Kart kart = BareKart();
		kart.charged = true;
		kart.itemType = 0;
		GameObject thrown = Prefab<Item>(true);
		thrown.GetComponent<Item>().throwable = true;
		kart.im = Pool(thrown, 3);
		// The held item is given a child MeshRenderer, one normal use, three charged uses and the
		// kart that launches it.
		HeldItem held = Awoken<HeldItem>(h =>
		{
			new GameObject("Mesh").AddComponent<MeshRenderer>().transform.SetParent(h.transform);
			h.uses = 1;
			h.chargedUses = 3;
			h.launchKart = kart;
		});
		held.Activate();
		Host.Step();
		held.Use(Props(kart));
		// The first use was made while charged; clearing charged now must not cut the remaining
		// uses back to the normal count, so the item stays on.
		kart.charged = false;
		Host.Step();
		Assert.True(held.on);
		held.Use(Props(kart));
		held.Use(Props(kart));
		// Two more uses spend the three charged uses, and the item turns off, leaving the kart
		// with itemType -1.
		Host.Step();
		Assert.False(held.on);
		Assert.Equal(-1, kart.itemType);
	}

	static FortuneCookie Cookie()
	{
		return Awoken<FortuneCookie>(c =>
		{
			c.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			c.gameObject.AddComponent<ParticleSystem>();
			new GameObject("Cookie").AddComponent<MeshRenderer>().transform.SetParent(c.transform);
			// The spawn time of 1 s is what the respawn test measures against.
			c.spawnTime = 1;
		});
	}

	[Fact]
	public void CookieGivesAnItemOnlyToARacingKartHoldingNone()
	{
		FortuneCookie cookie = Cookie();
		Kart finished = BareKart(), holding = BareKart(), racing = BareKart();
		finished.finishedRace = true;
		holding.itemType = 2;
		cookie.GiveItem(finished);
		cookie.GiveItem(holding);
		cookie.GiveItem(racing);
		// A finished kart and a kart already holding an item keep itemCycleTime at -1; only the
		// racing kart starts the 2.63 s roll.
		Assert.Equal(-1, finished.itemCycleTime);
		Assert.Equal(-1, holding.itemCycleTime);
		Assert.Equal(2.63f, racing.itemCycleTime);
	}

	[Fact]
	public void BrokenCookieComesBackAfterItsSpawnTime()
	{
		FortuneCookie cookie = Cookie();
		Renderer look = cookie.transform.GetChild(0).GetComponent<MeshRenderer>();
		cookie.GiveItem(BareKart());
		Assert.True(cookie.GetComponent<ParticleSystem>().isPlaying);
		// At 0.9 s, still inside the 1 s spawn time, the mesh and the collider are both off; by
		// 1.1 s both are back.
		Host.Run(0.9f);
		Assert.False(look.enabled || cookie.GetComponent<Collider>().enabled);
		Host.Run(0.2f);
		Assert.True(look.enabled && cookie.GetComponent<Collider>().enabled);
	}
}
