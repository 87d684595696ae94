/*
 * Static helpers for numbers and the transform hierarchy.
 */
using UnityEngine;

public static class F
{
    /// <summary>
    /// Keeps the sign of the largest-magnitude value, so (3, -5, 4) gives -5; empty input gives 0.
    /// </summary>
    public static float MaxAbs(params float[] nums)
    {
        float max = 0;
        for (int c = 0; c < nums.Length; c++)
        {
            if (Mathf.Abs(nums[c]) > Mathf.Abs(max))
            {
                max = nums[c];
            }
        }
        return max;
    }

    /// <summary>
    /// Skips tr itself and returns the highest ancestor holding T, or null.
    /// </summary>
    public static Component GetTopmostParentComponent<T>(Transform tr) where T : Component
    {
        Component comp = null;
        while (tr.parent != null)
        {
            if (tr.parent.GetComponent<T>() != null)
            {
                comp = tr.parent.GetComponent<T>();
            }

            tr = tr.parent;
        }

        return comp;
    }
}
