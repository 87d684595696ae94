// What `look` prints: the screen (the shown panels with their texts, buttons, sliders and dropdown
// captions, the HUD, the results, the respawn warning) and the view (the karts, the kart select's kart
// on show and the items out in the world).
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns the running game into text for the look command, reading live objects without changing
/// them. Screen writes the loaded level, then each shown panel, the HUD and results containers when
/// they are visible, and the respawn warning when it is active, with Panel building one line for
/// each. View writes one line per kart in race order, one per menu kart on show, and one per item
/// in the world.
/// </summary>
static class Look
{
	public static string Screen()
	{
		var s = new StringBuilder();
		// loadedLevel is a scene number from Game.Start: 0 is the splash, 1 the menu and 2 the
		// race.
		s.AppendLine("Level " + Application.loadedLevel + (PersistentManager.paused ? " (paused)" : ""));
		foreach (MenuGroup panel in Game.ShownPanels())
			s.Append(Panel("Panel " + panel.name, panel.transform));
		foreach (UIContainer container in new[] { PersistentManager.hudContainerStatic, PersistentManager.resultsContainerStatic })
			if (container && container.GetComponent<CanvasGroup>().alpha > 0)
				s.Append(Panel(container.name, container.transform));
		Loader loader = Object.FindObjectOfType<Loader>();
		if (loader && loader.warning.activeInHierarchy) s.Append(Panel(loader.warning.name, loader.warning.transform));
		return s.ToString();
	}

	static string Panel(string title, Transform root)
	{
		var s = new StringBuilder(title + ":");
		// GetComponentsInChildren includes the root and skips inactive objects, so hidden controls
		// are not printed.
		foreach (Component c in root.GetComponentsInChildren<Component>())
		{
			switch (c)
			{
				// Texts under a Button or a Dropdown are left out, since the button prints its
				// name and the dropdown its caption. Rich-text tags are stripped, so "<b>Go</b>"
				// prints as Go.
				case Text t when t.enabled && t.text.Length > 0 && !t.transform.parent.GetComponent<Button>() && !t.transform.parent.GetComponent<Dropdown>():
					s.Append(" " + Regex.Replace(t.text, "<[^>]*>", "") + ";"); break;
				case Button b: s.Append(" [" + b.name + "]"); break;
				case Slider sl: s.Append(" " + sl.name + "=" + sl.value); break;
				case Dropdown d: s.Append(" " + d.name + ":" + d.captionText.text); break;
				case Image i when i.enabled && i.sprite != null: s.Append(" " + i.name + "(" + i.sprite.name + ")"); break;
			}
		}
		return s.AppendLine().ToString();
	}

	public static string View()
	{
		var s = new StringBuilder();
		// Lap and place are stored from 0 and printed from 1. An itemType of −1 means the kart
		// holds nothing.
		foreach (Kart kart in Object.FindObjectsOfType<Kart>().OrderBy(k => k.racePosition))
		{
			Vector3 p = kart.rotator ? kart.rotator.position : kart.transform.position;
			// The printed item is the holder's name, looked up by type index in the kart's item
			// list.
			string item = kart.itemType > -1 ? kart.im.items[kart.itemType].holder.name : "none";
			s.AppendLine(string.Format("{0} {1} at ({2:0.0}, {3:0.0}) speed {4:0.0} lap {5} place {6} item {7} dough {8}{9}{10}{11}",
				kart.preset ? kart.preset.charName : kart.name, kart.isAi ? "AI" : "player", p.x, p.z, kart.velMag, kart.lap + 1,
				kart.racePosition + 1, item, kart.doughBits, kart.spinningOut ? " spinning" : "", kart.respawning ? " respawning" : "",
				kart.finishedRace ? " finished" : ""));
		}
		// The kart select's kart on show, chosen once the choice has made its driver cheer.
		foreach (MenuKart shown in Object.FindObjectsOfType<MenuKart>())
			s.AppendLine(shown.preset.charName + " on show" + (Chosen(shown) ? " chosen" : ""));
		foreach (Item item in Object.FindObjectsOfType<Item>())
			s.AppendLine(string.Format("{0} at ({1:0.0}, {2:0.0}, {3:0.0})", item.GetType().Name, item.transform.position.x, item.transform.position.y, item.transform.position.z));
		return s.ToString();
	}

	static bool Chosen(MenuKart shown)
	{
		var manager = shown.transform.parent.GetComponent<MenuKartManager>();
		// kartChosen is a non-public field, read by reflection. The kart counts as chosen only
		// when that field is set and the driver's Animator has Hit Success true.
		return (bool)typeof(MenuKartManager).GetField("kartChosen", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager)
			&& shown.GetComponentInChildren<Animator>().GetBool("Hit Success");
	}
}
