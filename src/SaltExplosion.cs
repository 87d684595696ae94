/*
 * The expanding cloud left by a shaker. Explode picks the salt or pepper material and restores
 * collision with the kart ignored last time. It then restarts a coroutine that grows, raises,
 * spins and dissolves the cloud once per fixed step. Until near the end, items entering it are
 * deactivated and karts are spun out, with pepper also stunning them.
 */
using UnityEngine;
using System.Collections;

public class SaltExplosion : MonoBehaviour
{
	Collider col;
	Collider ignoreCol;
	Transform smallOne;

	public float duration = 100;
	float explodeTime;
	public float size = 5;
	public float chargedSize = 7;
	float rotDir;

	public Material saltMat;
	public Material pepperMat;
	Material mat;

	public float pepperStunTime;

	bool isCharged;
	[System.NonSerialized]
	public Kart launcher;

	void Awake()
	{
		smallOne = transform.GetChild(0);
		col = GetComponent<Collider>();
		// Copying the materials keeps the _Cutoff animation off the shared assets.
		saltMat = new Material(saltMat);
		pepperMat = new Material(pepperMat);
	}

	public void Explode(bool charged)
	{
		isCharged = charged;
		mat = isCharged ? pepperMat : saltMat;
		GetComponent<MeshRenderer>().sharedMaterial = mat;
		smallOne.GetComponent<MeshRenderer>().sharedMaterial = mat;
		
		if (ignoreCol && ignoreCol.enabled && ignoreCol.gameObject.activeInHierarchy)
		{
			Physics.IgnoreCollision(col, ignoreCol, false);
		}
		StopCoroutine("Explosion");
		StartCoroutine("Explosion");
	}

	IEnumerator Explosion()
	{
		transform.localScale = Vector3.one;
		explodeTime = 0;
		rotDir = Mathf.Sign(Random.value - 0.5f);
		while (explodeTime < duration)
		{
			// Each step adds 1.5 × (1.2 + sin), between 0.3 and 3.3. It starts at 1.8, peaks at
			// 3.3 a third of the way through, and slows to 0.3 at the end.
			explodeTime += 1.5f * (1.2f + Mathf.Sin(explodeTime * 1.5f / duration * Mathf.PI));
			// Scale grows linearly with progress: with size 5, halfway gives 2.5.
			transform.localScale = Vector3.one * (isCharged ? chargedSize : size) * (explodeTime / duration);
			transform.Translate(Vector3.up * 0.1f * Mathf.Sin(explodeTime * 1.3f / duration * Mathf.PI), Space.World);
			transform.Rotate(Vector3.up * 1.5f * rotDir, Space.World);
			smallOne.Rotate(Vector3.down * 3f * rotDir, Space.World);
			mat.SetFloat("_Cutoff", explodeTime / duration);
			yield return new WaitForFixedUpdate();
		}
		gameObject.SetActive(false);
	}

	void OnTriggerEnter(Collider trig)
	{
		// During the last 10 units of explodeTime, the fading cloud no longer affects anything.
		if (explodeTime < duration - 10f)
		{
			if (trig.gameObject.layer == LayerMask.NameToLayer("Items"))
			{
				trig.transform.root.GetComponent<Item>().Deactivate();
			}
			else if (trig.gameObject.layer == LayerMask.NameToLayer("Kart Item Trigger"))
			{
				var hitKart = trig.transform.root.GetComponent<Kart>();
				hitKart.SpinOut(Random.value < 0.5f ? 1 : 2, 2);
				if (isCharged)
				{
					hitKart.pepperStunTime = pepperStunTime;
				}

				// Ignoring this trigger keeps one kart from being hit again by the same explosion.
				ignoreCol = trig;
				Physics.IgnoreCollision(col, ignoreCol, true);

				if (hitKart != launcher)
				{
					launcher.HitSuccess();
				}
			}
		}
	}
}
