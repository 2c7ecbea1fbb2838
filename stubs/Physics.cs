// Stand-in for Unity's physics (bodies, box colliders, raycasts, contacts), written for running
// src/ without the engine. No solver: see ../shared/unity-stand-in.md.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Impulse }
    public enum QueryTriggerInteraction { Ignore }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        internal Vector3 impulse;

        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        // Mass 1: the impulse is added to the velocity at the next physics step.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { impulse += force; }
    }

    // Every collider is an axis-aligned box on its transform, sized by localScale.
    public class Collider : Component
    {
        public bool isTrigger;
        internal Vector3 min { get { return transform.position - transform.localScale * 0.5f; } }
        internal Vector3 max { get { return transform.position + transform.localScale * 0.5f; } }
    }

    public class MeshCollider : Collider
    {
        public bool convex;
    }

    public class CharacterController : Collider
    {
        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            // Colliders never block the motion; only the ground at half the object's height does.
            // Unity's CharacterController slides along colliders in its way.
            var p = transform.position + motion;
            float half = transform.localScale.y / 2;
            isGrounded = p.y <= half;
            if (isGrounded) p.y = half;
            transform.position = p;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        internal ContactPoint contact;
        public ContactPoint GetContact(int index) { return contact; }
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player" };

        public static int GetMask(params string[] layerNames)
        {
            // Unity skips unknown names and ORs the bits. Here an unknown name adds 1 << -1, the
            // sign bit, and a repeated name is counted twice.
            return layerNames.Sum(n => 1 << System.Array.IndexOf(layers, n));
        }
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public static bool autoSimulation = true;
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void Simulate(float step)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>()) {
                var impulse = rb.impulse;
                rb.impulse = Vector3.zero;
                if (rb.isKinematic) continue;
                rb.velocity += impulse + gravity * step;
                var p = rb.transform.position + rb.velocity * step;
                float half = rb.transform.localScale.y / 2;
                // This floor at y = half height exists only here; Unity has no built-in ground.
                if (p.y <= half) {
                    p.y = half;
                    rb.velocity = Vector3.zero;
                }
                rb.transform.position = p;
            }

            var colliders = Object.FindObjectsOfType<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++) {
                for (int j = i + 1; j < colliders.Length; j++) {
                    var a = colliders[i];
                    var b = colliders[j];
                    if (a.gameObject == b.gameObject || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    // Only the first overlap of a pair sends a message; no Stay or Exit messages
                    // exist here, unlike Unity.
                    if (touching.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger) {
                        Engine.SendToScripts(a.gameObject, "OnTriggerEnter", b);
                        Engine.SendToScripts(b.gameObject, "OnTriggerEnter", a);
                    }
                    else if (Moves(a) || Moves(b)) {
                        var point = new ContactPoint { point = (a.transform.position + b.transform.position) * 0.5f };
                        var relative = Velocity(a) - Velocity(b);
                        Engine.SendToScripts(a.gameObject, "OnCollisionEnter", new Collision { collider = b, relativeVelocity = relative, contact = point });
                        Engine.SendToScripts(b.gameObject, "OnCollisionEnter", new Collision { collider = a, relativeVelocity = -relative, contact = point });
                    }
                }
            }
            touching = now;
        }

        static bool Moves(Collider c)
        {
            var rb = c.GetComponent<Rigidbody>();
            return rb != null && !rb.isKinematic;
        }

        static Vector3 Velocity(Collider c)
        {
            var rb = c.GetComponent<Rigidbody>();
            return rb != null ? rb.velocity : Vector3.zero;
        }

        static bool Overlap(Collider a, Collider b)
        {
            for (int i = 0; i < 3; i++) {
                if (a.min[i] >= b.max[i] || b.min[i] >= a.max[i]) return false;
            }
            return true;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>()) {
                if ((layerMask & 1 << c.gameObject.layer) == 0 || c.isTrigger) continue;
                // Where the ray enters and leaves the box on each axis.
                float enter = float.NegativeInfinity, leave = float.PositiveInfinity;
                for (int i = 0; i < 3; i++) {
                    float t1 = (c.min[i] - origin[i]) / d[i], t2 = (c.max[i] - origin[i]) / d[i];
                    if (d[i] == 0) {
                        t1 = origin[i] > c.min[i] && origin[i] < c.max[i] ? float.NegativeInfinity : float.PositiveInfinity;
                        t2 = float.PositiveInfinity;
                    }
                    enter = System.MathF.Max(enter, System.MathF.Min(t1, t2));
                    leave = System.MathF.Min(leave, System.MathF.Max(t1, t2));
                }
                if (enter > 0 && enter <= leave && enter <= maxDistance) {
                    hits.Add(new RaycastHit { collider = c, point = origin + d * enter, distance = enter });
                }
            }
            return hits.ToArray();
        }
    }
}
