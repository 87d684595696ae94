using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on the kept objects and fades its screen to black around level loads and the player's
/// respawns. Fades run in unscaled time, so they also run while paused.
/// </summary>
public class Loader : MonoBehaviour {

	public static bool loading;
	public static bool respawning;
	public static bool respawnFreeze;
	public static bool respawnWarning;

	//the static methods reach the kept Loader through this
	static Loader instance;

	//black screen over everything
	public CanvasGroup screen;
	//shown while the player's kart is close to being respawned
	public GameObject warning;
	// Alpha per second, so a fade takes a third of a second.
	public float fadeSpeed = 3;

	void Awake() {
		instance = this;
	}

	void Update() {
		warning.SetActive(respawnWarning);
	}

	public static void LoadLevel(int level) {
		instance.StartCoroutine(instance.LoadRoutine(level));
	}

	public static void RespawnKart() {
		instance.StartCoroutine(instance.RespawnRoutine());
	}

	IEnumerator LoadRoutine(int level) {
		loading = true;
		while (Fading(1)) yield return null;

		// The level is swapped at the end of this frame.
		Application.LoadLevel(level);
		yield return null;

		respawnWarning = false;
		// Level 1 is the menu.
		if (Application.loadedLevel == 1) MusicPlayer.PlayMusic(PersistentManager.menuMusicStatic);
		else MusicPlayer.StopMusic();

		while (Fading(-1)) yield return null;

		// The new level dropped the caps to 0.
		PersistentManager.sfxVolCap = 1;
		PersistentManager.musicVolCap = 1;
		SettingsManager.volumeWasChanged = true;
		loading = false;
	}

	IEnumerator RespawnRoutine() {
		respawning = true;
		respawnFreeze = true;
		while (Fading(1)) yield return null;

		// The kart moves to its respawn point while the screen is black.
		respawnFreeze = false;
		while (Fading(-1)) yield return null;
		respawning = false;
	}

	// One frame of fading toward black (1) or clear (-1); true until the end is reached.
	bool Fading(float dir) {
		screen.alpha = Mathf.Clamp01(screen.alpha + dir * fadeSpeed * Time.unscaledDeltaTime);
		return screen.alpha > 0 && screen.alpha < 1;
	}
}
