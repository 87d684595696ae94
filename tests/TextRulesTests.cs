/*
 * Checks how the HUD and the results screen turn place, times and laps into text. HudOn starts the
 * game without a race, sets three laps and aims the scene's HUD at a bare kart, so each test only
 * sets fields, steps the host and reads text. Racer builds karts that have a preset and an icon
 * for the results rows.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TextRulesTests : Rules
{
	Hud HudOn(Kart kart)
	{
		Start(false);
		GlobalControl.maxLapsStatic = 3;
		// Three lap slots match maxLaps, so lapTimes[1] below can be indexed.
		GlobalControl.lapTimes = new float[3];
		Hud hud = Find<Hud>();
		hud.targetKart = kart;
		return hud;
	}

	[Theory]
	[InlineData(0, "1<size=50>st</size>")]
	[InlineData(1, "2<size=50>nd</size>")]
	[InlineData(2, "3<size=50>rd</size>")]
	[InlineData(3, "4<size=50>th</size>")]
	public void HudPlaceTakesItsSuffix(int racePosition, string text)
	{
		Kart kart = BareKart();
		kart.racePosition = racePosition;
		Hud hud = HudOn(kart);
		Host.Step();
		Assert.Equal(text, hud.posText.text);
	}

	[Fact]
	public void HudPlaceIsReadOnlyEveryFifthOfASecond()
	{
		Kart kart = BareKart();
		Hud hud = HudOn(kart);
		Host.Step();
		kart.racePosition = 1;
		// At 0.1 s the place still shows the old value, and by 0.25 s it has been read again.
		Host.Run(0.1f);
		Assert.StartsWith("1<", hud.posText.text);
		Host.Run(0.15f);
		Assert.StartsWith("2<", hud.posText.text);
	}

	[Fact]
	public void HudTimesFloorTheHundredthsAndStopAtTheFinish()
	{
		Kart kart = BareKart();
		kart.lap = 1;
		Hud hud = HudOn(kart);
		GlobalControl.raceTime = 75.999f;
		GlobalControl.lapTimes[1] = 5.999f;
		Host.Step();
		// 75.999 s is 1 minute 15.999 s, and the hundredths floor to .99 rather than rounding up
		// to 16.00.
		Assert.Equal("01:15.99", hud.timeText.text);
		Assert.Equal("00:05.99", hud.lapTimeText.text);
		// Lap 1 is shown as 2, so the display counts from one.
		Assert.Equal("2/3", hud.lapText.text);
		PersistentManager.raceOver = true;
		GlobalControl.raceTime = 80;
		Host.Step();
		// Once the race is over, a new raceTime of 80 leaves the shown time unchanged.
		Assert.Equal("01:15.99", hud.timeText.text);
	}

	static Kart Racer(bool isAi)
	{
		Kart kart = BareKart();
		kart.isAi = isAi;
		kart.preset = ScriptableObject.CreateInstance<KartPreset>();
		kart.preset.charIcon = new Sprite();
		return kart;
	}

	[Fact]
	public void ResultsShowTheRaceTimeTheBestLapAndThePlayersPlace()
	{
		Start(false);
		RaceResults results = Find<RaceResults>();
		GlobalControl.raceTime = 75.999f;
		GlobalControl.lapTimes = new[] { 26f, 24.5f, 25.499f };
		GlobalControl.sortedKarts = new[] { Racer(true), Racer(true), Racer(false), Racer(true) };
		results.ShowResults();
		Assert.Equal("01:15.99", results.raceTimeText.text);
		// The best lap is the smallest of the three, 24.5 s.
		Assert.Equal("00:24.50", results.bestLapText.text);
		Assert.Equal("3<size=120>rd</size>", results.pos.text);
		// The player is third of four, so the place sits three quarters of the way from
		// posHeightMin to posHeightMax.
		Assert.Equal(results.posHeightMin + 0.75f * (results.posHeightMax - results.posHeightMin), results.pos.rectTransform.anchoredPosition.y, 3);
		ResultsIcon third = results.charIcons[2];
		// The player's row takes playerBack and AI rows take aiBack.
		Assert.Same(third.playerBack, third.GetComponent<Image>().sprite);
		Assert.Same(GlobalControl.sortedKarts[2].preset.charIcon, third.transform.GetChild(0).GetComponent<Image>().sprite);
		Assert.Same(third.aiBack, results.charIcons[0].GetComponent<Image>().sprite);
	}
}
