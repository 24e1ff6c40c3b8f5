/*
 * Wraps Physics.SphereCastAll so every hit has a usable point. Unity reports a zero point for
 * colliders already overlapping the sphere at the start of the sweep, and these hits get the
 * collider's closest point to the start position instead.
 */
using UnityEngine;

public static class PhysicsExtension
{
    //real sucking fix from https://issuetracker.unity3d.com/issues/physics-dot-spherecastall-returns-incorrect-hit-points
    public static RaycastHit[] SphereCastAll(Vector3 startPos, float radius, Vector3 direction, float distance = Mathf.Infinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
    {
        RaycastHit[] hits = Physics.SphereCastAll(startPos, radius, direction, distance, layerMask, queryTriggerInteraction);
        for (int i = 0; i < hits.Length; i++)
        {
            var hit = hits[i];
            if (hit.point == Vector3.zero)
            {

                hit.point = hit.collider.ClosestPoint(startPos);
                hits[i] = hit;
            }
        }
        return hits;
    }
}
