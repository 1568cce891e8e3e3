// Stand-in for Unity (UnityEngine): bodies, colliders, joints and a plain physics step, only as far
// as the game's jobs need. Colliders are their axis-aligned bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyInterpolation
    {
        None,
        Interpolate
    }

    public enum CollisionDetectionMode
    {
        Discrete,
        ContinuousDynamic
    }

    public enum RigidbodyConstraints
    {
        None,
        FreezeRotation
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;
        internal Vector3 angularVelocity;
        internal Vector3 force;
        internal Vector3 torque;
        internal Vector3 start;

        public Vector3 position => transform.position;

        public void AddForce(Vector3 force) => this.force += force;

        public void AddTorque(Vector3 torque) => this.torque += torque;

        /// <summary>
        /// The transform moves at once, while Unity moves the body to the new position during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;

        internal abstract Vector3 Extents { get; }

        internal Vector3 Min => transform.position + transform.rotation * center - Extents;

        internal Vector3 Max => transform.position + transform.rotation * center + Extents;

        internal Vector3 Closest(Vector3 p)
        {
            var min = Min;
            var max = Max;
            return new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));
        }

        internal bool Contains(Vector3 p) => (Closest(p) - p).sqrMagnitude == 0f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override Vector3 Extents => size / 2f;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override Vector3 Extents
        {
            get
            {
                var half = Math.Max(radius, height / 2f);
                return new Vector3(direction == 0 ? half : radius, direction == 1 ? half : radius, direction == 2 ? half : radius);
            }
        }
    }

    /// <summary>
    /// Holds the two sides at the pose they had when connectedBody was set: a kinematic connected
    /// body leads and the joint's own body follows, else the connected body follows the joint.
    /// </summary>
    public class FixedJoint : Component
    {
        private Rigidbody connected;
        private Vector3 offset;
        private Quaternion turn;

        /// <summary>
        /// The setter and Hold read the connected body without a null check, so a joint with no
        /// connected body throws in this stub, while Unity attaches such a joint to a fixed point
        /// in the world.
        /// </summary>
        public Rigidbody connectedBody
        {
            get => connected;
            set
            {
                connected = value;
                offset = Quaternion.Inverse(transform.rotation) * (value.position - transform.position);
                turn = Quaternion.Inverse(transform.rotation) * value.transform.rotation;
            }
        }

        internal void Hold(float deltaTime)
        {
            var follower = connected.isKinematic ? GetComponent<Rigidbody>() : connected;
            if (follower == connected)
            {
                connected.transform.rotation = transform.rotation * turn;
                connected.transform.position = transform.position + transform.rotation * offset;
            }
            else
            {
                transform.rotation = connected.transform.rotation * Quaternion.Inverse(turn);
                transform.position = connected.position - transform.rotation * offset;
            }
            follower.velocity = (follower.position - follower.start) / deltaTime;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        private static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        private static IEnumerable<Collider> Colliders(int layerMask) => Host.All<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = -1) => Raycast(origin, direction, out _, maxDistance, layerMask);

        /// <summary>
        /// Hits the nearest collider along the ray; one that the ray starts inside is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
        {
            hitInfo = default;
            var d = direction.normalized;
            foreach (var collider in Colliders(layerMask).Where(c => !c.Contains(origin)))
            {
                var min = collider.Min - origin;
                var max = collider.Max - origin;
                var near = 0f;
                var far = maxDistance;
                for (var i = 0; i < 3; i++)
                {
                    var t1 = min[i] / d[i];
                    var t2 = max[i] / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far)
                {
                    maxDistance = near;
                    hitInfo.collider = collider;
                }
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Colliders(-1).Where(c => (c.Closest(position) - position).magnitude <= radius).ToArray();

        /// <summary>
        /// Forces, gravity and velocities move the dynamic bodies; one whose centre was above a
        /// collider without a Rigidbody (the floor) is set on top of it, and its downward speed
        /// stops; then the joints hold.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            var floors = Host.All<Collider>().Where(c => c.enabled && c.GetComponent<Rigidbody>() == null).ToList();
            foreach (var body in Host.All<Rigidbody>().ToList())
            {
                body.start = body.position;
                if (!body.isKinematic)
                {
                    body.velocity += (body.force / body.mass + (body.useGravity ? gravity : Vector3.zero)) * deltaTime;
                    // Angular acceleration is torque divided by mass, while Unity divides by the
                    // body's inertia tensor, so the same torque turns bodies differently here.
                    body.angularVelocity += body.torque / body.mass * deltaTime;
                    body.transform.position += body.velocity * deltaTime;
                    if (body.constraints != RigidbodyConstraints.FreezeRotation)
                    {
                        body.transform.rotation = Quaternion.AngleAxis(body.angularVelocity.magnitude * deltaTime * 180f / MathF.PI, body.angularVelocity) * body.transform.rotation;
                    }
                    var own = body.GetComponent<Collider>();
                    // Only a static collider under the body's start point holds it up. Bodies
                    // never push one another and pass through the sides of static colliders, while
                    // Unity's solver would stop them.
                    foreach (var floor in floors.Where(f => body.start.y >= f.Max.y && f.Contains(new Vector3(body.start.x, f.Max.y, body.start.z))))
                    {
                        var bottom = own != null && own.enabled ? own.Min.y : body.position.y;
                        if (bottom < floor.Max.y)
                        {
                            body.transform.position += Vector3.up * (floor.Max.y - bottom);
                            body.velocity.y = Math.Max(body.velocity.y, 0f);
                        }
                    }
                }
                body.force = Vector3.zero;
                body.torque = Vector3.zero;
            }
            foreach (var joint in Host.All<FixedJoint>().ToList())
            {
                joint.Hold(deltaTime);
            }
        }
    }
}
