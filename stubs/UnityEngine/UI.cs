// Stands in for Unity's UI and events as plain state: Image, Text, Slider, Dropdown, Button,
// CanvasGroup, the EventSystem's selection, and UnityEvent with its listeners. Nothing is drawn; the
// host clicks, slides and picks through the same members a pointer would reach.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool interactable = true, blocksRaycasts = true;
	}
}

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent
	{
		[SerializeField] List<Action> listeners = new List<Action>();
		public void AddListener(Action call) { listeners.Add(call); }
		public void RemoveListener(Action call) { listeners.Remove(call); }
		public void Invoke() { foreach (Action call in listeners.ToArray()) call(); }
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		[SerializeField] List<Action<T0>> listeners = new List<Action<T0>>();
		public void AddListener(Action<T0> call) { listeners.Add(call); }
		public void RemoveListener(Action<T0> call) { listeners.Remove(call); }
		public void Invoke(T0 arg) { foreach (Action<T0> call in listeners.ToArray()) call(arg); }
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }

		/// <summary>What the pointer set off between frames, as the input module takes it.</summary>
		internal static readonly Queue<Action> pointer = new Queue<Action>();

		void Awake() { current = this; }
		// Unity's input module runs the pointer's events inside the frame, after that frame's Starts.
		void Update() { while (pointer.Count > 0) pointer.Dequeue()(); }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Button : Behaviour
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class Slider : Behaviour
	{
		public float minValue, maxValue = 1;
		public bool wholeNumbers;
		float current;
		public float value
		{
			get { return current; }
			set { current = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue); }
		}
	}

	public class Dropdown : Behaviour
	{
		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}

		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		public List<OptionData> options = new List<OptionData>();
		public Text captionText;
		public DropdownEvent onValueChanged = new DropdownEvent();
		int current;
		public int value
		{
			get { return current; }
			set
			{
				if (current == value) return;
				current = value;
				if (captionText != null && value >= 0 && value < options.Count) captionText.text = options[value].text;
				onValueChanged.Invoke(value);
			}
		}
	}
}
