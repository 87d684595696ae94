// Small makers for what the scenes hold: objects under a parent, boxes with colliders, and blank
// placeholder art (silent clips, empty sprites, meshes and materials).
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the makers the scene builders share: plain objects under a parent, sized collider boxes,
/// blank assets named for their use, audio sources and basic UI controls. Positions given to Make,
/// Add and Box are local, so a child's numbers are measured from its parent.
/// </summary>
static class Parts
{
	public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		// Parenting with worldPositionStays false and then setting localPosition makes x, y and z
		// local to the parent. With no parent they are world coordinates.
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Make(name, parent).AddComponent<T>();
	}

	/// <summary>A box with a BoxCollider of the given size, centred at pos, on a layer.</summary>
	public static BoxCollider Box(string name, Transform parent, Vector3 pos, Vector3 size, int layer = 0, bool trigger = false)
	{
		GameObject go = Make(name, parent, pos.x, pos.y, pos.z);
		go.layer = layer;
		var box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// Mono at 44100 Hz, so a clip has seconds × 44100 samples: 44100 for the default one second,
	/// 22050 for half a second.
	/// </summary>
	public static AudioClip Clip(string name, float seconds = 1) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }
	public static Sprite Sprite(string name) { return new Sprite { name = name }; }
	public static Mesh Mesh(string name) { return new Mesh { name = name }; }
	public static Material Material(string name) { return new Material { name = name }; }

	public static AudioSource Audio(GameObject go, AudioClip clip = null, bool loop = false)
	{
		var src = go.AddComponent<AudioSource>();
		src.clip = clip;
		src.loop = loop;
		return src;
	}

	/// <summary>A UI object with a RectTransform.</summary>
	public static GameObject Ui(string name, Transform parent)
	{
		// Passing RectTransform to the constructor gives the object a RectTransform from the
		// start, which the UI components added later need.
		var go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	public static Text Label(string name, Transform parent, string text = "")
	{
		var label = Ui(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	public static Image Picture(string name, Transform parent)
	{
		return Ui(name, parent).AddComponent<Image>();
	}

	public static Button Button(string name, Transform parent, Action onClick)
	{
		var button = Ui(name, parent).AddComponent<Button>();
		// The label child is named Text and shows the button's own name; Look skips it and prints
		// the button name instead.
		Label("Text", button.transform, name);
		button.onClick.AddListener(onClick);
		return button;
	}

	public static Slider Slider(string name, Transform parent, float min, float max, float value, bool wholeNumbers = true)
	{
		var slider = Ui(name, parent).AddComponent<Slider>();
		// The range and whole-number mode are set before the value, so the value is clamped and
		// rounded against them; 2.6 with wholeNumbers on becomes 3.
		slider.minValue = min;
		slider.maxValue = max;
		slider.wholeNumbers = wholeNumbers;
		slider.value = value;
		return slider;
	}
}
