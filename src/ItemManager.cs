/*
 * Creates a fixed pool of inactive instances for each item prefab when the manager wakes, then
 * hands instances out and takes them back without instantiating during play. Each instance's Item
 * component receives the manager, its pool index and its index inside the pool, which
 * DeactivateItem later uses to find it again. When every instance is in use, ActivateItem reuses
 * the one spawned longest ago.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemManager : MonoBehaviour 
{
	public ItemPrefab[] items;
	[System.NonSerialized]
	public ItemPool[] pools;

	public int poolSize;

	private void Awake()
	{
		// pools lines up with items by index; an entry with no usedItem leaves its slot null.
		pools = new ItemPool[items.Length];
		for (int i = 0; i < items.Length; i++) 
		{
			if (items [i].usedItem)
			{
				pools[i] = new ItemPool();
				for (int ii = 0; ii < poolSize; ii++) 
				{
					pools[i].instances.Add(Instantiate(items[i].usedItem, Vector3.zero, Quaternion.identity));
					pools[i].instances[pools[i].instances.Count - 1].GetComponent<Item>().im = this;
					pools[i].instances[pools[i].instances.Count - 1].GetComponent<Item>().poolIndex = i;
					// instanceIndex equals the instance's position in instances, which stays valid
					// because instances is only appended to here.
					pools[i].instances[pools[i].instances.Count - 1].GetComponent<Item>().instanceIndex = pools[i].instances.Count - 1;
					pools[i].instances[pools[i].instances.Count - 1].SetActive(false);
					pools[i].availableItems.Add(pools[i].instances[pools[i].instances.Count - 1]);
				}
			}
		}
	}

	public void DeactivateItem(Item doneThing)
	{
		pools [doneThing.poolIndex].DeactivateItem (doneThing.instanceIndex);
	}
}

[System.Serializable]
public class ItemPrefab
{
	public GameObject usedItem;
	public GameObject holder;
	[Range(0, 1)]
	public float[] positionChances = new float[8];
}

public class ItemPool
{
	public List<GameObject> instances = new List<GameObject>();
	public List<GameObject> availableItems = new List<GameObject>();
	public List<GameObject> spawnedItems = new List<GameObject>();

	/// <summary>
	/// Takes the first inactive instance in instances order; if none is free, spawnedItems[0] is
	/// the oldest, since new ones are appended, so it is moved to the end and activated again with
	/// the new props. The fallback needs at least one spawned instance, so poolSize must be at
	/// least 1.
	/// </summary>
	public GameObject ActivateItem(ItemLaunchProperties props)
	{
		GameObject returnThing = null;
		bool pooled = false;
		for (int i = 0; i < instances.Count; i++) 
		{
			if (!instances[i].activeSelf)
			{
				instances[i].SetActive(true);
				instances[i].GetComponent<Item>().Activate(props);
				availableItems.Remove(instances[i]);
				spawnedItems.Add(instances[i]);
				pooled = true;
				returnThing = instances[i];
				break;
			}
		}
		if (!pooled)
		{
			GameObject thing = spawnedItems[0];
			spawnedItems.RemoveAt(0);
			spawnedItems.Add(thing);
			thing.GetComponent<Item>().Activate(props);
			returnThing = thing;
		}
		return returnThing;
	}

	public void DeactivateItem(int index)
	{
		// The activeSelf check keeps a repeated deactivation from adding the same instance to
		// availableItems twice.
		if (instances[index].activeSelf)
		{
			instances[index].SetActive(false);
			availableItems.Add(instances[index]);
			spawnedItems.Remove(instances[index]);
		}
	}
}
