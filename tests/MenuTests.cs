/*
 * Drives the started game through its menus with typed commands: panel fades and Cancel, track
 * settings carried into the race scene, picked controls applied, saved or dropped, and bindings
 * brought back on a new Start. Do returns what the commands print, so the tests check messages and
 * the look output as text.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
	[Fact]
	public void PanelsFadeAnswerOnlyWhenShownAndCancelGoesBack()
	{
		Start();
		// On the main menu no Apply button is found.
		Assert.Contains("No button Apply", Do("click Apply"));
		Do("click Controls");
		// Straight after the click the panel is still fading in and does not answer; after 0.5 s
		// it is fully shown.
		Assert.Contains("does not answer", Do("click Apply"));
		Do("wait 0.5");
		string screen = Do("look");
		Assert.Contains("Panel Controls", screen);
		Assert.DoesNotContain("Panel Main", screen);
		Do("button Cancel", "wait 0.5");
		Assert.Contains("Panel Main", Do("look"));
		Do("click Quit");
		Assert.True(Host.quitRequested);
	}

	[Fact]
	public void TrackSettingsReachTheGameAndRaceLoadsTheTrack()
	{
		Start();
		Do("click Play", "wait 0.5", "click Choose", "wait 0.5");
		// A difficulty slide of 8 is expected to reach the game as 0.8, and the same value reaches
		// every kart's AI in the race.
		Do("slide Laps 5", "slide Difficulty 8");
		Assert.Contains("Laps: 5", Do("look"));
		Assert.Equal(5, PersistentManager.maxLaps);
		Assert.Equal(0.8f, PersistentManager.aiDifficulty, 3);
		Do("click Race", "wait 1");
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(5, GlobalControl.maxLapsStatic);
		Assert.All(GlobalControl.allKarts, k => Assert.Equal(0.8f, k.GetComponent<KartInputAI>().difficulty, 3));
	}
}

public class ControlsTests : Play
{
	[Fact]
	public void PickedKeysAreSavedByApplyAndDriveTheGame()
	{
		Start();
		Do("click Controls", "wait 0.5");
		Assert.Contains("Accelerate:UpArrow", Do("look"));
		// The pick command takes the position of J in Enum.GetValues, not its KeyCode number.
		int j = System.Array.IndexOf(System.Enum.GetValues(typeof(KeyCode)), KeyCode.J);
		Do("pick 0 " + j, "click Apply");
		Assert.Contains("Accelerate:J", Do("look"));
		Do("hold J", "wait 0.1");
		Assert.Equal(1, InputMaster.accelInput);
		Do("release J");
		// Apply writes the binding to the prefs file as AccelKey set to the KeyCode's int value.
		Assert.Contains("AccelKey=" + (int)KeyCode.J, System.IO.File.ReadAllText(prefsFile));
	}

	[Fact]
	public void ClosingWithoutApplyDropsPicksAndResetBringsDefaults()
	{
		Start();
		int j = System.Array.IndexOf(System.Enum.GetValues(typeof(KeyCode)), KeyCode.J);
		// Back without Apply drops the pick, so the reopened panel still shows UpArrow.
		Do("click Controls", "wait 0.5", "pick 0 " + j, "click Back", "wait 0.5");
		Do("click Controls", "wait 0.5");
		Assert.Contains("Accelerate:UpArrow", Do("look"));
		// Reset shows the defaults at once, but they reach the input controller only after the
		// following Apply.
		Do("pick 0 " + j, "click Apply", "click Reset");
		Assert.Contains("Accelerate:UpArrow", Do("look"));
		Do("click Apply");
		Assert.Equal(KeyCode.UpArrow, SettingsManager.inputController.accelGetter.key.key0);
	}
}

public class SavedSettingsTests : Play
{
	[Fact]
	public void BindingsComeBackAtTheNextStart()
	{
		Start();
		int k = System.Array.IndexOf(System.Enum.GetValues(typeof(KeyCode)), KeyCode.K);
		Do("click Controls", "wait 0.5", "pick 7 " + k, "click Apply");
		// The second Start restores the statics and keeps the same prefs file, so K can only come
		// from the saved settings.
		Start();
		Assert.Equal(KeyCode.K, SettingsManager.inputController.driftGetter.key.key0);
		Do("click Controls", "wait 0.5");
		Assert.Contains("Drift:K", Do("look"));
	}
}
