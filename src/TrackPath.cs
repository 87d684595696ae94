/*
 * Builds a closed loop of TrackPoint children in sibling order and draws its edges in the editor.
 * RebuildPoints names, grounds and links each child to the next one, wrapping the last back to the
 * first, and sets each point's turn value from where its successor lies.
 */
using UnityEngine;

public class TrackPath : MonoBehaviour
{
    public TrackPoint[] points;

    public void RebuildPoints()
    {
        // Every child must carry a TrackPoint; a missing one leaves GetComponent null and the loop
        // fails on that child.
        points = new TrackPoint[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            TrackPoint point = transform.GetChild(i).GetComponent<TrackPoint>();
            // Child 0 of a path named Loop becomes "1 - Loop".
            point.transform.name = (i + 1).ToString() + " - " + transform.name;
            point.SnapToGround();
            points[i] = point;
            point.nextPoint = transform.GetChild(i == transform.childCount - 1 ? 0 : i + 1).GetComponent<TrackPoint>();
            // When the next point lies ahead, angle is its sideways share of the direction, from
            // -1 to 1; when it lies behind, angle is forced to full lock, 1 or -1, with Mathf.Sign
            // giving 1 for an exact zero.
            if (Vector3.Dot(point.transform.forward, (point.nextPoint.transform.position - point.transform.position).normalized) > 0f)
            {
                point.angle = Vector3.Dot(point.transform.right, (point.nextPoint.transform.position - point.transform.position).normalized);

            }
            else
            {
                point.angle = Mathf.Sign(Vector3.Dot(point.transform.right, (point.nextPoint.transform.position - point.transform.position).normalized));
            }
        }
    }

    private void OnDrawGizmos()
    {
        for (int i = 0; i < points.Length; i++)
        {
            // Joins the last point back to the first, drawing the left and right edges at half of
            // each point's width.
            TrackPoint nextPoint = i == points.Length - 1 ? points[0] : points[i + 1];
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(points[i].transform.position + points[i].transform.rotation * Vector3.right * points[i].width * 0.5f,
                nextPoint.transform.position + nextPoint.transform.rotation * Vector3.right * nextPoint.width * 0.5f);
            Gizmos.DrawLine(points[i].transform.position + points[i].transform.rotation * Vector3.left * points[i].width * 0.5f,
                nextPoint.transform.position + nextPoint.transform.rotation * Vector3.left * nextPoint.width * 0.5f);
        }
    }
}
