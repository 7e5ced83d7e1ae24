// Stand-in for the Unity engine (UnityEngine): colliders, Rigidbody, ConfigurableJoint, raycasts and
// the trigger/collision messages of oriented boxes. Nothing moves by itself.
// Host-facing: Rigidbody.AddedForce (the forces added during the current physics step).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The nearest Rigidbody on this object or a parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentT)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;

        /// <summary>Host-facing: the sum of the forces added during the current physics step.</summary>
        public Vector3 AddedForce { get; internal set; }

        public void AddForce(Vector3 force)
        {
            // This only adds to AddedForce and the body never moves, unlike Unity, where the force
            // changes the body's velocity in the next simulation step.
            AddedForce = AddedForce + force;
        }

        /// <summary>
        /// The body is empty here, while Unity recomputes the center of mass from the attached
        /// colliders.
        /// </summary>
        public void ResetCenterOfMass()
        {
        }

        /// <summary>
        /// The body is empty here, while Unity recomputes the inertia tensor from the attached
        /// colliders.
        /// </summary>
        public void ResetInertiaTensor()
        {
        }
    }

    public enum ConfigurableJointMotion
    {
        Locked,
        Limited,
        Free
    }

    [Serializable]
    public struct JointDrive
    {
        public float positionSpring;
        public float positionDamper;
        public float maximumForce;
    }

    /// <summary>
    /// No constraint acts between the two bodies here, unlike Unity, which holds them together by
    /// these settings.
    /// </summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 axis = Vector3.right;
        public Vector3 connectedAnchor;
        public bool enableCollision;
        public float massScale = 1f;
    }

    /// <summary>Keeps the values it is given.</summary>
    public class ConfigurableJoint : Joint
    {
        public Vector3 secondaryAxis = Vector3.up;
        public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularXMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularYMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion = ConfigurableJointMotion.Free;
        public JointDrive angularXDrive;
        public JointDrive angularYZDrive;
        public Quaternion targetRotation = Quaternion.identity;
        public Vector3 targetAngularVelocity;
    }

    /// <summary>What OnCollisionEnter gets: the other side of the contact.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }

        /// <summary>The hit body's transform, or the collider's when it has no Rigidbody.</summary>
        public Transform transform
        {
            get { return rigidbody != null ? rigidbody.transform : collider.transform; }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        private int _mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int mask)
        {
            LayerMask m = new LayerMask();
            m._mask = mask;
            return m;
        }

        public static int NameToLayer(string layerName)
        {
            // Only these three names are known here, and any other gives -1, while Unity looks the
            // name up in the project's layer settings; for example, "Ignore Raycast" and "Water"
            // give -1 here but a real layer in Unity.
            switch (layerName)
            {
                case "Default": return 0;
                case "Bearing": return 8;
                case "Preview": return 9;
                default: return -1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public static class Physics
    {
        private sealed class Box
        {
            public BoxCollider collider;
            public Rigidbody body;
            public Vector3 center;
            public Vector3[] axes;
            public float[] half;
            public float radius;
        }

        private sealed class Pair
        {
            public BoxCollider a;
            public BoxCollider b;
            public bool trigger;
        }

        private static readonly Dictionary<long, Pair> _pairs = new Dictionary<long, Pair>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask);
        }

        /// <summary>Nearest enabled box on an active scene object in the mask; a box holding the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f)
            {
                return false;
            }
            bool found = false;
            foreach (Box box in LiveBoxes())
            {
                if ((layerMask & (1 << box.collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                float distance;
                int axis;
                float sign;
                if (!RayBox(origin, dir, box, out distance, out axis, out sign) || distance > maxDistance)
                {
                    continue;
                }
                if (found && distance >= hitInfo.distance)
                {
                    continue;
                }
                found = true;
                hitInfo.distance = distance;
                hitInfo.point = origin + dir * distance;
                hitInfo.normal = sign > 0 ? box.axes[axis] : -box.axes[axis];
                hitInfo.collider = box.collider;
            }
            return found;
        }

        private static bool RayBox(Vector3 origin, Vector3 dir, Box box, out float distance, out int hitAxis, out float hitSign)
        {
            distance = 0f;
            hitAxis = 0;
            hitSign = 1f;
            Vector3 rel = origin - box.center;
            double tMin = double.NegativeInfinity;
            double tMax = double.PositiveInfinity;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                double o = Vector3.Dot(rel, box.axes[i]);
                double d = Vector3.Dot(dir, box.axes[i]);
                double h = box.half[i];
                if (Math.Abs(o) >= h)
                {
                    inside = false;
                }
                if (Math.Abs(d) < 1e-12)
                {
                    if (Math.Abs(o) > h)
                    {
                        return false;
                    }
                    continue;
                }
                double t1 = (-h - o) / d;
                double t2 = (h - o) / d;
                double near = Math.Min(t1, t2);
                double far = Math.Max(t1, t2);
                if (near > tMin)
                {
                    tMin = near;
                    hitAxis = i;
                    hitSign = d > 0 ? -1f : 1f;
                }
                tMax = Math.Min(tMax, far);
            }
            if (inside || tMin > tMax || tMin < 0)
            {
                return false;
            }
            distance = (float)tMin;
            return true;
        }

        private static List<Box> LiveBoxes()
        {
            List<Box> boxes = new List<Box>();
            foreach (Component c in Runtime.components)
            {
                BoxCollider bc = c as BoxCollider;
                if (bc == null || bc.destroyed || !bc.enabled || !bc.gameObject.IsLive)
                {
                    continue;
                }
                Transform t = bc.transform;
                Quaternion r = t.rotation;
                Box box = new Box();
                box.collider = bc;
                box.body = bc.attachedRigidbody;
                box.center = t.TransformPoint(bc.center);
                box.axes = new Vector3[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
                box.half = new float[] { Math.Abs(bc.size.x) / 2f, Math.Abs(bc.size.y) / 2f, Math.Abs(bc.size.z) / 2f };
                box.radius = (float)Math.Sqrt(box.half[0] * box.half[0] + box.half[1] * box.half[1] + box.half[2] * box.half[2]);
                boxes.Add(box);
            }
            return boxes;
        }

        /// <summary>Separating-axis test; boxes that only touch (penetration below 1e-4) do not overlap.</summary>
        private static bool Overlap(Box a, Box b)
        {
            Vector3 d = b.center - a.center;
            if (d.magnitude >= a.radius + b.radius)
            {
                return false;
            }
            List<Vector3> axes = new List<Vector3>(a.axes);
            axes.AddRange(b.axes);
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Vector3 c = Vector3.Cross(a.axes[i], b.axes[j]);
                    if (c.sqrMagnitude > 1e-8f)
                    {
                        axes.Add(c.normalized);
                    }
                }
            }
            foreach (Vector3 axis in axes)
            {
                double ra = 0;
                double rb = 0;
                for (int k = 0; k < 3; k++)
                {
                    ra += a.half[k] * Math.Abs(Vector3.Dot(a.axes[k], axis));
                    rb += b.half[k] * Math.Abs(Vector3.Dot(b.axes[k], axis));
                }
                if (ra + rb - Math.Abs(Vector3.Dot(d, axis)) < 1e-4)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The overlap pass of one physics step: enter and exit messages.</summary>
        internal static void Step()
        {
            List<Box> boxes = LiveBoxes();
            HashSet<long> current = new HashSet<long>();
            List<Pair> entered = new List<Pair>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    Box a = boxes[i];
                    Box b = boxes[j];
                    if (ReferenceEquals(a.body, b.body) || !Overlap(a, b))
                    {
                        continue;
                    }
                    if (a.collider.serial > b.collider.serial)
                    {
                        Box swap = a;
                        a = b;
                        b = swap;
                    }
                    long key = ((long)a.collider.serial << 32) | (uint)b.collider.serial;
                    current.Add(key);
                    if (!_pairs.ContainsKey(key))
                    {
                        Pair p = new Pair();
                        p.a = a.collider;
                        p.b = b.collider;
                        p.trigger = a.collider.isTrigger || b.collider.isTrigger;
                        _pairs[key] = p;
                        entered.Add(p);
                    }
                }
            }
            List<Pair> exited = new List<Pair>();
            foreach (KeyValuePair<long, Pair> kv in new List<KeyValuePair<long, Pair>>(_pairs))
            {
                if (!current.Contains(kv.Key))
                {
                    _pairs.Remove(kv.Key);
                    exited.Add(kv.Value);
                }
            }
            foreach (Pair p in entered)
            {
                if (p.trigger)
                {
                    SendToObject(p.a, "OnTriggerEnter", p.b);
                    SendToObject(p.b, "OnTriggerEnter", p.a);
                }
                else
                {
                    SendToObject(p.a, "OnCollisionEnter", MakeCollision(p.b));
                    SendToObject(p.b, "OnCollisionEnter", MakeCollision(p.a));
                }
            }
            foreach (Pair p in exited)
            {
                // Only trigger pairs get an exit message, so no OnCollisionExit is sent, unlike
                // Unity; no OnTriggerStay or OnCollisionStay is sent either.
                if (p.trigger)
                {
                    SendToObject(p.a, "OnTriggerExit", p.b);
                    SendToObject(p.b, "OnTriggerExit", p.a);
                }
            }
        }

        private static Collision MakeCollision(Collider other)
        {
            Collision c = new Collision();
            c.collider = other;
            c.rigidbody = other.attachedRigidbody;
            return c;
        }

        // To every MonoBehaviour (enabled or not) on the collider's object, if it is still there.
        private static void SendToObject(Collider receiver, string message, object arg)
        {
            if (receiver.destroyed || !receiver.gameObject.IsLive)
            {
                return;
            }
            foreach (Component c in receiver.gameObject.components.ToArray())
            {
                if (!c.destroyed)
                {
                    Runtime.Send(c, message, arg);
                }
            }
        }

        internal static void ClearForces()
        {
            foreach (Component c in Runtime.components)
            {
                Rigidbody rb = c as Rigidbody;
                if (rb != null)
                {
                    rb.AddedForce = Vector3.zero;
                }
            }
        }

        internal static void Reset()
        {
            _pairs.Clear();
        }
    }
}
