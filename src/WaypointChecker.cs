/*
 * Tracks a kart's place along a circuit of TrackPoints and keeps a steering target ahead of it.
 * Each frame, Update predicts where the kart will be one frame on, finds the first candidate point
 * whose box holds that spot, and moves on to that point's successor. GetPointInfo then turns the
 * new target into a world position across the track width. A helper transform that sits on the
 * current point and faces the target turns the kart's position into lapProgress, a fraction of the
 * lap built from point indices.
 */
using System;
using System.Linq;
using UnityEngine;

public class WaypointChecker : MonoBehaviour
{
    Kart theKart;
    Vector3 targetPoint;
    public TrackPoint targetTrackPoint;
    TrackPoint currentPoint;
    [NonSerialized]
    public Transform targetTransform;
    TrackPoint[] validPoints;
    [NonSerialized]
    public Vector3 smoothPoint;
    [NonSerialized]
    public float sideBias, sideBiasRate, sideBiasOffset;
    [NonSerialized]
    public float initialSideBias = -10f;
    [NonSerialized]
    public bool jumpAttempt, hasBoostItem;
    private bool isAi, noStartPoint = true;
    [NonSerialized]
    public float lapProgress;
    /// <summary>
    /// Frame placed on the current point and facing the target, so its local z is the distance
    /// along the segment.
    /// </summary>
    Transform tempRot;

    void Start()
    {
        tempRot = new GameObject("Temp Rotate Thing").transform;
        theKart = GetComponent<Kart>();
        if (GetComponent<KartInputAI>())
        {
            isAi = GetComponent<KartInputAI>().enabled;
        }
    }

