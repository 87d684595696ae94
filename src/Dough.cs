/*
 * Pickup that flies in a 0.5-second arc to the getter when GetDough is called, then hides. It
 * reappears at its start point once spawnTime has passed.
 */
using UnityEngine;
using System.Collections;

public class Dough : MonoBehaviour
{
    MeshRenderer rend;
    Collider col;
    public float spawnTime;
    float inactiveTime;
    Transform targetKart;
    Vector3 startPos;

    public bool grounded = true;

    private void Awake()
    {
        rend = GetComponent<MeshRenderer>();
        col = GetComponent<Collider>();

        RaycastHit hit;

        // Snaps onto layer 0 ground found within 10 units below a point 1 unit up, resting 0.5
        // above the hit; startPos is taken after this snap.
        if (grounded && Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 10, 1, QueryTriggerInteraction.Ignore))
        {
            transform.position = hit.point + Vector3.up * 0.5f;
        }

        startPos = transform.position;
    }

    void Update()
    {
        inactiveTime = Mathf.Max(0, inactiveTime - Time.deltaTime);

        if (inactiveTime == 0 && !rend.enabled)
        {
            StopCoroutine("GetCycle");
            rend.enabled = true;
            col.enabled = true;
            transform.position = startPos;
        }
    }

    public void GetDough(Transform getter)
    {
        targetKart = getter;
        inactiveTime = spawnTime;
        col.enabled = false;
        StartCoroutine("GetCycle");
    }

    IEnumerator GetCycle()
    {
        float t = 0;

        while (t < 1)
        {
            t += Time.deltaTime * 2;

            // A linear path plus a hop that peaks 2 units up halfway, when t is 0.5.
            transform.position = Vector3.Lerp(startPos, targetKart.position, t) + Vector3.up * 2 * Mathf.Sin(t * Mathf.PI);

            yield return null;
        }

        rend.enabled = false;
    }
}
