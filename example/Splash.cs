// Scene 0: the splash and the kept objects (managers, menu, HUD and results canvases), wired as the
// inspector would, with blank placeholder art.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Build fills in the kept root, and Menu, HudCanvas and ResultsCanvas each build one canvas under
/// it and hand back the component that Build stores on PersistentManager; Panel and Back serve
/// those three.
/// </summary>
static class Splash
{
	/// <summary>
	/// The position in this list is the preset index. It sets each preset's place in kartPresets
	/// and its mass and acceleration, and the count of eight sets how many presets there are and
	/// where the kart-select buttons wrap.
	/// </summary>
	static readonly string[] names = { "Waffle", "Pancake", "Toast", "Bagel", "Muffin", "Croissant", "Donut", "Crumpet" };

	public static void Build()
	{
		Parts.Picture("Splash", null).sprite = Parts.Sprite("Splash Logo");

		// The kept root with the managers.
		GameObject root = Parts.Make("Persistent");
		var pm = root.AddComponent<PersistentManager>();
		// SettingsManager.LoadInputSettings finds this InputMaster with FindObjectOfType instead
		// of holding a reference to it.
		InputMaster input = root.AddComponent<InputMaster>();
		root.AddComponent<SettingsManager>();
		pm.dontDestroyOnLoad = true;
		// Sized from names, so with eight names the loop below fills indexes 0 to 7.
		pm.kartPresets = new KartPreset[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			// Each preset is a ScriptableObject made at run time, so it exists only in memory and
			// is not saved as an asset.
			var p = ScriptableObject.CreateInstance<KartPreset>();
			// The Unity object name and charName get the same text, and each asset name below is
			// that text plus a suffix, such as Toast Body.
			p.name = p.charName = names[i];
			p.charIcon = Parts.Sprite(names[i] + " Icon");
			p.character = KartParts.Character(names[i]);
			p.bodyMat = Parts.Material(names[i] + " Body");
			p.wheelMat = Parts.Material(names[i] + " Wheel");
			p.tireMarkMat = Parts.Material(names[i] + " Tire Mark");
			p.engineSnd = Parts.Clip(names[i] + " Engine");
			// Heavier karts pick up speed a little slower.
			p.mass = 0.9f + 0.05f * i;
			// Waffle, at index 0, gets mass 0.9 and acceleration 1.1. Crumpet, at index 7, gets
			// 0.9 + 0.35 = 1.25 and 1.1 - 0.28 = 0.82.
			p.acceleration = 1.1f - 0.04f * i;
			// Braking from a stop asks the curve for a negative input, which reverses.
			p.speedCurve = AnimationCurve.EaseInOut(-1, -20, 1, 20);
			pm.kartPresets[i] = p;
		}
		pm.menuMusic = new Song { theSong = Parts.Clip("Menu Music", 60), volume = 0.8f };

		// These are only defaults. SettingsManager loads the saved bindings, and only bindings
		// that were never saved take these values.
		input.defaultKeyAccel = KeyCode.UpArrow;
		input.defaultKeyBrake = KeyCode.DownArrow;
		input.defaultKeySteer = new KeyAxis(KeyCode.RightArrow, KeyCode.LeftArrow);
		input.defaultKeyItemUse = KeyCode.LeftShift;
		input.defaultKeyItemAim = new KeyAxis(KeyCode.W, KeyCode.S);
		input.defaultKeyDrift = KeyCode.Space;
		input.defaultKeyBoost = KeyCode.LeftControl;
		input.defaultKeyCamX = new KeyAxis(KeyCode.D, KeyCode.A);
		input.defaultKeyCamY = new KeyAxis(KeyCode.E, KeyCode.Q);
		input.defaultKeyLookBack = KeyCode.B;
		input.defaultKeyPause = KeyCode.P;
		// The gamepad defaults follow the same actions as the keys above, with one gamepad input
		// for each action.
		input.defaultGamepadAccel = new GamepadInputPreset(InputMaster.GamepadInput.RT);
		input.defaultGamepadBrake = new GamepadInputPreset(InputMaster.GamepadInput.LT);
		input.defaultGamepadSteer = new GamepadInputPreset(InputMaster.GamepadInput.LeftStickX);
		input.defaultGamepadItemUse = new GamepadInputPreset(InputMaster.GamepadInput.LB);
		input.defaultGamepadItemAim = new GamepadInputPreset(InputMaster.GamepadInput.LeftStickY);
		input.defaultGamepadDrift = new GamepadInputPreset(InputMaster.GamepadInput.RB);
		input.defaultGamepadBoost = new GamepadInputPreset(InputMaster.GamepadInput.A);
		input.defaultGamepadCamX = new GamepadInputPreset(InputMaster.GamepadInput.RightStickX);
		input.defaultGamepadCamY = new GamepadInputPreset(InputMaster.GamepadInput.RightStickY);
		input.defaultGamepadLookBack = new GamepadInputPreset(InputMaster.GamepadInput.Y);
		input.defaultGamepadPause = new GamepadInputPreset(InputMaster.GamepadInput.Start);

		Parts.Audio(Parts.Make("Music", root.transform), null, true).gameObject.AddComponent<MusicPlayer>();
		// Unity UI needs an EventSystem for the buttons, sliders and dropdowns below to get input,
		// and this one sits on the root with the managers.
		Parts.Add<EventSystem>("EventSystem", root.transform);

		// The loading screen over everything, and the respawn warning.
		var loader = Parts.Ui("Loader", root.transform).AddComponent<Loader>();
		Image screen = Parts.Picture("Screen", loader.transform);
		screen.color = Color.black;
		// Loader's Fading moves this group's alpha toward 1 or 0 and reports true only while the
		// alpha is strictly between the two.
		loader.screen = screen.gameObject.AddComponent<CanvasGroup>();
		// Starting at 0 leaves the screen clear until Loader's first fade raises it toward black.
		loader.screen.alpha = 0;
		loader.warning = Parts.Label("Warning", loader.transform, "Back to the track!").gameObject;
		// Loader.Update sets this from respawnWarning every frame, so hiding it here covers only
		// the frames before that first runs.
		loader.warning.SetActive(false);

		// Passes the preset count, eight here, as the wrap size for the kart-select buttons.
		pm.mainMenuParent = Menu(root.transform, pm.kartPresets.Length);
		// Menu adds its MenuParent to the UIContainer's own object, so GetComponent on
		// mainMenuParent finds that container.
		pm.mainMenu = pm.mainMenuParent.GetComponent<UIContainer>();
		pm.hudContainer = HudCanvas(root.transform);
		pm.resultsContainer = ResultsCanvas(root.transform);
		pm.LoadSceneEvents = new UnityEvent();
		// A new UnityEvent replaces any earlier one, so LoadMenu is its only listener at this
		// point.
		pm.LoadSceneEvents.AddListener(pm.mainMenuParent.LoadMenu);
	}

