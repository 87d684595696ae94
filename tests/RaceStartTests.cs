/*
 * Drives whole races through scripted input and checks the start sequence and the pause menu. The
 * first test starts a race, expects eight karts with one human on preset 2, and reads the
 * countdown a second at a time. It holds the accelerator through the last second and expects every
 * kart released at GO with a start boost above 0.5. The second test pauses mid-race, resumes,
 * restarts into level 2 and then leaves to the main menu in level 1.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RaceStartTests : Play
{
	[Fact]
	public void EightKartsCountDownAndAStartBoostPaysAcceleratingInTime()
	{
		StartRace(1, 2);
		Kart[] karts = Object.FindObjectsOfType<Kart>();
		Assert.Equal(8, karts.Length);
		Kart player = GlobalControl.playerKart;
		Assert.Same(PersistentManager.kartPresetsStatic[2], player.preset);
		Assert.Single(karts, k => !k.isAi);
		Assert.All(karts, k => Assert.True(k.waitingToStart));

		Text countdown = Find<Hud>().countdownText;
		// Starting half a second in puts each later one-second wait at 0.5, 1.5 and 2.5 s, between
		// the changes of the digit.
		Do("wait 0.5");
		Assert.Equal("3", countdown.text);
		Do("wait 1");
		Assert.Equal("2", countdown.text);
		Do("wait 1");
		Assert.Equal("1", countdown.text);
		Assert.True(player.waitingToStart);
		// Held 0.7 s before GO: the charge is past half and not yet full, which would waste it.
		Do("hold UpArrow", "wait 1");
		Assert.Equal("GO!", countdown.text);
		Assert.True(PersistentManager.raceStarted);
		Assert.All(karts, k => Assert.False(k.waitingToStart));
		Assert.True(player.boostForce > 0.5f);
	}
}

public class PauseTests : Play
{
	[Fact]
	public void ThePauseKeyStopsTimeAndThePauseMenuResumesRestartsOrLeaves()
	{
		StartRace();
		// Four seconds clear the countdown, so the kart is already moving when P pauses it.
		Do("wait 4", "hold UpArrow", "wait 1", "tap P", "wait 0.3");
		Assert.True(PersistentManager.paused);
		Assert.Equal(0, Time.timeScale);
		Assert.Contains("Panel Pause", Do("look"));
		Vector3 at = GlobalControl.playerKart.transform.position;
		Do("wait 1");
		// With time scale 0 the kart does not move across a whole second of waiting.
		Assert.Equal(at, GlobalControl.playerKart.transform.position);

		Do("click Resume", "wait 0.3");
		Assert.False(PersistentManager.paused);
		Assert.NotEqual(at, GlobalControl.playerKart.transform.position);

		Kart before = GlobalControl.playerKart;
		Do("tap P", "wait 0.3", "click Restart", "wait 1");
		// Restart reloads level 2 with a new player kart and a race not yet started.
		Assert.Equal(2, Application.loadedLevel);
		Assert.NotSame(before, GlobalControl.playerKart);
		Assert.False(PersistentManager.raceStarted);

		Do("wait 4", "tap P", "wait 0.3", "click Main Menu", "wait 1");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("Panel Main", Do("look"));
	}
}
