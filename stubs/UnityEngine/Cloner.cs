// Stands in for Unity's Instantiate: clones a GameObject hierarchy with its serialized fields (public
// or [SerializeField], not static, const, readonly or [NonSerialized]), pointing references inside the
// original hierarchy at their counterparts in the clone, then runs Awake on the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		public static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
		{
			// Only a GameObject or a Component can be cloned in this stub: any other Object leaves
			// source null and throws below, unlike Unity's Instantiate, which also copies assets
			// such as a Material or ScriptableObject.
			GameObject source = original is Component c ? c.gameObject : original as GameObject;
			var map = new Dictionary<Object, Object>();
			Host.holdAwake++;
			GameObject root;
			try
			{
				root = CopyObjects(source.transform, null, map);
				foreach (var pair in map)
					if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
				root.name = source.name + "(Clone)";
				Transform t = root.transform;
				t.localPosition = position ?? source.transform.position;
				t.localRotation = rotation ?? source.transform.rotation;
			}
			finally { Host.holdAwake--; }
			// Only Awake is sent here; Unity's Instantiate also sends OnEnable to each enabled
			// script on an active clone.
			Host.AwakeHierarchy(root);
			return (T)map[original];
		}

		static GameObject CopyObjects(Transform from, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject src = from.gameObject;
			GameObject go = new GameObject(src.name, from is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			go.layer = src.layer;
			go.tag = src.tag;
			go.active = src.active;
			Transform t = go.transform;
			if (parent != null) t.AttachTo(parent);
			t.localPosition = from.localPosition;
			t.localRotation = from.localRotation;
			t.localScale = from.localScale;
			map[src] = go;
			map[from] = t;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				go.Attach(copy);
				Host.Added(copy);
				map[c] = copy;
			}
			foreach (Transform child in from.children) CopyObjects(child, t, map);
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type type = from.GetType(); type != null && type != typeof(Component) && type != typeof(Object) && type != typeof(object); type = type.BaseType)
			{
				bool engine = type.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (engine && (type == typeof(MonoBehaviour) || f.FieldType == typeof(GameObject) && f.Name == "go")) continue;
					f.SetValue(to, Map(f.GetValue(from), map));
				}
			}
		}

		static object Map(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case Array array:
					Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++) newArray.SetValue(Map(array.GetValue(i), map), i);
					return newArray;
				case IList list when value.GetType().IsGenericType:
					IList newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) newList.Add(Map(item, map));
					return newList;
			}
			Type type = value.GetType();
			if (type.IsClass && type != typeof(string) && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type))
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