    void Update()
    {
        // A held boost item is either a MugBoost or a BurnerBoost; an itemType of -1 means nothing
        // is held.
        if (theKart.itemType > -1)
        {
            hasBoostItem = (theKart.heldItems[theKart.itemType] is MugBoost || theKart.heldItems[theKart.itemType] is BurnerBoost);
        }
        else
        {
            hasBoostItem = false;
        }
        // Decays the starting offset toward zero by about 10% of the remaining gap per second.
        initialSideBias = Mathf.Lerp(initialSideBias, 0f, 0.1f * Time.deltaTime);
        if (targetTrackPoint && !theKart.respawning)
        {
            // On the first pass, the candidates are the target's own valid points plus the target
            // itself, so the kart can register on the target.
            if (noStartPoint)
            {
                GetPointInfo();
                currentPoint = targetTrackPoint;
                tempRot.position = currentPoint.transform.position;
                tempRot.rotation = Quaternion.LookRotation(targetPoint - currentPoint.transform.position, Vector3.up);
                validPoints = targetTrackPoint.validPoints;

                var validList = validPoints.ToList();
                validList.Add(targetTrackPoint);
                validPoints = validList.ToArray();

                noStartPoint = false;
            }
            if (validPoints != null)
            {
                TrackPoint pointChosen = null;
                for (int i = 0; i < validPoints.Length; i++)
                {
                    // Tests the position one frame ahead, taken from the velocity, so a fast kart
                    // still lands in a box; the first match in array order wins.
                    if (validPoints[i].ContainsPoint(theKart.rotator.position + theKart.rb.velocity * Time.deltaTime))
                    {
                        pointChosen = validPoints[i];
                        break;
                    }
                }
                if (pointChosen != null)
                {
                    validPoints = pointChosen.validPoints;
                    if (pointChosen.jump)
                    {
                        jumpAttempt = true;
                    }
                    currentPoint = pointChosen;
                    // Boost-only alternates are open only to AI karts that hold a boost item.
                    targetTrackPoint = pointChosen.GetNextPoint(hasBoostItem && isAi);
                    GetPointInfo();
                    tempRot.position = currentPoint.transform.position;
                    tempRot.rotation = Quaternion.LookRotation(targetPoint - currentPoint.transform.position, Vector3.up);
                }
            }
            else if (targetTrackPoint.ContainsPoint(theKart.rotator.position + theKart.rb.velocity * Time.deltaTime))
            {
                validPoints = targetTrackPoint.validPoints;
                if (targetTrackPoint.jump)
                {
                    jumpAttempt = true;
                }
                currentPoint = targetTrackPoint;
                targetTrackPoint = targetTrackPoint.GetNextPoint(hasBoostItem && isAi);
                GetPointInfo();
                tempRot.position = currentPoint.transform.position;
                tempRot.rotation = Quaternion.LookRotation(targetPoint - currentPoint.transform.position, Vector3.up);
            }

            // smoothPoint eases toward the target at a rate of 10 per second, which damps the jump
            // when the target changes.
            smoothPoint = Vector3.Lerp(smoothPoint, targetPoint, 10f * Time.deltaTime);
            // Fraction of the current segment covered; it is unclamped, so it can go below 0 or
            // above 1.
            float progress = tempRot.InverseTransformPoint(theKart.rotator.position).z / Vector3.Distance(currentPoint.transform.position, targetPoint);
            // Interpolates between the two points' shares of the lap: with 40 points, current 10,
            // target 11 and progress 0.5, this gives lerp(0.25, 0.275, 0.5) = 0.2625. When the
            // target's index is not higher, as when the loop wraps to the start, the current
            // point's share is used alone.
            lapProgress = targetTrackPoint.index > currentPoint.index
                ? Mathf.Lerp(currentPoint.index / (GlobalControl.trackPointCountStatic * 1f), targetTrackPoint.index / (GlobalControl.trackPointCountStatic * 1f), Mathf.Clamp01(progress))
                : currentPoint.index / (GlobalControl.trackPointCountStatic * 1f);
            // At or past 1, the value drops to 0 once the kart's finishedLap is set; below 1, the
            // flag is cleared.
            if (lapProgress >= 1f)
            {
                if (theKart.finishedLap)
                {
                    lapProgress = 0f;
                }
            }
            else
            {
                theKart.finishedLap = false;
            }
        }
        Debug.DrawLine(theKart.rotator.position, smoothPoint, Color.yellow);
        if(validPoints != null)
        {
            // Debug line to the first candidate point.
            Debug.DrawLine(theKart.rotator.position, validPoints[0].transform.position, Color.red);
        }
    }

    void GetPointInfo()
    {
        if (targetTrackPoint)
        {
            targetTransform = targetTrackPoint.transform;

            // Measured only while the -10 mark remains, which is normally on the first target.
            if (initialSideBias < -2f)
            {
                Vector3 kartLocalPos = targetTransform.InverseTransformPoint(theKart.rotator.position);
                // The kart's sideways place across the target's width: its local x is held no
                // further left than the left edge, its distance from the left edge is divided by
                // the width and clamped to 0..1, and 0.5 is taken off. This gives -0.5 at the left
                // edge and 0.5 at the right edge.
                initialSideBias =
                    Mathf.Clamp01(Vector3.Distance(targetTrackPoint.leftPoint, targetTransform.TransformPoint(Mathf.Max(kartLocalPos.x, targetTransform.InverseTransformPoint(targetTrackPoint.leftPoint).x), 0f, 0f)) / Vector3.Distance(targetTrackPoint.leftPoint, targetTrackPoint.rightPoint)) - 0.5f;
            }

            // Adds the biases to the racing line's 0..1 share, and Vector3.Lerp clamps the sum.
            // With bestLine 0 and initialSideBias -0.3, the target sits 20% of the way from the
            // left edge.
            targetPoint = Vector3.Lerp(targetTrackPoint.leftPoint, targetTrackPoint.rightPoint, Mathf.Clamp01((targetTrackPoint.bestLine + 1f) * 0.5f) + sideBias + initialSideBias);
        }
    }
}
