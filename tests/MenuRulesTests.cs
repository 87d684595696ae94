/*
 * Checks menu rules: when a MenuGroup panel answers input, that Cancel goes back only from a panel
 * that answers, that fades still run at time scale 0, how GetTopmostParentComponent walks up the
 * parents, when a pause is refused, and how picks, Reset and Apply in the Controls panel set the
 * bindings.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class MenuRulesTests : Rules
{
	static MenuGroup Panel(float alpha)
	{
		var go = new GameObject("Panel");
		go.AddComponent<CanvasGroup>().alpha = alpha;
		return go.AddComponent<MenuGroup>();
	}

	/// <summary>
	/// Only full alpha with neither loading nor respawning answers; alpha 0.5 or either flag turns
	/// both interactable and blocksRaycasts off.
	/// </summary>
	[Theory]
	[InlineData(1f, false, false, true)]
	[InlineData(0.5f, false, false, false)]
	[InlineData(1f, true, false, false)]
	[InlineData(1f, false, true, false)]
	public void PanelAnswersOnlyFullyShownAndNotWhileLoadingOrRespawning(float alpha, bool loading, bool respawning, bool answers)
	{
		CanvasGroup group = Panel(alpha).GetComponent<CanvasGroup>();
		Loader.loading = loading;
		Loader.respawning = respawning;
		// One step lets the panel update its CanvasGroup from the alpha and the Loader flags.
		Host.Step();
		Assert.Equal(answers, group.interactable);
		Assert.Equal(answers, group.blocksRaycasts);
	}

	[Fact]
	public void CancelGoesBackOnlyFromAPanelThatAnswers()
	{
		MenuGroup panel = Panel(1);
		int back = 0;
		panel.goBack = new UnityEvent();
		panel.goBack.AddListener(() => back++);
		Loader.loading = true;
		Do("button Cancel");
		Assert.Equal(0, back);
		Loader.loading = false;
		Do("button Cancel");
		Assert.Equal(1, back);
	}

	[Fact]
	public void FadeRunsInUnscaledTimeSoItWorksWhilePaused()
	{
		MenuGroup panel = Panel(0);
		// At timeScale 0 scaled time stands still, so a fade that finishes within 0.1 s shows it
		// runs on unscaled time.
		Time.timeScale = 0;
		panel.FadeIn(false);
		Host.Run(0.1f);
		Assert.Equal(1, panel.GetComponent<CanvasGroup>().alpha);
		Assert.True(panel.GetComponent<CanvasGroup>().interactable);
	}

	[Fact]
	public void TopmostParentComponentSkipsItselfAndTakesTheHighest()
	{
		CanvasGroup top = new GameObject("Top").AddComponent<CanvasGroup>(), middle = new GameObject("Middle").AddComponent<CanvasGroup>();
		CanvasGroup leaf = new GameObject("Leaf").AddComponent<CanvasGroup>();
		middle.transform.SetParent(top.transform);
		leaf.transform.SetParent(middle.transform);
		Assert.Same(top, F.GetTopmostParentComponent<CanvasGroup>(leaf.transform));
		// From the leaf, the highest CanvasGroup above it, top, is expected; from top, which has
		// none above it, the result is null.
		Assert.Null(F.GetTopmostParentComponent<CanvasGroup>(top.transform));
	}

	[Theory]
	[InlineData("racing", true)]
	[InlineData("menu", false)]
	[InlineData("race over", false)]
	[InlineData("loading", false)]
	[InlineData("respawning", false)]
	public void PauseIsRefusedInTheMenuAfterTheRaceAndWhileLoadingOrRespawning(string state, bool pauses)
	{
		Start(false);
		PersistentManager.inMenu = state == "menu";
		PersistentManager.raceOver = state == "race over";
		Loader.loading = state == "loading";
		Loader.respawning = state == "respawning";
		PersistentManager.SetPause(true);
		Assert.Equal(pauses, PersistentManager.paused);
		// A pause sets timeScale to 0 and pauses the AudioListener; a refused pause leaves
		// timeScale at 1 and the audio running.
		Assert.Equal(pauses ? 0 : 1, Time.timeScale);
		Assert.Equal(pauses, AudioListener.pause);
	}

	/// <summary>
	/// Picks are given as the key's position in Enum.GetValues, which differs from its numeric
	/// KeyCode value.
	/// </summary>
	static int Option(KeyCode key) { return Array.IndexOf(Enum.GetValues(typeof(KeyCode)), key); }

	[Fact]
	public void ResetTakesTheDefaultsAndKeysPickedAfterIt()
	{
		Start();
		InputMaster input = SettingsManager.inputController;
		Assert.Equal("", Do("click Controls", "wait 0.2", "pick 7 " + Option(KeyCode.K), "click Apply", "click Reset", "pick 0 " + Option(KeyCode.I), "click Apply"));
		Assert.Equal(KeyCode.I, input.accelGetter.key.key0);
		Assert.Equal(KeyCode.Space, input.driftGetter.key.key0);
	}

	[Fact]
	public void SteerPicksMakeTheRightKeyThePositiveSide()
	{
		Start();
		// Row 2 gets J and row 3 gets L; holding L then steers +1, and J is stored as key1, the
		// negative side.
		Assert.Equal("", Do("click Controls", "wait 0.2", "pick 2 " + Option(KeyCode.J), "pick 3 " + Option(KeyCode.L), "click Apply", "hold L", "wait 0.1"));
		Assert.Equal(1, InputMaster.steerInput);
		Assert.Equal(KeyCode.J, SettingsManager.inputController.steerGetter.key.key1);
	}
}
