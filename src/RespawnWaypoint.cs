/*
 * Searches a graph of waypoints, linked through each one's connectedPoints, for a route to a
 * target transform and writes that route into a shared list. CheckAllPoints recurses depth first
 * and stamps each visited waypoint with its depth and the waypoint it came from. Once a waypoint
 * that lists the target is reached, the shared allDone flag halts the rest of the search and
 * SetDone walks back along the nextUp links, filling list slots by depth.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RespawnWaypoint : MonoBehaviour
{
    public Transform[] connectedPoints;
    [NonSerialized]
    public RespawnWaypoint nextUp;
    [NonSerialized]
    public int depth = -1;

    /// <summary>
    /// True when this waypoint lists the target among its own connections; this is a linear scan,
    /// and it returns false on an empty array.
    /// </summary>
    public bool IsConnectedToEnd(Transform targetPoint)
    {
        for (int i = 0; i < connectedPoints.Length; i++)
        {
            if (connectedPoints[i] == targetPoint)
            {
                return true;
            }
        }
        return false;
    }

    public void CheckAllPoints(ref List<Transform> points, Transform targetPoint, RespawnWaypoint caller, int checkDepth, ref bool allDone, int maxDepth, ref int searches)
    {
        if (!allDone)
        {
            depth = checkDepth;
            nextUp = caller;
            for (int i = 0; i < connectedPoints.Length; i++)
            {
                bool allow = true;
                // Skips the link that leads straight back to the calling waypoint, so the search
                // does not step back one level.
                if (caller != null && connectedPoints[i] == caller.transform)
                {
                    allow = false;
                }
                if (allow)
                {
                    // The test is on this waypoint, not on connectedPoints[i], so it gives the
                    // same answer on every pass of the loop; a waypoint that lists the target ends
                    // the search on its first allowed link.
                    if (IsConnectedToEnd(targetPoint))
                    {
                        allDone = true;
                        // Grows the list by depth + 1 entries so that the slots SetDone writes by
                        // depth exist.
                        for (int j = 0; j <= depth; j++)
                        {
                            points.Add(null);
                        }
                        SetDone(targetPoint, ref points, maxDepth, ref searches);
                        break;
                    }
                    else
                    {
                        if (connectedPoints[i].GetComponent<RespawnWaypoint>())
                        {
                            RespawnWaypoint nextPoint = connectedPoints[i].GetComponent<RespawnWaypoint>();
                            bool goDeeper = true;
                            if (caller != null)
                            {
                                // Entered only if unvisited (depth -1), so a loop is never walked
                                // round again.
                                goDeeper = (nextPoint.depth < 0);
                            }
                            if (goDeeper)
                            {
                                nextPoint.CheckAllPoints(ref points, targetPoint, this, depth + 1, ref allDone, maxDepth, ref searches);
                            }
                        }
                    }
                }
            }
        }
    }

    public void SetDone(Transform sender, ref List<Transform> points, int maxDepth, ref int searches)
    {
        // Each waypoint stores the transform handed up from below in slot depth + 1, so the target
        // lands after the finder's slot and each earlier slot gets the waypoint one step closer to
        // the target.
        points[depth + 1] = sender;
        // searches counts the steps back and stops the walk at maxDepth, even if the nextUp links
        // go on.
        if (nextUp != null && searches < maxDepth)
        {
            searches += 1;
            nextUp.SetDone(transform, ref points, maxDepth, ref searches);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position, 1f);
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 1f);
        // A selected waypoint also draws a line to each of its connections.
        foreach (Transform connectedPoint in connectedPoints)
        {
            Gizmos.DrawLine(transform.position, connectedPoint.position);
        }
    }
}
