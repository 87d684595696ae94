// Stands in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and
// ScriptableObject, with Unity's null for destroyed objects, Instantiate, Find and the GetComponent
// family. Objects live in the Host's lists, and the Host sends their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;
		public string name
		{
			get { return this is Component c && c.go != null ? c.go.name : objectName; }
			set { if (this is Component c && c.go != null) c.go.name = value; else objectName = value; }
		}

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return Cloner.Clone(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Cloner.Clone(original, position, rotation); }

		public static void Destroy(Object obj)
		{
			// Destruction takes effect at once and sends no OnDisable or OnDestroy, unlike Unity's
			// Destroy, which removes the object later in the frame and sends both to its scripts.
			if (!obj) return;
			if (obj is GameObject go) Host.DestroyObject(go);
			else if (obj is Transform t) Host.DestroyObject(t.gameObject);
			else if (obj is Component c) Host.DestroyComponent(c);
			else obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			// Marks the root of any object as kept; Unity keeps only root GameObjects and warns
			// when given a child.
			go.transform.root.gameObject.kept = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return Host.Find<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Host.Find<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, isAsset, kept;
		public int layer;
		public string tag = "Untagged";

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = Host.makingAssets;
			Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(t);
			Host.Register(this);
			foreach (Type type in components) if (type != typeof(RectTransform)) AddComponent(type);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			// Neither this nor setting enabled sends OnEnable or OnDisable, which Unity sends to
			// the scripts affected by such a change.
			if (active == value) return;
			if (!value) Host.StopCoroutinesIn(this);
			active = value;
			if (value) Host.AwakeHierarchy(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			Host.Added(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T found) return found;
			return default(T);
		}
		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }
		public bool CompareTag(string t) { return tag == t; }
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return Collect<T>(transform).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return Collect<T>(transform).ToArray(); }

		/// <summary>The T's on t's active objects, t first, then its children depth first.</summary>
		static IEnumerable<T> Collect<T>(Transform t)
		{
			if (!t.gameObject.activeInHierarchy) yield break;
			foreach (Component c in t.gameObject.components) if (c is T found) yield return found;
			foreach (Transform child in t.children)
				foreach (T found in Collect<T>(child)) yield return found;
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public bool isActiveAndEnabled { get { return isEnabled && !destroyed && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal int serial;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName)
		{
			var m = Host.FindMethod(GetType(), methodName);
			return Host.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}
		public void StopCoroutine(string methodName) { Host.StopCoroutines(c => c.owner == this && c.methodName == methodName); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T obj = Activator.CreateInstance<T>();
			obj.name = typeof(T).Name;
			return obj;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waiting;
		internal float resumeTime;
		internal int frame, fixedStep;
		internal bool done;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { }
}
