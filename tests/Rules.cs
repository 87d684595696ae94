// Helper for the rule tests: a host cleared of the last test's objects, and objects built with their
// fields set before Awake, as a scene holds them.
using System;
using UnityEngine;

public abstract class Rules : Play
{
	protected Rules()
	{
		Host.Reset();
		Host.PlayerPrefsFile = prefsFile;
	}

	protected static T Awoken<T>(Action<T> set = null) where T : MonoBehaviour
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T t = go.AddComponent<T>();
		set?.Invoke(t);
		go.SetActive(true);
		return t;
	}

	/// <summary>A kart without its parts, whose own messages do not run.</summary>
	protected static Kart BareKart()
	{
		Kart kart = new GameObject("Kart").AddComponent<Kart>();
		kart.enabled = false;
		return kart;
	}

	/// <summary>A prefab: outside the scene until an ItemManager pools copies of it.</summary>
	protected static GameObject Prefab<T>(bool body) where T : Item
	{
		Host.makingAssets = true;
		var go = new GameObject(typeof(T).Name);
		if (body)
		{
			go.AddComponent<Rigidbody>();
			go.AddComponent<BoxCollider>();
		}
		go.AddComponent<T>();
		Host.makingAssets = false;
		return go;
	}

	protected static ItemManager Pool(GameObject prefab, int size)
	{
		return Awoken<ItemManager>(m => { m.items = new[] { new ItemPrefab { usedItem = prefab } }; m.poolSize = size; });
	}

	protected static ItemLaunchProperties Props(Kart kart)
	{
		return new ItemLaunchProperties { theKart = kart, trans = kart.transform, launchRotation = Quaternion.identity };
	}
}
