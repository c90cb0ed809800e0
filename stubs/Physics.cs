// Stand-in for Unity's physics (UnityEngine), plain: rigidbodies move by their velocity unless frozen,
// torque spins them within maxAngularVelocity, and collider overlaps that begin send OnTriggerEnter to
// the behaviours of both objects when one of them has a Rigidbody; a disabled collider touches nothing.
// No gravity, no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each frame, Step moves every active Rigidbody in sub-steps of at most 0.25 units and checks
    /// overlaps after each one. A pair stored in contacts fires OnTriggerEnter only once, until
    /// pruning after the moves finds the pair apart, inactive or destroyed.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float maxAngularVelocity = 7f;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += Change(force, mode, mass);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // Unity scales torque by the inertia tensor, but here it is divided by mass.
            angularVelocity += transform.rotation * Change(torque, mode, mass);
            if (angularVelocity.magnitude > maxAngularVelocity)
            {
                angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            }
        }

        static Vector3 Change(Vector3 amount, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Impulse:
                    return amount / mass;
                case ForceMode.VelocityChange:
                    return amount;
                case ForceMode.Acceleration:
                    return amount * Time.deltaTime;
                default:
                    // Unity applies Force and Acceleration during the physics step with the fixed
                    // time step, but here velocity changes at once using Time.deltaTime.
                    return amount * Time.deltaTime / mass;
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        internal virtual Vector3 Extents
        {
            get { return Vector3.zero; }
        }

        internal virtual Vector3 Center
        {
            get { return Vector3.zero; }
        }

        internal Vector3 WorldCenter
        {
            get { return transform.TransformPoint(Center); }
        }

        internal bool Overlaps(Collider other)
        {
            var a = WorldCenter;
            var b = other.WorldCenter;
            var ea = Extents;
            var eb = other.Extents;
            // Unity tests rotated boxes and true spheres, but this is an axis-aligned test in
            // which a sphere acts as a cube.
            return Mathf.Abs(a.x - b.x) < ea.x + eb.x && Mathf.Abs(a.y - b.y) < ea.y + eb.y && Mathf.Abs(a.z - b.z) < ea.z + eb.z;
        }

        /// <summary>True when the point lies inside the collider as seen along the z axis.</summary>
        internal bool Covers(Vector3 point)
        {
            var c = WorldCenter;
            var e = Extents;
            return Mathf.Abs(point.x - c.x) <= e.x && Mathf.Abs(point.y - c.y) <= e.y;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 Center
        {
            get { return center; }
        }

        internal override Vector3 Extents
        {
            get
            {
                var s = Vector3.Scale(size, transform.lossyScale) / 2f;
                return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 Center
        {
            get { return center; }
        }

        internal override Vector3 Extents
        {
            get
            {
                var s = transform.lossyScale;
                var r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Vector3(r, r, r);
            }
        }
    }

    /// <summary>The stand-in's physics step, run once a frame by the engine.</summary>
    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static List<Collider> Colliders()
        {
            return Object.FindObjectsOfType<Collider>().ToList();
        }

        internal static void Step(float dt)
        {
            var bodies = Object.FindObjectsOfType<Rigidbody>();
            var colliders = Colliders();
            foreach (var body in bodies)
            {
                var frozen = (body.constraints & RigidbodyConstraints.FreezePosition) == RigidbodyConstraints.FreezePosition;
                var move = frozen ? Vector3.zero : body.velocity * dt;
                var steps = Math.Max(1, (int)Math.Ceiling(move.magnitude / 0.25f));
                for (var i = 0; i < steps && body; i++)
                {
                    body.transform.position += move / steps;
                    Touch(body.gameObject, colliders);
                }
                if ((body.constraints & RigidbodyConstraints.FreezeRotation) != RigidbodyConstraints.FreezeRotation && body.angularVelocity.sqrMagnitude > 0f)
                {
                    var w = body.angularVelocity;
                    body.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * body.transform.rotation;
                }
            }
            contacts.RemoveWhere(pair => !pair.Item1 || !pair.Item2 || !pair.Item1.gameObject.activeInHierarchy || !pair.Item2.gameObject.activeInHierarchy || !pair.Item1.Overlaps(pair.Item2));
        }

        static void Touch(GameObject moving, List<Collider> colliders)
        {
            var mine = moving.GetComponent<Collider>();
            if (mine == null)
            {
                return;
            }
            foreach (var other in colliders)
            {
                // isTrigger is never read, so solid pairs also get OnTriggerEnter, unlike Unity.
                if (other.gameObject == moving || !mine.enabled || !other.enabled || !other.gameObject.activeInHierarchy || !mine.Overlaps(other))
                {
                    continue;
                }
                var pair = (mine, other);
                if (contacts.Contains(pair) || contacts.Contains((other, mine)))
                {
                    continue;
                }
                contacts.Add(pair);
                Notify(moving, other);
                Notify(other.gameObject, mine);
            }
        }

        static void Notify(GameObject target, Collider other)
        {
            foreach (var b in target.components.OfType<Behaviour>().ToList())
            {
                // Unity also sends trigger messages to disabled MonoBehaviours; here only
                // behaviours that have had OnEnable get them.
                if (b.enabledCalled)
                {
                    Engine.Send(b, "OnTriggerEnter", other);
                }
            }
        }
    }
}
