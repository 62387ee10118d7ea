using UnityEngine;

/// <summary>
/// Each instance draws outlines for every 2D collider in the scene, not only its own.
/// </summary>
[ExecuteInEditMode]
public class GizmoDrawer : MonoBehaviour
{
    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;

        // BoxCollider2D에 대한 기즈모 그리기
        var boxColliders = FindObjectsOfType<BoxCollider2D>();
        foreach (BoxCollider2D collider in boxColliders)
        {
            Gizmos.DrawWireCube(collider.bounds.center, collider.bounds.size);
        }

        // CircleCollider2D에 대한 기즈모 그리기
        var circleColliders = FindObjectsOfType<CircleCollider2D>();
        foreach (CircleCollider2D collider in circleColliders)
        {
            // The bounds' half width is the radius scaled by the transform, as the collider is.
            Gizmos.DrawWireSphere(collider.bounds.center, collider.bounds.extents.x);
        }

        // PolygonCollider2D에 대한 기즈모 그리기
        var polygonColliders = FindObjectsOfType<PolygonCollider2D>();
        foreach (PolygonCollider2D collider in polygonColliders)
        {
            // points holds only path 0 of the polygon.
            Vector2[] points = collider.points;
            Vector3[] worldPoints = new Vector3[points.Length];

            // 월드 좌표로 변환
            for (int i = 0; i < points.Length; i++)
            {
                worldPoints[i] = collider.transform.TransformPoint(points[i] + collider.offset);
            }

            // 각 점을 선으로 연결
            for (int i = 0; i < worldPoints.Length; i++)
            {
                // The modulo joins the last vertex back to the first, closing the outline.
                Gizmos.DrawLine(worldPoints[i], worldPoints[(i + 1) % worldPoints.Length]);
            }
        }
    }
}
