// Stand-in for the Unity engine's physics (not Unity's code): real ray and sphere casts against
// sphere colliders, bodies and joints that keep what they are told. There is no simulation:
// contacts come from the host through SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct Ray
    {
        internal readonly Vector3 origin;
        internal readonly Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        internal float distance;

        public Vector3 point { get; set; }

        public Collider collider { get; internal set; }
    }

    public abstract class Collider : Component
    {
        /// <summary>The point of the collider nearest the position; the position itself when inside.</summary>
        public abstract Vector3 ClosestPoint(Vector3 position);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        internal Vector3 worldCenter => transform.position + transform.rotation * center;

        public override Vector3 ClosestPoint(Vector3 position)
        {
            var offset = position - worldCenter;
            return offset.sqrMagnitude <= radius * radius ? position : worldCenter + offset.normalized * radius;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>The nearest collider that the ray meets within the distance; one around its origin is not met.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = Cast(ray.origin, 0, ray.direction, maxDistance, layerMask)
                .Where(hit => hit.distance > 0)
                .OrderBy(hit => hit.distance)
                .FirstOrDefault();
            return hitInfo.collider is not null;
        }

        /// <summary>Every collider the swept sphere touches; those it overlaps at the start come back with point zero.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(origin, radius, direction, maxDistance, layerMask).ToArray();
        }

        private static IEnumerable<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            direction = direction.normalized;
            var colliders = Host.Objects
                .Where(gameObject => gameObject.activeInHierarchy && (layerMask & 1 << gameObject.layer) != 0)
                .SelectMany(gameObject => gameObject.components)
                .OfType<SphereCollider>()
                .Where(collider => collider);
            foreach (var collider in colliders)
            {
                // A sphere cast against a sphere is a ray cast against the sphere grown by the cast's radius.
                var reach = collider.radius + radius;
                var center = collider.worldCenter;
                var fromCenter = origin - center;
                if (fromCenter.sqrMagnitude <= reach * reach)
                {
                    yield return new RaycastHit { collider = collider };
                    continue;
                }

                var along = -Vector3.Dot(fromCenter, direction);
                var squaredMiss = fromCenter.sqrMagnitude - along * along;
                if (along < 0 || squaredMiss > reach * reach)
                {
                    continue;
                }

                var distance = along - (float)Math.Sqrt(reach * reach - squaredMiss);
                if (distance <= maxDistance)
                {
                    var sphereCenter = origin + direction * distance;
                    var point = center + (sphereCenter - center).normalized * collider.radius;
                    yield return new RaycastHit { collider = collider, distance = distance, point = point };
                }
            }
        }
    }

    /// <summary>A contact, made by the host.</summary>
    public record Collision(Vector3 relativeVelocity, params ContactPoint[] contacts);

    public record struct ContactPoint(Vector3 point);

    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;

        /// <summary>With no simulation, a force adds to it at once.</summary>
        public Vector3 velocity { get; private set; }

        public void AddForce(Vector3 force) => velocity += force;
    }

    public struct JointLimits
    {
        public float min;
        public float max;
    }

    public class HingeJoint : Component
    {
        public JointLimits limits { get; set; }

        public Vector3 connectedAnchor { get; set; }

        public bool autoConfigureConnectedAnchor { get; set; } = true;
    }

    public struct SoftJointLimit
    {
        public float limit;
        public float bounciness;
        public float contactDistance;
    }

    public class ConfigurableJoint : Component
    {
        public SoftJointLimit lowAngularXLimit { get; set; }

        public SoftJointLimit highAngularXLimit { get; set; }
    }
}
