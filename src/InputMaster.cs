/*
 * Builds one input reading per game action from a keyboard binding and a gamepad binding, and
 * saves and loads those bindings with PlayerPrefs. Each InputGetter pairs a KeyGetter with a
 * GamepadGetter, and both are consulted on every read, so either device works without switching
 * modes. InputMaster.Update polls every getter once per frame and copies the results into static
 * fields, so other scripts read the current frame's input without holding a reference. The Reset
 * and Load methods replace either the keyboard side or the gamepad side of every binding, so keys
 * and gamepad settings are restored independently.
 */
using UnityEngine;

public class InputMaster : MonoBehaviour 
{
	/// <summary>
	/// The getters are not serialized, so each one is built by its field initializer rather than
	/// from scene data, and it holds no chosen binding until a Reset or Load method sets one.
	/// </summary>
	[System.NonSerialized]
	public InputGetter accelGetter = new InputGetter ();
	[System.NonSerialized]
	public InputGetter brakeGetter = new InputGetter ();
	[System.NonSerialized]
	public InputGetter steerGetter = new InputGetter ();
	[System.NonSerialized]
	public InputGetter itemAimGetter = new InputGetter ();
	[System.NonSerialized]
	public InputGetter driftGetter = new InputGetter ();
	[System.NonSerialized]
	public InputGetter boostGetter = new InputGetter ();
	[System.NonSerialized]
	public InputGetter itemUseGetter = new InputGetter ();
	[System.NonSerialized]
	public InputGetter camXGetter = new InputGetter ();
	[System.NonSerialized]
	public InputGetter camYGetter = new InputGetter ();
	[System.NonSerialized]
	public InputGetter lookBackGetter = new InputGetter ();
	[System.NonSerialized]
	public InputGetter pauseGetter = new InputGetter ();

	/// <summary>
	/// Inspector defaults for keyboard bindings: actions typed KeyAxis take a positive and a
	/// negative key, the others take a single key.
	/// </summary>
	public KeyCode defaultKeyAccel;
	public KeyCode defaultKeyBrake;
	public KeyAxis defaultKeySteer;
	public KeyCode defaultKeyItemUse;
	public KeyAxis defaultKeyItemAim;
	public KeyCode defaultKeyDrift;
	public KeyCode defaultKeyBoost;
	public KeyAxis defaultKeyCamX;
	public KeyAxis defaultKeyCamY;
	public KeyCode defaultKeyLookBack;
	public KeyCode defaultKeyPause;

	public GamepadInputPreset defaultGamepadAccel;
	public GamepadInputPreset defaultGamepadBrake;
	public GamepadInputPreset defaultGamepadSteer;
	public GamepadInputPreset defaultGamepadItemUse;
	public GamepadInputPreset defaultGamepadItemAim;
	public GamepadInputPreset defaultGamepadDrift;
	public GamepadInputPreset defaultGamepadBoost;
	public GamepadInputPreset defaultGamepadCamX;
	public GamepadInputPreset defaultGamepadCamY;
	public GamepadInputPreset defaultGamepadLookBack;
	public GamepadInputPreset defaultGamepadPause;

	/// <summary>
	/// Only the keyboard half of each binding changes here, because the single-argument SetInputs
	/// overloads leave the GamepadGetter untouched.
	/// </summary>
	public void ResetKeyDefaults()
	{
		accelGetter.SetInputs (defaultKeyAccel);
		brakeGetter.SetInputs (defaultKeyBrake);
		steerGetter.SetInputs (defaultKeySteer);
		itemAimGetter.SetInputs (defaultKeyItemAim);
		driftGetter.SetInputs (defaultKeyDrift);
		boostGetter.SetInputs (defaultKeyBoost);
		itemUseGetter.SetInputs (defaultKeyItemUse);
		camXGetter.SetInputs (defaultKeyCamX);
		camYGetter.SetInputs (defaultKeyCamY);
		lookBackGetter.SetInputs (defaultKeyLookBack);
		pauseGetter.SetInputs (defaultKeyPause);
	}

	/// <summary>
	/// Mirrors ResetKeyDefaults: only each gamepad target and invert flag are replaced, and the
	/// keyboard keys stay as they were.
	/// </summary>
	public void ResetGamepadDefaults()
	{
		accelGetter.SetInputs (defaultGamepadAccel);
		brakeGetter.SetInputs (defaultGamepadBrake);
		steerGetter.SetInputs (defaultGamepadSteer);
		itemAimGetter.SetInputs (defaultGamepadItemAim);
		driftGetter.SetInputs (defaultGamepadDrift);
		boostGetter.SetInputs (defaultGamepadBoost);
		itemUseGetter.SetInputs (defaultGamepadItemUse);
		camXGetter.SetInputs (defaultGamepadCamX);
		camYGetter.SetInputs (defaultGamepadCamY);
		lookBackGetter.SetInputs (defaultGamepadLookBack);
		pauseGetter.SetInputs (defaultGamepadPause);
	}