	/// <summary>
	/// Each panel starts fully transparent through its own CanvasGroup. The CanvasGroup is added
	/// before T, so it is already present when T is added.
	/// </summary>
	static T Panel<T>(string name, Transform parent) where T : MenuGroup
	{
		GameObject go = Parts.Ui(name, parent);
		go.AddComponent<CanvasGroup>().alpha = 0;
		return go.AddComponent<T>();
	}

	/// <summary>A Back button, and Cancel doing the same.</summary>
	static void Back(MenuGroup panel, System.Action back)
	{
		Parts.Button("Back", panel.transform, back);
		// A new event replaces any earlier goBack, so the same back action is its only listener,
		// just as it is for the button.
		panel.goBack = new UnityEvent();
		panel.goBack.AddListener(back);
	}

	static MenuParent Menu(Transform root, int kartCount)
	{
		UIContainer canvas = Panel<UIContainer>("Menu", root);
		var menu = canvas.gameObject.AddComponent<MenuParent>();
		// The menu's sounds share one AudioSource on the canvas.
		menu.menuSnd = canvas.gameObject.AddComponent<SharedSnd>();
		menu.menuSnd.src = Parts.Audio(canvas.gameObject);
		// SharedSnd.PlayOneShot(int) picks a clip by index, so entry 0 is the Menu Select clip and
		// entry 1 is the Menu Back clip.
		menu.menuSnd.clips = new[] { Parts.Clip("Menu Select", 0.2f), Parts.Clip("Menu Back", 0.2f) };
		Image background = Parts.Picture("Background", canvas.transform);
		background.sprite = Parts.Sprite("Menu Background");
		menu.background = background.gameObject;

		MenuGroup main = Panel<MenuGroup>("Main", canvas.transform);
		MenuGroup karts = Panel<MenuGroup>("Kart Select", canvas.transform);
		TrackSettings track = Panel<TrackSettings>("Track Settings", canvas.transform);
		KeyControlMenu controls = Panel<KeyControlMenu>("Controls", canvas.transform);
		// Eleven slots, with the four built menus at 0 to 3 and Pause at 10.
		menu.allMenus = new MenuGroup[11];
		menu.allMenus[0] = main;
		menu.allMenus[1] = karts;
		menu.allMenus[2] = track;
		menu.allMenus[3] = controls;
		// i runs from 4 to 9, which makes six plain panels and leaves slot 10 for Pause.
		for (int i = 4; i < 10; i++) menu.allMenus[i] = Panel<MenuGroup>("Unused " + i, canvas.transform);
		MenuGroup pause = menu.allMenus[10] = Panel<MenuGroup>("Pause", canvas.transform);

		// 0 main
		Parts.Label("Title", main.transform, "Main Menu");
		main.firstSelected = Parts.Button("Play", main.transform, () => main.FadeToGroup(karts)).gameObject;
		Parts.Button("Controls", main.transform, () => main.FadeToGroup(controls));
		Parts.Button("Quit", main.transform, menu.QuitGame);

		// 1 kart select: the karts are shown by scene 1's MenuKartManager
		Parts.Label("Title", karts.transform, "Choose your driver");
		Parts.Button("Previous", karts.transform, () =>
		{
			// Looked up on every click, because MenuKartManager belongs to scene 1 and not to the
			// objects built here.
			var m = Object.FindObjectOfType<MenuKartManager>();
			// Adding kartCount keeps the sum non-negative before the %, since C# % keeps the sign
			// of the left side. With 8 karts, 0 becomes (0 + 7) % 8 = 7, and 5 becomes 4.
			m.activeKart = (m.activeKart + kartCount - 1) % kartCount;
		});
		Parts.Button("Next", karts.transform, () =>
		{
			var m = Object.FindObjectOfType<MenuKartManager>();
			// With 8 karts, 7 wraps to (7 + 1) % 8 = 0.
			m.activeKart = (m.activeKart + 1) % kartCount;
		});
		karts.firstSelected = Parts.Button("Choose", karts.transform, () =>
		{
			// ChooseKart runs before the fade, so the choice is made before the track settings
			// show.
			Object.FindObjectOfType<MenuKartManager>().ChooseKart();
			karts.FadeToGroup(track);
		}).gameObject;
		// Going back lets the driver be chosen again.
		void Unchoose(MenuGroup from, MenuGroup to)
		{
			// CancelChoose undoes ChooseKart, so both Back actions below leave the driver
			// unchosen.
			Object.FindObjectOfType<MenuKartManager>().CancelChoose();
			from.FadeToGroup(to);
		}
		// From kart select, Back returns to Main. From track settings, it returns to kart select,
		// where Choose picks the driver again.
		Back(karts, () => Unchoose(karts, main));

		// 2 track settings
		track.lapText = Parts.Label("Lap Text", track.transform, "Laps: 3");
		track.lapSlider = Parts.Slider("Laps", track.transform, 1, 10, 3);
		Parts.Label("Difficulty Text", track.transform, "Difficulty");
		track.difficulty = Parts.Slider("Difficulty", track.transform, 0, 10, 5);
		track.firstSelected = Parts.Button("Race", track.transform, track.LoadRace).gameObject;
		Back(track, () => Unchoose(track, karts));

		// 3 controls: dropdown i matches case i of KeyControlMenu
		string[] actions = { "Accelerate", "Brake", "Steer Left", "Steer Right", "Use Item", "Aim Forward", "Aim Back", "Drift",
			"Boost", "Camera Left", "Camera Right", "Camera Forward", "Camera Back", "Look Back", "Pause" };
		// Fifteen dropdowns, one for each action, stored on the panel in the same order as
		// actions.
		Dropdown[] d = controls.dropdowns = new Dropdown[actions.Length];
		for (int i = 0; i < actions.Length; i++)
		{
			d[i] = Parts.Ui(actions[i], controls.transform).AddComponent<Dropdown>();
			// captionText is the Text in which a Unity Dropdown shows its chosen option.
			d[i].captionText = Parts.Label("Label", d[i].transform);
		}
		// Each listener receives the newly chosen option index from onValueChanged. The listeners
		// must follow the order of actions; for example, d[2], Steer Left, goes to
		// UpdateSteerLeftInput.
		d[0].onValueChanged.AddListener(controls.UpdateAccelInput);
		d[1].onValueChanged.AddListener(controls.UpdateBrakeInput);
		d[2].onValueChanged.AddListener(controls.UpdateSteerLeftInput);
		d[3].onValueChanged.AddListener(controls.UpdateSteerRightInput);
		d[4].onValueChanged.AddListener(controls.UpdateItemUseInput);
		d[5].onValueChanged.AddListener(controls.UpdateItemAimForwardInput);
		d[6].onValueChanged.AddListener(controls.UpdateItemAimBackInput);
		d[7].onValueChanged.AddListener(controls.UpdateDriftInput);
		d[8].onValueChanged.AddListener(controls.UpdateBoostInput);
		d[9].onValueChanged.AddListener(controls.UpdateCamLeftInput);
		d[10].onValueChanged.AddListener(controls.UpdateCamRightInput);
		d[11].onValueChanged.AddListener(controls.UpdateCamForwardInput);
		d[12].onValueChanged.AddListener(controls.UpdateCamBackInput);
		d[13].onValueChanged.AddListener(controls.UpdateLookBackInput);
		d[14].onValueChanged.AddListener(controls.UpdatePauseInput);
		controls.firstSelected = d[0].gameObject;
		Parts.Button("Apply", controls.transform, controls.ApplySettings);
		Parts.Button("Reset", controls.transform, controls.ResetInput);
		// No CancelChoose here, because the only way into Controls is from Main, before any driver
		// is chosen.
		Back(controls, () => controls.FadeToGroup(main));

		// 10 pause
		Parts.Label("Title", pause.transform, "Paused");
		pause.firstSelected = Parts.Button("Resume", pause.transform, menu.Unpause).gameObject;
		Parts.Button("Restart", pause.transform, menu.RestartRace);
		Parts.Button("Main Menu", pause.transform, menu.GoToMainMenu);
		// Pause has no Back button, and going back from it (its goBack) calls Unpause.
		pause.goBack = new UnityEvent();
		pause.goBack.AddListener(menu.Unpause);

		// Two entries, the Main panel's first selection and then the Pause panel's.
		menu.firstSelects = new[] { main.firstSelected, pause.firstSelected };
		return menu;
	}

