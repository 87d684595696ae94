/*
 * Describes one section of track as an oriented box in the point's local space, which starts at
 * its position and runs length along its forward axis, and decides which point follows it.
 * TrackPath grounds and links the points, while WaypointChecker tests karts against ContainsPoint
 * and follows GetNextPoint. The index, taken from sibling order when the point is first drawn in
 * the editor, gives the point's place in the lap.
 */
using System;
using UnityEngine;

public class TrackPoint : MonoBehaviour
{
    public float width;
    public float widthMargin;
    public float length;
    public float bottom;
    /// <summary>
    /// Infinity means the box has no ceiling.
    /// </summary>
    public float top = Mathf.Infinity;
    public TrackPoint nextPoint;
    public TrackPoint[] alternatePoints;
    public TrackPoint[] validPoints;
    public float angle;
    [Range(-1f, 1f)]
    public float bestLine;
    public Vector3 rightPoint, leftPoint;
    public bool drifted, noDrift, jump, requiresBoost, noRespawn;
    /// <summary>
    /// -1 means unset; OnDrawGizmos fills it from the sibling index.
    /// </summary>
    public int index = -1;

    public void SnapToGround()
    {
        // The edge points are taken from the position before the raycast, so a point that moves
        // down keeps its edges at the old height until it is snapped again.
        rightPoint = transform.position + transform.right * width * 0.5f;
        leftPoint = transform.position - transform.right * width * 0.5f;
        // Casts from one unit above the point, ten units down, against layer 0 only and ignoring
        // triggers; on a miss the point stays where it is.
        if (Physics.Raycast(transform.position + Vector3.up,
            Vector3.down, out RaycastHit hit, 10f, 1, QueryTriggerInteraction.Ignore))
        {
            transform.position = hit.point;
            // Keeps the heading but tilts the point so that its up axis follows the surface
            // normal.
            transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, hit.normal), hit.normal);
        }
    }

    public bool ContainsPoint(Vector3 point)
    {
        bool contains = false;
        Vector3 localPoint = transform.InverseTransformPoint(point);
        // Bounds checks in local space: y between bottom and top, z from 0 to length, and x within
        // half the width plus the margin on either side. With width 10 and margin 1, x = 5.5 is
        // inside and 6.5 is not.
        if (localPoint.y >= bottom)
        {
            if (localPoint.y <= top || top == Mathf.Infinity)
            {
                if (localPoint.z >= 0 && localPoint.z <= length && Mathf.Abs(localPoint.x) <= width * 0.5f + widthMargin)
                {
                    contains = true;
                }
            }
        }
        return contains;
    }

    public TrackPoint GetNextPoint(bool canBoost)
    {
        TrackPoint newPoint = nextPoint;
        // When alternates exist, about half the calls consider them. The first one that needs no
        // boost wins, or the first of any kind when canBoost is true; if none qualifies, nextPoint
        // is kept.
        if (UnityEngine.Random.value > 0.5f && alternatePoints.Length > 0)
        {
            for (int i = 0; i < alternatePoints.Length; i++)
            {
                if (!alternatePoints[i].requiresBoost || canBoost)
                {
                    newPoint = alternatePoints[i];
                    break;
                }
            }
        }
        return newPoint;
    }

    void DrawGizmos()
    {
        // Corners of the ContainsPoint box, margin included.
        Vector3 bottomRightFront = transform.TransformPoint(width * 0.5f + widthMargin, bottom, 0f);
        Vector3 bottomLeftFront = transform.TransformPoint(-width * 0.5f - widthMargin, bottom, 0f);
        Vector3 bottomRightBack = transform.TransformPoint(width * 0.5f + widthMargin, bottom, length);
        Vector3 bottomLeftBack = transform.TransformPoint(-width * 0.5f - widthMargin, bottom, length);
        Vector3 topRightFront = transform.TransformPoint(width * 0.5f + widthMargin, top, 0f);
        Vector3 topLeftFront = transform.TransformPoint(-width * 0.5f - widthMargin, top, 0f);
        Vector3 topRightBack = transform.TransformPoint(width * 0.5f + widthMargin, top, length);
        Vector3 topLeftBack = transform.TransformPoint(-width * 0.5f - widthMargin, top, length);

        Gizmos.DrawSphere(transform.position, 0.5f);
        Gizmos.DrawWireSphere(rightPoint, 0.5f);
        Gizmos.DrawWireSphere(leftPoint, 0.5f);
        Gizmos.DrawLine(rightPoint, leftPoint);
        Gizmos.DrawLine(bottomRightFront, bottomLeftFront);
        Gizmos.DrawLine(bottomRightBack, bottomLeftBack);
        Gizmos.DrawLine(bottomRightFront, bottomRightBack);
        Gizmos.DrawLine(bottomLeftFront, bottomLeftBack);
        // Without a ceiling, only the floor outline is drawn.
        if (top < Mathf.Infinity)
        {
            Gizmos.DrawLine(topRightFront, topLeftFront);
            Gizmos.DrawLine(topRightBack, topLeftBack);
            Gizmos.DrawLine(topRightFront, topRightBack);
            Gizmos.DrawLine(topLeftFront, topLeftBack);
            Gizmos.DrawLine(bottomRightFront, topRightFront);
            Gizmos.DrawLine(bottomLeftFront, topLeftFront);
            Gizmos.DrawLine(bottomRightBack, topRightBack);
            Gizmos.DrawLine(bottomLeftBack, topLeftBack);
        }

        Gizmos.color = Color.red;
        // Marks the racing line by mapping bestLine from -1..1 onto 0..1 between the edge points.
        Gizmos.DrawSphere(Vector3.Lerp(leftPoint, rightPoint, Mathf.Clamp01((bestLine + 1f) * 0.5f)), 0.2f);
    }

    void OnDrawGizmos()
    {
        if (index == -1)
        {
            index = transform.GetSiblingIndex();
        }
        Gizmos.color = Color.magenta;
        DrawGizmos();
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        DrawGizmos();
    }
}
