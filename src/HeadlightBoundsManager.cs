/*
 * Gathers every HeadlightBounds in the scene on Awake and tells whether any of their mainBounds
 * contains a given point.
 */
using UnityEngine;

public class HeadlightBoundsManager : MonoBehaviour 
{
	public static HeadlightBounds[] boundingBoxes;

	private void Awake () 
	{
		boundingBoxes = FindObjectsOfType<HeadlightBounds>();
	}

	public static bool BoundsContainsPoint (Vector3 point)
	{
		for (int i = 0; i < boundingBoxes.Length; i++)
		{
			if (boundingBoxes[i].mainBounds.Contains(point))
			{
				return true;
			}
		}
		return false;
	}
}