	static UIContainer HudCanvas(Transform root)
	{
		UIContainer canvas = Panel<UIContainer>("HUD", root);
		Hud hud = canvas.gameObject.AddComponent<Hud>();
		Transform t = canvas.transform;

		hud.boostSlider = Parts.Slider("Boost", t, 0, 1, 0, false);
		hud.boostSliderImage = Parts.Picture("Boost Fill", hud.boostSlider.transform);
		hud.sliderFull = Parts.Sprite("Boost Full");
		hud.sliderEmpty = Parts.Sprite("Boost Empty");
		hud.posText = Parts.Label("Place", t);
		hud.lapText = Parts.Label("Lap", t);
		hud.doughBack = Parts.Picture("Dough Back", t);
		hud.doughText = Parts.Label("Dough", hud.doughBack.transform);
		hud.chargeImage = Parts.Sprite("Dough Charged");
		hud.unchargeImage = Parts.Sprite("Dough Uncharged");
		hud.timeText = Parts.Label("Time", t);
		hud.lapTimeText = Parts.Label("Lap Time", t);

		hud.itemBack = Parts.Picture("Item Back", t);
		hud.chargeColorItem = new Color(1, 0.8f, 0.2f);
		hud.unchargeColorItem = Color.white;
		hud.itemBlur = Parts.Picture("Item Blur", hud.itemBack.transform);
		// The item pictures start disabled, so an empty item slot shows only its back.
		hud.itemBlur.enabled = false;
		hud.unchargedBlur = Parts.Sprite("Blur");
		hud.chargedBlur = Parts.Sprite("Blur Charged");
		hud.maxBlurPos = 400;
		hud.itemImage = Parts.Picture("Item", hud.itemBack.transform);
		hud.itemImage.enabled = false;
		// Icon i and charged icon i come from the same name, so the two arrays line up by index
		// across all nine items.
		string[] items = { "Blueberry", "Butter", "Dough Ball", "Egg", "Salt", "Syrup", "Shield", "Mug", "Burner" };
		hud.itemIcons = new Sprite[items.Length];
		hud.chargedItemIcons = new Sprite[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			hud.itemIcons[i] = Parts.Sprite(items[i]);
			hud.chargedItemIcons[i] = Parts.Sprite(items[i] + " Charged");
		}
		hud.itemUseCircle = Parts.Picture("Item Meter", hud.itemBack.transform);
		hud.itemUseCircle.enabled = false;
		hud.unchargedItemUseCircle = Parts.Sprite("Meter");
		hud.chargedItemUseCirlce = Parts.Sprite("Meter Charged");

		hud.countdownText = Parts.Label("Countdown", t);
		// GlobalControl's countdown calls hud.Countdown with 0 and then 1 to 3, one second apart,
		// once loading ends.
		hud.countdownText.enabled = false;
		// The Hud keeps the label's RectTransform. GlobalControl starts Hud.ShowFinalLap from the
		// player kart's finalLapEvent.
		hud.finalLapText = Parts.Label("Final Lap", t, "Final Lap!").rectTransform;
		hud.finalLapText.gameObject.SetActive(false);
		return canvas;
	}

