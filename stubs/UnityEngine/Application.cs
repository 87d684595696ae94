// Stands in for Unity's Application, Time, PlayerPrefs, Cursor, Debug and Gizmos (which draw nothing).
// LoadLevel asks the host to load a scene at the end of the frame; PlayerPrefs live in a text file.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		/// <summary>
		/// Always false here, while Unity returns true when running inside the Editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static void LoadLevel(int index) { Host.pendingLevel = index; }
		public static void Quit() { Host.quitRequested = true; }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float timeScale { get; set; } = 1;

		internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = 0; fixedDeltaTime = 0.02f; timeScale = 1; }
	}

	public static class PlayerPrefs
	{
		static string path = "playerprefs.txt";
		static Dictionary<string, string> values;

		internal static void Open(string file) { path = file; values = null; }
		internal static void Reset() { values = null; }

		static Dictionary<string, string> Values()
		{
			if (values == null)
			{
				values = new Dictionary<string, string>();
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						int split = line.IndexOf('=');
						if (split > 0) values[line.Substring(0, split)] = line.Substring(split + 1);
					}
			}
			return values;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Values().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { Values()[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0) { return Values().TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }
		public static void SetFloat(string key, float value) { Values()[key] = value.ToString("R", CultureInfo.InvariantCulture); }
		public static void Save() { File.WriteAllLines(path, Values().Select(p => p.Key + "=" + p.Value)); }
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class Debug
	{
		/// <summary>
		/// Draws nothing here, where Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	/// <summary>Draws nothing: there is no scene view.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
