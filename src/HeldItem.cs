/*
 * The kart-held visual for an item. Use counts a use and either reactivates the last launched
 * instance or pulls a new one from the kart's item manager pool. Until the first use, Update
 * follows the kart's charge, picking uses or chargedUses as the limit and swapping mesh and
 * material. When usedUses reaches the limit, Deactivate clears the kart's itemType and a coroutine
 * shrinks the visual away.
 */
using UnityEngine;
using System.Collections;

public class HeldItem : MonoBehaviour
{
	MeshRenderer rend;
	public int itemType;
	[System.NonSerialized]
	public Kart launchKart;
	public int uses = 1;
	public int chargedUses = 1;
	[System.NonSerialized]
	public int maxUses;
	[System.NonSerialized]
	public int usedUses;
	[System.NonSerialized]
	public bool on;
	protected bool startedUses;
	public bool notThrown;

	Vector3 initialScale;

	GameObject launchedItem;

	bool charged;
	bool wasCharged;

	public Mesh unchargedMesh;
	public Material unchargedMat;
	public Vector3 unchargedMeshPos;

	public Vector3 chargedMeshPos;
	public Mesh chargedMesh;
	public Material chargedMat;

	public AudioClip throwclip;

	void Awake()
	{
		rend = transform.GetChild(0).GetComponent<MeshRenderer>();
		rend.enabled = false;
		initialScale = transform.localScale;
	}

	public virtual void Use(ItemLaunchProperties props)
	{
		// Only throwable used items are launched and counted here; subclasses such as MugBoost
		// override this.
		if (launchKart.im.items[itemType].usedItem
		 && on && launchKart.im.items[itemType].usedItem.GetComponent<Item>().throwable)
		{
			usedUses++;
			startedUses = true;
		
			bool launchedItemActive = false;
			if (launchedItem)
			{
				if (itemType == launchedItem.GetComponent<Item>().typeIndex && launchedItem.activeInHierarchy)
				{
					launchedItemActive = true;
				}
			}
			else { launchedItemActive = false; }
			
			// A multiUse item whose last instance of the same type is still active gets
			// reactivated instead of taking another instance from the pool.
			if (launchKart.im.items[itemType].usedItem.GetComponent<Item>().multiUse && launchedItemActive)
			{
				launchedItem.GetComponent<Item>().Activate(props);
			}
			else
			{
				launchedItem = launchKart.im.pools[itemType].ActivateItem(props);
			}
		}
	}

	void Update()
	{
		if (on)
		{
			// The charge state locks at the first use, so a kart gaining or losing charge mid-use
			// can't change maxUses.
			if (!startedUses)
			{
				wasCharged = charged;
				charged = launchKart.charged;
				maxUses = charged ? chargedUses : uses;

				if (charged != wasCharged)
				{
					UpdateMesh();
				}
			}
			
			// With uses 1 and chargedUses 3, a charged kart gets three Use calls before this
			// deactivates.
			if (usedUses >= maxUses)
			{
				Deactivate();
			}
		}
	}

	public virtual void Activate()
	{
		// Stopping the shrink first stops a pending Shrink from hiding the item right after it is
		// handed out again.
		StopCoroutine("Shrink");
		on = true;
		usedUses = 0;
		rend.enabled = true;
		transform.localScale = initialScale;
		UpdateMesh();
	}

	public void Deactivate()
	{
		on = false;
		startedUses = false;
		launchKart.itemType = -1;
		StartCoroutine("Shrink");
	}

	IEnumerator Shrink()
	{
		while (transform.localScale.x > 0.01f)
		{
			// Each axis shrinks by 10 units per second, so a scale of 1 vanishes in about 0.1 s
			// before the renderer is hidden.
			transform.localScale += (-1 * Vector3.one) * Time.deltaTime * 10;
			yield return null;
		}
		rend.enabled = false;
	}

	void UpdateMesh()
	{
		// Meshes and materials swap independently, each only when its charged variant is assigned.
		if (chargedMesh)
		{
			rend.GetComponent<MeshFilter>().sharedMesh = charged ? chargedMesh : unchargedMesh;
			rend.transform.localPosition = charged ? chargedMeshPos : unchargedMeshPos;
		}
		if (chargedMat)
		{
			rend.sharedMaterial = charged ? chargedMat : unchargedMat;
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(transform.position, 0.01f);
	}
}