	/// <summary>
	/// Written by Update and read by other scripts; each keeps the last polled value until the next
	/// Update runs.
	/// </summary>
	public static float accelInput = 0;
	public static float brakeInput = 0;
	public static float steerInput = 0;
	public static float itemAimInput = 0;
	public static bool driftButton = false;
	public static bool boostButtonDown = false;
	public static bool itemButtonDown = false;
	public static Vector2 camRotInput = Vector2.zero;
	public static bool lookBackButton = false;
	public static bool pauseButtonDown = false;
	public static int lastButton = 9;

	/// <summary>
	/// Continuous values use GetInputFloat, held buttons use GetInputBool, which is true on every
	/// frame the input is down, and the ...Down fields use GetInputPress, which is true only on the
	/// frame the key or button goes down, so one press toggles pause once rather than every frame.
	/// </summary>
	void Update ()
	{
		accelInput = accelGetter.GetInputFloat();
		brakeInput = brakeGetter.GetInputFloat();
		steerInput = steerGetter.GetInputFloat();
		itemAimInput = itemAimGetter.GetInputFloat();
		driftButton = driftGetter.GetInputBool();
		boostButtonDown = boostGetter.GetInputPress();
		itemButtonDown = itemUseGetter.GetInputPress();
        camRotInput = new Vector2(camXGetter.GetInputFloat(), camYGetter.GetInputFloat()); // this solution is because the keys can be set to pos and neg
		lookBackButton = lookBackGetter.GetInputBool();
		pauseButtonDown = pauseGetter.GetInputPress();
	}

	/// <summary>
	/// SaveKey picks the storage layout from key.isAxis at save time, while LoadAllKeys picks it
	/// from the type of each default, so the two agree as long as each action keeps the same kind
	/// of binding as its default.
	/// </summary>
	public void SaveAllKeys()
	{
		SaveKey ("AccelKey", accelGetter.key);
		SaveKey ("BrakeKey", brakeGetter.key);
		SaveKey ("SteerKey", steerGetter.key);
		SaveKey ("ItemAimKey", itemAimGetter.key);
		SaveKey ("DriftKey", driftGetter.key);
		SaveKey ("BoostKey", boostGetter.key);
		SaveKey ("ItemUseKey", itemUseGetter.key);
		SaveKey ("CamXKey", camXGetter.key);
		SaveKey ("CamYKey", camYGetter.key);
		SaveKey ("LookBackKey", lookBackGetter.key);
		SaveKey ("PauseKey", pauseGetter.key);
	}

	public void LoadAllKeys()
	{
		accelGetter.SetInputs(LoadKey ("AccelKey", defaultKeyAccel));
		brakeGetter.SetInputs(LoadKey ("BrakeKey", defaultKeyBrake));
		steerGetter.SetInputs(LoadKey ("SteerKey", defaultKeySteer));
		itemAimGetter.SetInputs(LoadKey ("ItemAimKey", defaultKeyItemAim));
		driftGetter.SetInputs(LoadKey ("DriftKey", defaultKeyDrift));
		boostGetter.SetInputs(LoadKey ("BoostKey", defaultKeyBoost));
		itemUseGetter.SetInputs(LoadKey ("ItemUseKey", defaultKeyItemUse));
		camXGetter.SetInputs(LoadKey ("CamXKey", defaultKeyCamX));
		camYGetter.SetInputs(LoadKey ("CamYKey", defaultKeyCamY));
		lookBackGetter.SetInputs(LoadKey ("LookBackKey", defaultKeyLookBack));
		pauseGetter.SetInputs(LoadKey ("PauseKey", defaultKeyPause));
	}
	
	/// <summary>
	/// An axis binding takes two entries, name + "0" for the positive key and name + "1" for the
	/// negative, while a single key takes the bare name; for example "SteerKey" as an axis writes
	/// "SteerKey0" and "SteerKey1". Keys are stored as their integer KeyCode values.
	/// </summary>
	public void SaveKey (string name, KeyGetter key)
	{
		if (key.isAxis)
		{
			PlayerPrefs.SetInt (name + "0", (int)key.key0);
			PlayerPrefs.SetInt (name + "1", (int)key.key1);
		}
		else
			PlayerPrefs.SetInt (name, (int)key.key0);
	}
	
