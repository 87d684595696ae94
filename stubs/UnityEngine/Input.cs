// Stands in for Unity's Input: keys, buttons, axes and mouse buttons read from the states that the
// host sets (Host.SetKey and the rest). Every name is valid and reads 0 or false until set; "down"
// and "up" are the edges since the last frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>(), heldLastFrame = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		internal static void Set(string name, bool down) { if (down) held.Add(name); else held.Remove(name); }
		internal static void EndFrame() { heldLastFrame.Clear(); heldLastFrame.UnionWith(held); }
		internal static void Reset() { held.Clear(); heldLastFrame.Clear(); axes.Clear(); }

		static bool Down(string name) { return held.Contains(name) && !heldLastFrame.Contains(name); }
		static bool Up(string name) { return !held.Contains(name) && heldLastFrame.Contains(name); }

		public static bool GetKey(KeyCode key) { return held.Contains("key " + (int)key); }
		public static bool GetKeyDown(KeyCode key) { return Down("key " + (int)key); }
		public static bool GetButton(string name) { return held.Contains("button " + name); }
		public static bool GetButtonDown(string name) { return Down("button " + name); }
		public static bool GetButtonUp(string name) { return Up("button " + name); }
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0; }
		public static bool GetMouseButtonDown(int button) { return Down("mouse " + button); }
	}

	/// <summary>Unity's key numbers, which saved bindings hold.</summary>
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
		JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
	}
}
