/*
 * Checks how an InputGetter merges a key binding and a gamepad binding into one reading, and how
 * InputMaster saves, loads and resets bindings through PlayerPrefs. Input is faked through
 * Host.SetKey, SetAxis and SetButton, and Host.Step moves to the next frame. The later tests call
 * Start(false) before they use SettingsManager.inputController.
 */
using UnityEngine;
using Xunit;

public class InputRulesTests : Rules
{
	[Fact]
	public void MaxAbsKeepsTheSignOfTheLargestAndTheFirstOfATie()
	{
		// The test expects -5 to win over 4 and 3 by magnitude and to keep its minus sign.
		Assert.Equal(-5, F.MaxAbs(3, -5, 4));
		// When 2 and -2 tie, the expected result is 2, the first argument.
		Assert.Equal(2, F.MaxAbs(2, -2));
		// With no arguments at all, the expected result is 0.
		Assert.Equal(0, F.MaxAbs());
	}

	[Fact]
	public void AxisTakesTheLargerOfKeysAndStickWithItsSign()
	{
		var steer = new InputGetter();
		// The first key of the KeyAxis is the positive side: LeftArrow, the second, reads -1
		// below.
		steer.SetInputs(new KeyAxis(KeyCode.RightArrow, KeyCode.LeftArrow), new GamepadInputPreset(InputMaster.GamepadInput.LeftStickX));
		Host.SetAxis("LeftStickX", 0.4f);
		Assert.Equal(0.4f, steer.GetInputFloat());
		Host.SetKey(KeyCode.LeftArrow, true);
		// The held key reads -1, and its magnitude 1 beats the stick's 0.4, so the key's value
		// replaces the stick's.
		Assert.Equal(-1, steer.GetInputFloat());
		// Both keys cancel out, and the stick is left.
		Host.SetKey(KeyCode.RightArrow, true);
		Assert.Equal(0.4f, steer.GetInputFloat());
	}

	[Fact]
	public void InvertedPadFlipsTheTriggerAndAHeldKeyReadsOne()
	{
		var accel = new InputGetter();
		// A single KeyCode makes a one-key binding, and invert on the preset negates the trigger
		// reading.
		accel.SetInputs(KeyCode.UpArrow, new GamepadInputPreset(InputMaster.GamepadInput.RT) { invert = true });
		Host.SetAxis("RT", 0.7f);
		Assert.Equal(-0.7f, accel.GetInputFloat());
		Host.SetKey(KeyCode.UpArrow, true);
		// The held key reads 1, which is larger in magnitude than -0.7, so it wins even though the
		// signs differ.
		Assert.Equal(1, accel.GetInputFloat());
	}

	[Fact]
	public void PressCountsOnlyOnTheFrameTheKeyOrButtonGoesDown()
	{
		var item = new InputGetter();
		item.SetInputs(KeyCode.LeftShift, new GamepadInputPreset(InputMaster.GamepadInput.LB));
		Host.SetKey(KeyCode.LeftShift, true);
		Assert.True(item.GetInputPress());
		// One step later the key is still down, so GetInputPress turns false while GetInputBool
		// stays true.
		Host.Step();
		Assert.False(item.GetInputPress());
		Assert.True(item.GetInputBool());
		Host.SetKey(KeyCode.LeftShift, false);
		Host.SetButton("LB", true);
		// The pad button going down counts as a fresh press, separate from the key that was held
		// just before.
		Assert.True(item.GetInputPress());
	}

	[Fact]
	public void KeyDefaultsLeaveThePadBindingAlone()
	{
		Start(false);
		InputGetter steer = SettingsManager.inputController.steerGetter;
		steer.SetInputs(KeyCode.J, new GamepadInputPreset(InputMaster.GamepadInput.DPadX) { invert = true });
		// Resetting the key defaults must bring back the arrow keys as an axis and leave the
		// gamepad target and invert as they were set.
		SettingsManager.ResetKeyDefaults();
		Assert.True(steer.key.isAxis);
		Assert.Equal(KeyCode.RightArrow, steer.key.key0);
		Assert.Equal(KeyCode.LeftArrow, steer.key.key1);
		Assert.Equal(InputMaster.GamepadInput.DPadX, steer.gp.target);
		Assert.True(steer.gp.invert);
	}

	[Fact]
	public void AxisBindingIsSavedAsTwoKeysAndLoadedBack()
	{
		Start(false);
		InputMaster input = SettingsManager.inputController;
		// L is stored as key0, the positive side, and J as key1; both must come back as separate
		// keys.
		input.steerGetter.SetInputs(new KeyAxis(KeyCode.L, KeyCode.J));
		input.accelGetter.SetInputs(KeyCode.I);
		input.SaveAllKeys();
		// The reset between saving and loading means the checked values can only have come from
		// PlayerPrefs.
		input.ResetKeyDefaults();
		input.LoadAllKeys();
		Assert.Equal(KeyCode.L, input.steerGetter.key.key0);
		Assert.Equal(KeyCode.J, input.steerGetter.key.key1);
		Assert.Equal(KeyCode.I, input.accelGetter.key.key0);
	}

	[Fact]
	public void PadInvertIsSavedAsOneAndAnyOtherNumberReadsUninverted()
	{
		Start(false);
		InputMaster input = SettingsManager.inputController;
		input.SaveGamepadInput("CamXGP", new GamepadGetter { target = InputMaster.GamepadInput.DPadX, invert = true });
		// The preset passed in is the fallback; the saved DPadX target and invert flag must
		// override RightStickX.
		GamepadInputPreset loaded = input.LoadGamepadInput("CamXGP", new GamepadInputPreset(InputMaster.GamepadInput.RightStickX));
		Assert.Equal(InputMaster.GamepadInput.DPadX, loaded.target);
		Assert.True(loaded.invert);
		// The invert flag is stored under the name followed by "Invert"; writing 2 there shows
		// that only 1 reads as inverted.
		PlayerPrefs.SetInt("CamXGPInvert", 2);
		Assert.False(input.LoadGamepadInput("CamXGP", loaded).invert);
	}
}
