/*
 * Keeps game-wide state in static fields and copies its Inspector references into static mirrors
 * on Awake, so other scripts reach the menus, HUD, results screen and kart presets without a
 * reference. Awake loads settings and, in scene 0, waits through the splash before loading scene
 * 1. Each scene load resets race and pause state, and Update then toggles pause, fades the HUD,
 * fades in results after a race and sets cursor visibility.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PersistentManager : MonoBehaviour
{
    public bool dontDestroyOnLoad;
    public KartPreset[] kartPresets;
    public static KartPreset[] kartPresetsStatic;
    public static int playerCharIndex;
	public static float aiDifficulty = 0.5f;
	public static int maxLaps = 3;
	public static float sfxVolCap = 1;
	public static float musicVolCap = 1;
	public static bool inMenu;
	public static bool paused;
	public UIContainer mainMenu;
	public static UIContainer mainMenuStatic;
	public UIContainer hudContainer;
	public static UIContainer hudContainerStatic;
	public UIContainer resultsContainer;
	public static UIContainer resultsContainerStatic;
    public UnityEngine.Events.UnityEvent LoadSceneEvents;
    public static bool raceCount;
	public static bool raceStarted;
	public static bool raceOver;
    public MenuParent mainMenuParent;
    public static MenuParent mainMenuParentStatic;
    public static bool shouldShowHud;
    private float waitShowResultsTime;
    public Song menuMusic;
    public static Song menuMusicStatic;

    void Awake()
    {
        if (dontDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }
        // Each instance that wakes overwrites these statics, so the last one to wake supplies
        // them.
        kartPresetsStatic = kartPresets;
        mainMenuStatic = mainMenu;
        mainMenuParentStatic = mainMenuParent;
        hudContainerStatic = hudContainer;
        resultsContainerStatic = resultsContainer;
        menuMusicStatic = menuMusic;
        // In the editor only the input settings are loaded.
        if (!Application.isEditor)
        {
            SettingsManager.LoadAllSettings();
        }
        else
        {
            SettingsManager.LoadInputSettings();
        }
		if (Application.loadedLevel == 0)
		{
			StartCoroutine(SplashWait());
		}
    }

    void OnLevelWasLoaded()
    {
		paused = false;
        Time.timeScale = 1;
        // Only scene index 1 counts as the menu.
        inMenu = Application.loadedLevel == 1;
        raceOver = false;
        raceStarted = false;
        raceCount = false;
        shouldShowHud = false;
        LoadSceneEvents.Invoke();
        // Both volume caps restart at 0 after a load, and volumeWasChanged is set so the change is
        // marked.
        sfxVolCap = 0;
        musicVolCap = 0;
        waitShowResultsTime = 0;
        SettingsManager.volumeWasChanged = true;
        hudContainer.FadeOut(true);
        resultsContainer.FadeOut(true);
        if (inMenu)
        {
            mainMenu.FadeIn(true);
        }
        else
        {
            mainMenu.FadeOut(true);
        }
        AudioListener.pause = false;
    }

    void Update()
    {
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			QuitGame();
		}

		if (InputMaster.pauseButtonDown)
		{
            SetPause(!paused);
		}

        // The HUD shows only outside the menu, from countdown or start until the race ends, and
        // not while paused; fading only when this differs from hudContainer.on starts each fade
        // once per change.
        shouldShowHud = !inMenu && (raceStarted || raceCount) && !raceOver && !paused;
		if (shouldShowHud && !hudContainer.on)
		{
			hudContainer.FadeIn(false);
		}
		else if (!shouldShowHud && hudContainer.on)
		{
			hudContainer.FadeOut(false);
		}
		if (raceOver)
		{
			// The cap drops by 0.2 per second, so a cap of 1 reaches 0 after 5 seconds; results
			// fade in once more than 3 seconds have passed while raceOver is true.
			sfxVolCap = Mathf.Max(0, sfxVolCap - Time.deltaTime * 0.2f);
			SettingsManager.volumeWasChanged = true;
            waitShowResultsTime += Time.deltaTime;
            if (!resultsContainer.on && waitShowResultsTime > 3)
            {
                resultsContainer.FadeIn(false);
            }
		}

        // Always visible in the editor; elsewhere hidden while loading, and otherwise shown in the
        // menu, while paused, or after the race once results are on.
        Cursor.visible = Application.isEditor ||
            (!Loader.loading && 
                     (inMenu || 
                !inMenu && (paused || 
            raceOver && resultsContainer.on
            )));
	}

    public static void SetPause(bool pausing)
    {
        // Pausing is ignored in the menu, after the race, while loading and while respawning.
        // Time.timeScale 0 stops scaled time, and AudioListener.pause halts audio.
        if (!inMenu && !raceOver && !Loader.loading && !Loader.respawning)
        {
            paused = pausing;
            if (paused)
            {
                mainMenuStatic.FadeIn(false);
                Time.timeScale = 0;
            }
            else
            {
                mainMenuStatic.FadeOut(false);
                Time.timeScale = 1;
            }
            mainMenuParentStatic.menuSnd.PlayOneShot(0);
            AudioListener.pause = paused;
        }
    }

	public static void QuitGame()
	{
		Application.Quit();
	}

	/// <summary>
	/// Outside the editor this waits 3 seconds first; in the editor the level loads at once.
	/// </summary>
	IEnumerator SplashWait()
	{
		if (!Application.isEditor)
		{
			yield return new WaitForSeconds(3);
		}
		Loader.LoadLevel(1);
	}
}
