// The start's host part: sets what Unity's project settings would hold, registers the scene builders,
// loads the splash and carries out typed commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets up and drives the game from a console. Start names the physics layers and sets which pairs
/// ignore each other, fixes script order and the random seed, points the host at a prefs file and
/// the scene builders, and loads the first scene. Main then reads commands line by line and passes
/// each to Do, which acts through Host by stepping frames, setting keys and buttons, or making a UI
/// change inside Host.Point. The UI commands find controls only on panels that ShownPanels reports
/// as visible, and refuse when that panel's CanvasGroup is not interactable.
/// </summary>
public static class Game
{
	/// <summary>
	/// These layer numbers also serve as bit shifts in masks; 1 &lt;&lt; Walls, for example, is
	/// 256.
	/// </summary>
	public const int Walls = 8, Items = 9, KartBox = 10, KartTrigger = 11;

	public static void Start(string playerPrefsFile)
	{
		Host.Reset();
		Host.SetLayerName(Walls, "Walls");
		Host.SetLayerName(Items, "Items");
		Host.SetLayerName(KartBox, "Kart Box Collider");
		Host.SetLayerName(KartTrigger, "Kart Item Trigger");
		// The layer matrix: the kart's item trigger meets only items, fortune cookies and dough.
		foreach (int layer in new[] { 0, Walls, KartBox, KartTrigger }) Physics.IgnoreLayerCollision(KartTrigger, layer);
		// Items leave from inside their kart's box, and only meet karts through the item trigger.
		Physics.IgnoreLayerCollision(Items, KartBox);
		// Lower numbers run first: input, then karts, then race control.
		Host.executionOrder[typeof(InputMaster)] = -200;
		Host.executionOrder[typeof(Kart)] = -100;
		// The race is over before the HUD reads the lap times, which stop at the last lap.
		Host.executionOrder[typeof(GlobalControl)] = -50;
		// A fixed seed makes the random draws start the same way on each run.
		UnityEngine.Random.InitState(1);
		Host.PlayerPrefsFile = playerPrefsFile;
		Host.scenes[0] = Splash.Build;
		Host.scenes[1] = Menu.Build;
		Host.scenes[2] = Race.Build;
		Host.LoadFirstScene();
	}

	public static void Main(string[] args)
	{
		// With no argument, the prefs go to playerprefs.txt.
		Start(args.Length > 0 ? args[0] : "playerprefs.txt");
		Console.WriteLine("Loaded level " + Application.loadedLevel);
		int level = Application.loadedLevel;
		string line;
		while (!Host.quitRequested && (line = Console.ReadLine()) != null)
		{
			string answer = Do(line);
			if (answer.Length > 0) Console.Write(answer);
			// The loaded level is reported after any command that changed it.
			if (Application.loadedLevel != level) Console.WriteLine("Loaded level " + (level = Application.loadedLevel));
		}
	}

	/// <summary>Carries out one typed command and returns what it prints.</summary>
	public static string Do(string command)
	{
		// Runs of spaces count as one, so rest is the words after the first joined by single
		// spaces; "click  Start  Race" gives "Start Race".
		string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return "";
		string rest = string.Join(" ", words.Skip(1));
		switch (words[0])
		{
			case "wait": Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); return "";
			case "hold": Host.SetKey(Key(rest), true); return "";
			case "release": Host.SetKey(Key(rest), false); return "";
			// Both tap and button hold the input for one step, then release it for one more.
			case "tap": Host.SetKey(Key(rest), true); Host.Step(); Host.SetKey(Key(rest), false); Host.Step(); return "";
			case "button": Host.SetButton(rest, true); Host.Step(); Host.SetButton(rest, false); Host.Step(); return "";
			case "click": return Click(rest);
			case "pick": return Pick(int.Parse(words[1]), int.Parse(words[2]));
			case "slide": return Slide(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
			case "look": return Look.Screen() + Look.View();
			case "quit": Application.Quit(); return "";
		}
		return "Unknown command: " + words[0] + "\n";
	}

	/// <summary>
	/// Key names ignore case, so leftarrow and LeftArrow both parse.
	/// </summary>
	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

	/// <summary>The panels shown now, whose CanvasGroup a pointer reaches.</summary>
	public static MenuGroup[] ShownPanels()
	{
		return UnityEngine.Object.FindObjectsOfType<MenuGroup>()
			.Where(g => !(g is UIContainer) && g.GetComponent<CanvasGroup>().alpha > 0 && Container(g)).ToArray();
	}

	static bool Container(MenuGroup g)
	{
		// A panel counts as hidden when any ancestor's CanvasGroup has alpha 0, even if its own
		// group is visible.
		for (Transform t = g.transform.parent; t != null; t = t.parent)
			if (t.GetComponent<CanvasGroup>() is CanvasGroup c && c.alpha == 0) return false;
		return true;
	}

	static T Find<T>(string name) where T : Component
	{
		// Takes the first name match across the shown panels, so a name that appears on two panels
		// finds only one of them.
		return ShownPanels().SelectMany(p => p.GetComponentsInChildren<T>()).FirstOrDefault(c => c.name == name);
	}

	static string Click(string name)
	{
		Button button = Find<Button>(name);
		if (button == null) return "No button " + name + " on a shown panel\n";
		CanvasGroup group = button.GetComponentInParentGroup();
		if (!group.interactable) return "The panel of " + name + " does not answer now\n";
		Host.Point(button.onClick.Invoke);
		Host.Step();
		return "";
	}

	static string Pick(int index, int option)
	{
		// index counts dropdowns within a single panel: the first shown panel with more than index
		// of them is used.
		MenuGroup panel = ShownPanels().FirstOrDefault(p => p.GetComponentsInChildren<Dropdown>().Length > index);
		if (panel == null) return "No dropdown " + index + " on a shown panel\n";
		if (!panel.GetComponent<CanvasGroup>().interactable) return "The panel does not answer now\n";
		Host.Point(() => panel.GetComponentsInChildren<Dropdown>()[index].value = option);
		Host.Step();
		return "";
	}

	static string Slide(string name, float value)
	{
		Slider slider = Find<Slider>(name);
		if (slider == null) return "No slider " + name + " on a shown panel\n";
		if (!slider.GetComponentInParentGroup().interactable) return "The panel of " + name + " does not answer now\n";
		Host.Point(() => slider.value = value);
		Host.Step();
		return "";
	}

	static CanvasGroup GetComponentInParentGroup(this Component c)
	{
		// Walks up from the control itself to the nearest MenuGroup that is not a UIContainer, and
		// returns that object's CanvasGroup.
		for (Transform t = c.transform; t != null; t = t.parent)
			if (t.GetComponent<MenuGroup>() is MenuGroup g && !(g is UIContainer)) return t.GetComponent<CanvasGroup>();
		return null;
	}
}
