// Test helper: starts the game as the example does, on a fresh host and PlayerPrefs file, with the
// game's statics back at their first values, and steps it with the example's typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
	static Dictionary<FieldInfo, object> firstStatics;
	protected readonly string prefsFile = Path.GetTempFileName();

	protected Play() { RestoreStatics(); }

	/// <summary>Puts the game's statics back at their values before the first test.</summary>
	static void RestoreStatics()
	{
		var fields = typeof(Kart).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(f => !f.IsLiteral && !f.IsInitOnly);
		if (firstStatics == null) firstStatics = fields.ToDictionary(f => f, f => f.GetValue(null));
		else foreach (var pair in firstStatics) pair.Key.SetValue(null, pair.Value);
	}

	/// <summary>Starts the game as a new run would; the splash gives way to the main menu after 3 s.</summary>
	protected void Start(bool toMenu = true)
	{
		RestoreStatics();
		Game.Start(prefsFile);
		if (toMenu) Do("wait 4");
	}

	/// <summary>From the main menu to a race of the given laps on the given kart, through the menus;
	/// returns when the race scene has loaded, with the countdown about to run.</summary>
	protected void StartRace(int laps = 1, int kart = 0)
	{
		Start();
		Do("click Play", "wait 0.3");
		for (int i = 0; i < kart; i++) Do("click Next");
		Do("wait 0.2", "click Choose", "wait 0.3", "slide Laps " + laps, "click Race", "wait 0.5");
	}

	protected string Do(params string[] commands)
	{
		return string.Concat(commands.Select(Game.Do));
	}

	protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	public void Dispose()
	{
		Assert.Empty(Host.exceptions);
		File.Delete(prefsFile);
	}
}
