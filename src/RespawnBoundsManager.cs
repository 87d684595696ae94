/*
 * Publishes the level bounds and every RespawnBounds in the scene through static fields on Awake,
 * and classifies a point against them with two methods whose return codes run in opposite
 * directions.
 */
using UnityEngine;

public class RespawnBoundsManager : MonoBehaviour 
{
	public Bounds levelBounds;
	public Bounds levelBoundsWarning;

	public static Bounds levelBoundsStatic;
	public static Bounds levelBoundsWarningStatic;

	public static RespawnBounds[] boundingBoxes;

	private void Awake () 
	{
		levelBoundsStatic = levelBounds;
		levelBoundsWarningStatic = levelBoundsWarning;
		boundingBoxes = FindObjectsOfType<RespawnBounds>();
	}
	
	/// <summary>
	/// Main bounds of all boxes are checked before any warning bounds, so 2 wins even when another
	/// box's warning area also holds the point; 0 means no box contains it.
	/// </summary>
	public static int BoundsContainsPoint (Vector3 point)
	{
		for (int i = 0; i < boundingBoxes.Length; i++)
		{
			if (boundingBoxes[i].mainBounds.Contains(point))
			{
				return 2;
			}
		}
		for (int i = 0; i < boundingBoxes.Length; i++)
		{
			if (boundingBoxes[i].warningBounds.Contains(point))
			{
				return 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Here 0 means inside the warning box, 1 inside the level box only, and 2 outside both.
	/// </summary>
	public static int PointIsInLevelBounds (Vector3 point)
	{
		if (levelBoundsWarningStatic.Contains (point))
		{
			return 0;
		}
		else if (levelBoundsStatic.Contains (point))
		{
			return 1;
		}
		return 2;
	}

	private void OnDrawGizmos() 
	{
		// Writes to the component's field, so the warning box always shares the level box's center
		// and only its size is set separately.
		levelBoundsWarning.center = levelBounds.center;
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(levelBounds.center, levelBounds.size);
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(levelBoundsWarning.center, levelBoundsWarning.size);
	}
}