	static UIContainer ResultsCanvas(Transform root)
	{
		UIContainer canvas = Panel<UIContainer>("Results", root);
		var results = canvas.gameObject.AddComponent<RaceResults>();
		Transform t = canvas.transform;

		Parts.Label("Title", t, "Results");
		// Eight slots, the same count as the names in the preset list.
		results.charIcons = new ResultsIcon[8];
		Sprite playerBack = Parts.Sprite("Player Back"), aiBack = Parts.Sprite("AI Back");
		for (int i = 0; i < results.charIcons.Length; i++)
		{
			Image back = Parts.Picture("Icon " + (i + 1), t);
			Parts.Picture("Character", back.transform);
			results.charIcons[i] = back.gameObject.AddComponent<ResultsIcon>();
			// All eight icons share the same two back sprites.
			results.charIcons[i].playerBack = playerBack;
			results.charIcons[i].aiBack = aiBack;
		}
		results.pos = Parts.Label("Place", t);
		results.raceTimeText = Parts.Label("Race Time", t);
		results.bestLapText = Parts.Label("Best Lap", t);

		// The buttons sit on a panel of their own, shown whenever the results are.
		GameObject buttons = Parts.Ui("Results Menu", t);
		// Built by hand instead of through Panel, so this CanvasGroup keeps Unity's default alpha
		// of 1. It is also left out of the menu's allMenus list.
		buttons.AddComponent<CanvasGroup>();
		buttons.AddComponent<MenuGroup>();
		Parts.Button("Restart", buttons.transform, results.RestartRace);
		Parts.Button("Main Menu", buttons.transform, results.GoToMainMenu);
		return canvas;
	}
}