	/// <summary>
	/// The overload is chosen by the default's type; with no stored entry PlayerPrefs.GetInt
	/// returns the default's integer, so an unsaved action falls back to its Inspector default.
	/// </summary>
	public KeyCode LoadKey (string name, KeyCode key)
	{
		return (KeyCode)(PlayerPrefs.GetInt (name, (int)key));
	}
	
	/// <summary>
	/// Reads the two entries that SaveKey writes for an axis; each half falls back to its own
	/// default separately.
	/// </summary>
	public KeyAxis LoadKey (string name, KeyAxis key)
	{
		return new KeyAxis ((KeyCode)PlayerPrefs.GetInt (name + "0", (int)key.positive), 
		                    (KeyCode)PlayerPrefs.GetInt (name + "1", (int)key.negative));
	}

	/// <summary>
	/// The target is stored as its GamepadInput integer value and the invert flag as 1 or 0 under
	/// name + "Invert".
	/// </summary>
	public void SaveGamepadInput (string name, GamepadGetter gp)
	{
		PlayerPrefs.SetInt (name, (int)gp.target);
		PlayerPrefs.SetInt (name + "Invert", gp.invert ? 1 : 0);
	}

	/// <summary>
	/// A stored invert value counts as true only when it is exactly 1; the result is a new preset,
	/// so the Inspector default passed in is not modified.
	/// </summary>
	public GamepadInputPreset LoadGamepadInput (string name, GamepadInputPreset gp)
	{
		GamepadInputPreset result = new GamepadInputPreset ((GamepadInput)PlayerPrefs.GetInt (name, (int)gp.target));
		result.invert = PlayerPrefs.GetInt (name + "Invert", gp.invert ? 1 : 0) == 1;
		return result;
	}

	/// <summary>
	/// These "...GP" names differ from the "...Key" names, so gamepad and keyboard entries never
	/// overwrite each other, and LoadAllGamepadInputs reads the same names back.
	/// </summary>
	public void SaveAllGamepadInputs()
	{
		SaveGamepadInput ("AccelGP", accelGetter.gp);
		SaveGamepadInput ("BrakeGP", brakeGetter.gp);
		SaveGamepadInput ("SteerGP", steerGetter.gp);
		SaveGamepadInput ("ItemAimGP", itemAimGetter.gp);
		SaveGamepadInput ("DriftGP", driftGetter.gp);
		SaveGamepadInput ("BoostGP", boostGetter.gp);
		SaveGamepadInput ("ItemUseGP", itemUseGetter.gp);
		SaveGamepadInput ("CamXGP", camXGetter.gp);
		SaveGamepadInput ("CamYGP", camYGetter.gp);
		SaveGamepadInput ("LookBackGP", lookBackGetter.gp);
		SaveGamepadInput ("PauseGP", pauseGetter.gp);
	}

	public void LoadAllGamepadInputs()
	{
		accelGetter.SetInputs(LoadGamepadInput ("AccelGP", defaultGamepadAccel));
		brakeGetter.SetInputs(LoadGamepadInput ("BrakeGP", defaultGamepadBrake));
		steerGetter.SetInputs(LoadGamepadInput ("SteerGP", defaultGamepadSteer));
		itemAimGetter.SetInputs(LoadGamepadInput ("ItemAimGP", defaultGamepadItemAim));
		driftGetter.SetInputs(LoadGamepadInput ("DriftGP", defaultGamepadDrift));
		boostGetter.SetInputs(LoadGamepadInput ("BoostGP", defaultGamepadBoost));
		itemUseGetter.SetInputs(LoadGamepadInput ("ItemUseGP", defaultGamepadItemUse));
		camXGetter.SetInputs(LoadGamepadInput ("CamXGP", defaultGamepadCamX));
		camYGetter.SetInputs(LoadGamepadInput ("CamYGP", defaultGamepadCamY));
		lookBackGetter.SetInputs(LoadGamepadInput ("LookBackGP", defaultGamepadLookBack));
		pauseGetter.SetInputs(LoadGamepadInput ("PauseGP", defaultGamepadPause));
	}

	/// <summary>
	/// Each member's name is passed through ToString to Input.GetButton and Input.GetAxis, so it
	/// must match an axis name in the project's Input Manager; the integer values are what
	/// PlayerPrefs stores, so renumbering members changes what saved bindings load as.
	/// </summary>
	public enum GamepadInput
	{
		A = 0,
		B = 1,
		X = 2,
		Y = 3,
		RB = 4,
		LB = 5,
		Start = 6,
		Back = 7,
		LeftStickButton = 8,
		RightStickButton = 9,
		RT = 10,
		LT = 11,
		LeftStickX = 12,
		LeftStickY = 13,
		RightStickX = 14,
		RightStickY = 15,
		DPadX = 16,
		DPadY = 17
	}
}

