/*
 * Draws a wireframe cylinder as gizmo lines: four side lines and two end rings of short segments,
 * all placed through a rotation whose local z runs along dir.
 */
using UnityEngine;

public static class GizmosExtra
{
    public static void DrawWireCylinder(Vector3 pos, Vector3 dir, float radius, float height)
    {
        float halfHeight = height * 0.5f;
        // The up hint is perpendicular to dir, so local z follows dir and local x and y lie across
        // the caps.
        Quaternion rot = Quaternion.LookRotation(dir, new Vector3(-dir.y, dir.x, 0));

        Gizmos.DrawLine(pos + rot * new Vector3(radius, 0, halfHeight), pos + rot * new Vector3(radius, 0, -halfHeight));
        Gizmos.DrawLine(pos + rot * new Vector3(-radius, 0, halfHeight), pos + rot * new Vector3(-radius, 0, -halfHeight));
        Gizmos.DrawLine(pos + rot * new Vector3(0, radius, halfHeight), pos + rot * new Vector3(0, radius, -halfHeight));
        Gizmos.DrawLine(pos + rot * new Vector3(0, -radius, halfHeight), pos + rot * new Vector3(0, -radius, -halfHeight));

        Vector3 start1; 
        Vector3 end1;
        Vector3 start2;
        Vector3 end2;

        // Steps of 0.1 radians give 63 segments per ring, the last ending at 6.3, just past a full
        // turn, so each ring closes.
        for (float c = 0; c < 6.28f; c += 0.1f)
        {
            start1 = (pos + rot * new Vector3(Mathf.Sin(c) * radius, Mathf.Cos(c) * radius, halfHeight));
            end1 = (pos + rot * new Vector3(Mathf.Sin(c + .1f) * radius, Mathf.Cos(c + .1f) * radius, halfHeight));

            Gizmos.DrawLine(start1, end1);

            start2 = (pos + rot * new Vector3(Mathf.Sin(c) * radius, Mathf.Cos(c) * radius, -halfHeight));
            end2 = (pos + rot * new Vector3(Mathf.Sin(c + .1f) * radius, Mathf.Cos(c + .1f) * radius, -halfHeight));

            Gizmos.DrawLine(start2, end2);
        }
    }
}
