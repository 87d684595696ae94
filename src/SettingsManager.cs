using UnityEngine;

/// <summary>
/// Loads and saves the settings through PlayerPrefs, and applies the volume caps.
/// </summary>
public class SettingsManager : MonoBehaviour {

	//the InputMaster on the kept objects
	public static InputMaster inputController;

	public static bool exLights;
	public static float camFov;
	public static int shadowMode;
	public static bool bloomOn;

	//raise to apply PersistentManager's volume caps on the next Update
	public static bool volumeWasChanged;

	void Update() {
		if (volumeWasChanged) {
			AudioListener.volume = PersistentManager.sfxVolCap;
			// Only the menu music is ever played.
			MusicPlayer.music.volume = PersistentManager.menuMusicStatic.volume * PersistentManager.musicVolCap;
			volumeWasChanged = false;
		}
	}

	public static void LoadAllSettings() {
		LoadInputSettings();
		exLights = PlayerPrefs.GetInt("ExLights", 1) == 1;
		camFov = PlayerPrefs.GetFloat("CamFov", 60);
		shadowMode = PlayerPrefs.GetInt("ShadowMode", 1);
		bloomOn = PlayerPrefs.GetInt("BloomOn", 1) == 1;
	}

	/// <summary>
	/// Bindings never saved take the InputMaster's defaults.
	/// </summary>
	public static void LoadInputSettings() {
		// Found here, since PersistentManager may load before this object wakes.
		inputController = FindObjectOfType<InputMaster>();
		inputController.LoadAllKeys();
		inputController.LoadAllGamepadInputs();
	}

	//puts the default keys in place; they are saved only by ApplyInputSettings
	public static void ResetKeyDefaults() {
		inputController.ResetKeyDefaults();
	}

	public static void ApplyInputSettings() {
		inputController.SaveAllKeys();
		PlayerPrefs.Save();
	}
}
