/*
 * Walks the kart-select screen through typed commands. Play shows a single turning MenuKart with
 * the first preset, and Next replaces it with the second. Choose records the index in
 * PersistentManager, sets the "Hit Success" animator flag and opens the track settings. Two
 * Cancels lead back to the main menu, where the chosen marker no longer appears.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class KartSelectTests : Play
{
	[Fact]
	public void EachPresetIsShownTurningAndChoosingRecordsItWithACheer()
	{
		Start();
		Do("click Play", "wait 0.5");
		// Only one MenuKart may exist, so Next must replace the shown kart instead of adding one.
		MenuKart shown = Assert.Single(Object.FindObjectsOfType<MenuKart>());
		Assert.Same(PersistentManager.kartPresetsStatic[0], shown.preset);
		Assert.Contains(shown.preset.charName + " on show\n", Do("look"));
		Quaternion before = shown.transform.localRotation;
		Do("wait 0.5");
		Assert.NotEqual(before, shown.transform.localRotation);

		// Choose straight after Next: the click runs after the newly shown kart's Start.
		Do("click Next", "click Choose", "wait 0.5");
		shown = Assert.Single(Object.FindObjectsOfType<MenuKart>());
		Assert.Same(PersistentManager.kartPresetsStatic[1], shown.preset);
		Assert.Equal(1, PersistentManager.playerCharIndex);
		Assert.True(shown.GetComponentInChildren<Animator>().GetBool("Hit Success"));
		Assert.Contains("Panel Track Settings", Do("look"));
		Assert.Contains(shown.preset.charName + " on show chosen", Do("look"));

		Do("button Cancel", "wait 0.5", "button Cancel", "wait 0.5");
		Assert.Contains("Panel Main", Do("look"));
		Assert.DoesNotContain("chosen", Do("look"));
	}
}
