using System.Linq;
using UnityEngine;
using Xunit;

public class RaceFlowTests : Play
{
	Kart player;

	// A race whose player's kart the game's AI drives, as it does after the finish; alone, the other
	// karts are taken off the track.
	void AutoRace(int laps, bool alone = false)
	{
		StartRace(laps);
		Autopilot(alone);
	}

	void Autopilot(bool alone)
	{
		player = GlobalControl.playerKart;
		player.GetComponent<KartInputPlayer>().enabled = false;
		player.GetComponent<KartInputAI>().enabled = true;
		if (alone) foreach (Kart k in GlobalControl.allKarts.Where(k => k != player)) k.gameObject.SetActive(false);
	}

	void RunUntil(System.Func<bool> done, float seconds = 40)
	{
		for (float t = 0; t < seconds && !done(); t += Time.deltaTime) Host.Step();
		Assert.True(done());
	}

	[Fact]
	public void LapsCountAtTheLinePlacesFollowProgressAndThePlayersFinishEndsTheRace()
	{
		AutoRace(2);
		// The lap counts at the line once the kart has gone round.
		RunUntil(() => player.lap == 1);
		Assert.InRange(player.rotator.position.x, -2, 2);
		Assert.True(GlobalControl.lapTimes[0] > 5);
		Assert.True(Find<Hud>().finalLapText.gameObject.activeSelf);
		float[] progress = GlobalControl.sortedKarts.Select(k => k.racePositionValue).ToArray();
		Assert.Equal(progress.OrderByDescending(p => p), progress);
		Assert.All(GlobalControl.sortedKarts, k => Assert.Equal(System.Array.IndexOf(GlobalControl.sortedKarts, k), k.racePosition));
		Assert.False(PersistentManager.raceOver);

		// Back in the player's hands for the run to the line.
		RunUntil(() => player.GetComponent<WaypointChecker>().lapProgress < 0.5f);
		RunUntil(() => player.GetComponent<WaypointChecker>().lapProgress > 0.9f);
		player.GetComponent<KartInputAI>().enabled = false;
		player.GetComponent<KartInputPlayer>().enabled = true;
		Do("hold UpArrow");
		RunUntil(() => player.finishedRace, 5);
		Assert.Equal(2, player.lap);
		Assert.True(PersistentManager.raceOver);
		Assert.False(player.GetComponent<KartInputPlayer>().enabled);
		Assert.True(player.GetComponent<KartInputAI>().enabled);
	}

	[Fact]
	public void HudShowsCountdownBoostPlaceLapDoughTimesAndItem()
	{
		StartRace(2);
		player = GlobalControl.playerKart;
		Hud hud = Find<Hud>();
		Assert.Contains("HUD: Boost=0 Boost Fill(Boost Empty) 1st; 1/2; Dough Back(Dough Uncharged) x0; 00:00.00; 00:00.00; 3;", Do("wait 0.5", "look"));
		// Accelerating on "1" charges the start boost, which the bar shows.
		Do("wait 2", "hold UpArrow", "wait 0.6");
		Assert.Equal("1", hud.countdownText.text);
		Assert.Equal(player.boostTime, hud.boostSlider.value);
		Assert.Contains("Boost Fill(Boost Full)", Do("look"));

		// Left behind after the start, the player is last; on the first lap both clocks agree.
		Do("wait 0.5", "release UpArrow", "wait 5");
		Assert.Contains("8th; 1/2;", Do("look"));
		Assert.StartsWith("00:05.", hud.timeText.text);
		Assert.Equal(hud.timeText.text, hud.lapTimeText.text);
		Assert.False(hud.countdownText.enabled);

		// Through a piece of dough and a fortune cookie: the count goes up, the item rolls, then shows
		// with a full meter. A piece an AI kart has just taken is skipped.
		player.transform.position = Object.FindObjectsOfType<Dough>().First(d => d.GetComponent<Collider>().enabled).transform.position;
		Do("wait 0.1");
		player.transform.position = Find<FortuneCookie>().transform.position;
		Do("wait 1");
		Assert.Equal("x1", hud.doughText.text);
		Assert.True(hud.itemBlur.enabled);
		Do("wait 2");
		Assert.Same(hud.itemIcons[player.itemType], hud.itemImage.sprite);
		Assert.True(hud.itemImage.enabled && hud.itemUseCircle.enabled);
		Assert.Equal(1, hud.itemUseCircle.fillAmount, 0.01);
	}

