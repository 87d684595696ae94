/*
 * Post-race camera that orbits its target at a set distance and height, turning slowly in a random
 * direction unless the player steers it. It pulls in where geometry blocks the view.
 */
using UnityEngine;

public class KartLooker : PostRaceCamSetup
{
    public float dist;
    public float height;
    public float angle;
    float rotDir;
    Vector3 targetPos;
    public LayerMask castMask;

    private void FixedUpdate()
    {
        if (active)
        {
            // With no camera input, angle moves 0.5 degrees per fixed step in rotDir; input
            // replaces that, negated.
            angle += (InputMaster.camRotInput.x == 0 ? 0.5f * rotDir : -InputMaster.camRotInput.x) ;

            targetPos = target.TransformPoint(new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad) * dist, height, Mathf.Cos(angle * Mathf.Deg2Rad) * dist));

            RaycastHit hit;

            if (Physics.Linecast(target.position, targetPos, out hit, castMask))
            {
                targetPos = hit.point;
            }

            transform.position = targetPos;
            transform.rotation = Quaternion.LookRotation((target.position - transform.position).normalized, Vector3.up);
        }
    }

    public override void Activate()
    {
        base.Activate();

        rotDir = Mathf.Sign(Random.value - 0.5f);
    }
}