public class InputGetter
{
	public KeyGetter key = new KeyGetter ();
	public GamepadGetter gp = new GamepadGetter ();

	/// <summary>
	/// The keyboard value is -1, 0 or 1 for an axis binding and 0 or 1 for a single key; it is
	/// passed together with the gamepad axis value to F.MaxAbs, whose result is returned. For
	/// example, holding only the negative key of an axis gives -1 from the keyboard side.
	/// </summary>
	public float GetInputFloat()
	{
		return F.MaxAbs (new float[] { key.isAxis ? key.GetKeyAxis () : (key.GetKey () ? 1 : 0), gp.GetAxis () });
	}

	/// <summary>
	/// Only key0 is checked, so for an axis binding just its positive key counts as the button.
	/// </summary>
	public bool GetInputBool()
	{
		return key.GetKey () || gp.GetButton ();
	}

	public bool GetInputPress()
	{
		return key.GetKeyDown () || gp.GetButtonDown ();
	}

	/// <summary>
	/// key1 is left as it was; it is ignored while isAxis is false.
	/// </summary>
	public void SetInputs (KeyCode key0)
	{
		key.key0 = key0;
		key.isAxis = false;
	}

	public void SetInputs (KeyAxis keyGet)
	{
		key.key0 = keyGet.positive;
		key.key1 = keyGet.negative;
		key.isAxis = true;
	}

	public void SetInputs (KeyCode key0, GamepadInputPreset gpPreset)
	{
		key.key0 = key0;
		key.isAxis = false;
		gp.target = gpPreset.target;
		gp.invert = gpPreset.invert;
	}

	public void SetInputs (KeyAxis keyGet, GamepadInputPreset gpPreset)
	{
		key.key0 = keyGet.positive;
		key.key1 = keyGet.negative;
		key.isAxis = true;
		gp.target = gpPreset.target;
		gp.invert = gpPreset.invert;
	}

	/// <summary>
	/// Changes only the gamepad side and leaves the keyboard binding as it was.
	/// </summary>
	public void SetInputs (GamepadInputPreset gpPreset)
	{
		gp.target = gpPreset.target;
		gp.invert = gpPreset.invert;
	}
}

public class KeyGetter
{
	public KeyCode key0;
	public KeyCode key1;
	public bool isAxis;

	public bool GetKey()
	{
		return Input.GetKey (key0);
	}

	public bool GetKeyDown()
	{
		return Input.GetKeyDown (key0);
	}

	/// <summary>
	/// Both keys held cancel to 0; the positive key alone gives 1 and the negative key alone gives
	/// -1.
	/// </summary>
	public float GetKeyAxis()
	{
		return (Input.GetKey (key0) ? 1 : 0) - (Input.GetKey (key1) ? 1 : 0);
	}
}

public class GamepadGetter
{
	public InputMaster.GamepadInput target;
	public bool invert;

	public bool GetButton()
	{
		return Input.GetButton (target.ToString ());
	}

	public bool GetButtonDown()
	{
		return Input.GetButtonDown (target.ToString ());
	}

	/// <summary>
	/// With invert set the reading is negated, so a stick value of 0.4 returns -0.4.
	/// </summary>
	public float GetAxis()
	{
		return Input.GetAxis (target.ToString ()) * (invert ? -1 : 1);
	}
}

/// <summary>
/// Serializable so the KeyAxis default fields on InputMaster can be edited and saved in the
/// Inspector.
/// </summary>
[System.Serializable]
public class KeyAxis
{
	public KeyCode positive;
	public KeyCode negative;

	public KeyAxis()
	{
	}

	public KeyAxis (KeyCode pos, KeyCode neg)
	{
		positive = pos;
		negative = neg;
	}
}

/// <summary>
/// A plain data holder for a gamepad binding; SetInputs copies its target and invert into a
/// GamepadGetter, so later edits to a preset do not reach a getter that was already set.
/// </summary>
[System.Serializable]
public class GamepadInputPreset
{
	public InputMaster.GamepadInput target;
	public bool invert;

	public GamepadInputPreset()
	{
		invert = false;
	}

	public GamepadInputPreset (InputMaster.GamepadInput theTarget)
	{
		target = theTarget;
		invert = false;
	}
}
