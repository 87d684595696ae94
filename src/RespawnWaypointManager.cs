/*
 * Gathers RespawnWaypoint components from direct children on Awake into a static array, finds the
 * waypoint nearest a point, and builds a list of waypoint transforms from that nearest waypoint
 * toward a target through RespawnWaypoint.CheckAllPoints.
 */
using UnityEngine;
using System.Collections.Generic;

public class RespawnWaypointManager : MonoBehaviour 
{
	public static RespawnWaypoint[] waypoints;

	void Awake()
	{
		List<RespawnWaypoint> tempWaypoints = new List<RespawnWaypoint>();
		// Only direct children are scanned, in sibling order.
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).GetComponent<RespawnWaypoint>())
			{
				tempWaypoints.Add(transform.GetChild(i).GetComponent<RespawnWaypoint>());
			}
		}
		waypoints = tempWaypoints.ToArray();
	}

	public static RespawnWaypoint GetClosestWaypoint (Vector3 point)
	{
		// Needs at least one waypoint. Squared distance ranks the same as distance; on a tie the
		// earlier waypoint stays because the comparison is strict.
		RespawnWaypoint result = waypoints[0];
		float closest = Mathf.Infinity;
		float distance = 0;
		foreach (var waypoint in waypoints) 
		{
			distance = (waypoint.transform.position - point).sqrMagnitude;
			if (distance < closest)
			{
				closest = distance;
				result = waypoint;
			}
		}
		return result;
	}

	public static Transform[] GetPathToPoint(Vector3 start, Transform targetPoint, int maxDepth)
	{
		bool reachedGoal = false;
		RespawnWaypoint closestPoint = GetClosestWaypoint (start);

		List<Transform> path = new List<Transform>();
		path.Add(closestPoint.transform);
		int depthCheck = 0;

		// CheckAllPoints extends path through the ref argument, starting after the nearest
		// waypoint already added.
		closestPoint.CheckAllPoints (ref path, targetPoint, null, 0, ref reachedGoal, maxDepth, ref depthCheck);

		for (int i = 0; i < path.Count; i++) 
		{
			if (path[i] == null)
			{
				path.RemoveAt (i);
				// Stepping i back after RemoveAt keeps the element that shifted into slot i from
				// being skipped.
				i--;
			}
		}

		foreach (var waypoint in waypoints) 
		{
			// Every waypoint's depth is set to -1 before returning, so each call leaves all
			// waypoints in the same state.
			waypoint.depth = -1;
		}

		return path.ToArray();
	}
}