	[Fact]
	public void ResultsListTheFinishWithThePlayersPlaceAndTimesAndRestartOrLeave()
	{
		AutoRace(1);
		RunUntil(() => PersistentManager.raceOver);
		Kart[] order = GlobalControl.sortedKarts;
		string time = Find<Hud>().timeText.text, place = Find<Hud>().posText.text;
		Assert.DoesNotContain("Results:", Do("look"));
		string screen = Do("wait 3.5", "look");
		string icons = string.Join(" ", order.Select((k, i) => "Icon " + (i + 1) + (k.isAi ? "(AI Back)" : "(Player Back)") + " Character(" + k.preset.charName + " Icon)"));
		// One lap: the best lap is the race.
		Assert.Contains(icons + " " + place.Replace("<size=50>", "").Replace("</size>", "") + "; " + time + "; " + time + "; [Restart] [Main Menu]", screen);

		Kart before = player;
		Do("click Restart", "wait 1");
		Assert.Equal(2, Application.loadedLevel);
		Assert.NotSame(before, GlobalControl.playerKart);
		Assert.False(PersistentManager.raceOver);
		Autopilot(true);
		RunUntil(() => PersistentManager.raceOver);
		Do("wait 3.5", "click Main Menu", "wait 1");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("Panel Main", Do("look"));
	}

	[Fact]
	public void CamerasLookAtTheDriverForTheStartFollowTheKartLookBackAndCelebrateAWin()
	{
		AutoRace(1, true);
		CameraControl rig = Find<CameraControl>();
		Transform cam = rig.cam, kart = player.rotator;
		// The countdown looks at the driver from ahead, the race from behind the kart, B from ahead.
		Do("wait 1");
		Assert.InRange(kart.InverseTransformPoint(cam.position).z, 3, 5);
		Do("wait 3.5");
		Assert.Equal(-6, kart.InverseTransformPoint(cam.position).z, 0.5);
		Do("hold B", "wait 0.1");
		Assert.Equal(6, kart.InverseTransformPoint(cam.position).z, 0.5);
		Do("release B");

		RunUntil(() => PersistentManager.raceOver);
		// A win: confetti, and the camera moves over to the post-race camera, looking at the kart.
		Do("wait 0.1");
		Assert.True(rig.endCam.enabled);
		Assert.True(rig.endCam.confetti.isPlaying);
		Do("wait 3");
		Assert.Equal(rig.endCam.targetPos, cam.position);
		Assert.True(Vector3.Dot(cam.forward, (kart.position - cam.position).normalized) > 0.9f);
		// The zoom camera: from the nearest zoom point.
		rig.endCam.ActivateCam(1);
		Do("wait 0.1");
		Assert.Contains(cam.position, ((ZoomCam)rig.endCam.cams[1]).lookPoints.Select(p => p.position));
	}

	[Fact]
	public void TrackToolsRebuildTheScenesPathAndFindRespawnRoutes()
	{
		StartRace();
		TrackPath path = Find<TrackPath>();
		// A point taken out of the path, and one lifted off the ground.
		Transform removed = path.transform.GetChild(1), lifted = path.transform.GetChild(5);
		removed.SetParent(null);
		lifted.position += Vector3.up;
		path.RebuildPoints();
		Assert.Equal(11, path.points.Length);
		Assert.Equal("2 - Track Path", path.points[1].name);
		Assert.Same(path.points[1], path.points[0].nextPoint);
		Assert.Same(path.points[0], path.points[10].nextPoint);
		Assert.Equal(0, lifted.position.y, 3);
		// From the finish line straight into the bend now: a left turn.
		Assert.True(path.points[0].angle < -0.2f);

		RespawnWaypoint[] w = RespawnWaypointManager.waypoints;
		Vector3 start = GlobalControl.playerKart.transform.position;
		Transform[] route = RespawnWaypointManager.GetPathToPoint(start, w[3].transform, 10);
		Assert.Equal(new[] { w[5], w[0], w[1], w[2], w[3] }.Select(p => p.transform), route);
		Assert.Equal(route, RespawnWaypointManager.GetPathToPoint(start, w[3].transform, 10));
		// Cut short after one step back; and a target off the ring leaves only the nearest point.
		Assert.Equal(new[] { w[5], w[2], w[3] }.Select(p => p.transform), RespawnWaypointManager.GetPathToPoint(start, w[3].transform, 1));
		Assert.Equal(new[] { w[5].transform }, RespawnWaypointManager.GetPathToPoint(start, path.points[0].transform, 10));
	}
}
