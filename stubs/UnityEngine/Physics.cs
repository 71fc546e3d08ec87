// Stand-in for the game engine's physics (UnityEngine), plain: 2D bodies move by their velocity
// under gravity, drag, forces and torque; a spring joint pulls its body toward the connected body;
// a fixed joint carries the connected body along; circle and box colliders (axis aligned) raise
// trigger and collision messages on both sides. A solid collider without a body is ground: a body's
// solid collider is pushed out of it, stops moving into it and slows by friction. The 3D types are held only so the
// scripts can refer to them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public float mass = 1f;
        public bool isKinematic;
        public RigidbodyConstraints2D constraints;
        public Vector2 centerOfMass;
        [NonSerialized] Vector2 force;
        [NonSerialized] float torque;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        public void AddForce(Vector2 f) => force += f;
        public void AddTorque(float t) => torque += t;

        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                velocity *= 1f / (1f + drag * dt);
                // Torque is divided by mass here; Unity divides by the body's rotational inertia,
                // so spin rates differ for the same torque.
                angularVelocity += torque / mass * Mathf.Rad2Deg * dt;
                angularVelocity *= 1f / (1f + angularDrag * dt);
            }
            force = Vector2.zero;
            torque = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocity.x = 0;
        }

        internal void Move(float dt)
        {
            transform.position += (Vector3)(velocity * dt);
            if (angularVelocity != 0)
                transform.rotation = Quaternion.Euler(0, 0, angularVelocity * dt) * transform.rotation;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal Vector2 Center => transform.position;
        internal virtual Vector2 HalfSize => Vector2.zero;
        internal virtual bool Contains(Vector2 p) => false;
        internal virtual Vector2 Closest(Vector2 p) => Center;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal override Vector2 HalfSize => new Vector2(WorldRadius, WorldRadius);
        internal override bool Contains(Vector2 p) => (p - Center).magnitude <= WorldRadius;
        internal override Vector2 Closest(Vector2 p)
        {
            var d = p - Center;
            return d.magnitude <= WorldRadius ? p : Center + d.normalized * WorldRadius;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 HalfSize { get { var s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) / 2; } }
        internal override bool Contains(Vector2 p) { var c = Center; var h = HalfSize; return Mathf.Abs(p.x - c.x) <= h.x && Mathf.Abs(p.y - c.y) <= h.y; }
        internal override Vector2 Closest(Vector2 p)
        {
            var c = Center; var h = HalfSize;
            return new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
        }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        internal Rigidbody2D Body => GetComponent<Rigidbody2D>();
        internal virtual void Apply(float dt) { }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor;
        public Vector2 connectedAnchor;
        /// <summary>
        /// This stub never reads the flag, so connectedAnchor is used exactly as assigned; with the
        /// flag set, Unity works out connectedAnchor itself.
        /// </summary>
        public bool autoConfigureConnectedAnchor = true;
        internal Vector2 Target => connectedBody != null ? connectedBody.position + connectedAnchor : connectedAnchor;
    }

    /// <summary>Pulls its body toward the connected body once farther than distance.</summary>
    public class SpringJoint2D : AnchoredJoint2D
    {
        public float distance = 1f;
        /// <summary>
        /// These values are fixed here, where Unity exposes frequency and damping ratio as settable
        /// properties.
        /// </summary>
        const float frequency = 2f, dampingRatio = 0.5f;

        internal override void Apply(float dt)
        {
            var body = Body;
            if (body == null || body.isKinematic) return;
            var d = Target - (body.position + anchor);
            float stretch = d.magnitude - distance;
            // Only a stretched spring acts, and only on this body; Unity's spring also pushes when
            // the bodies are too close and acts on the connected body as well.
            if (stretch <= 0) return;
            var dir = d.normalized;
            float w = 2 * Mathf.PI * frequency;
            float along = Vector2.Dot(body.velocity, dir);
            body.velocity += dir * (w * w * stretch - 2 * dampingRatio * w * along) * dt;
        }
    }

    /// <summary>
    /// The inherited Apply is empty, so this joint does nothing here, while a hinge in Unity pins
    /// its bodies together.
    /// </summary>
    public class HingeJoint2D : AnchoredJoint2D { }

    /// <summary>Keeps the connected body at its anchor on this body.</summary>
    public class FixedJoint2D : AnchoredJoint2D
    {
        internal override void Apply(float dt)
        {
            var body = Body;
            if (body == null || connectedBody == null) return;
            connectedBody.position = body.position + anchor - connectedAnchor;
            connectedBody.velocity = body.velocity;
        }
    }

    public class ConstantForce2D : Behaviour
    {
        public Vector2 force;
        public float torque;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        internal static void Reset() => touching.Clear();

        static IEnumerable<T> Live<T>() where T : Component =>
            Runtime.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).Where(c => !(c is Behaviour b) || b.enabled);

        public static Collider2D OverlapPoint(Vector2 point) => Live<Collider2D>().FirstOrDefault(c => c.Contains(point));

        /// <summary>The collider under a screen point, nearest to the main camera first.</summary>
        internal static Collider2D UnderScreenPoint(Vector2 screen)
        {
            var cam = Camera.main;
            if (cam == null) return null;
            return Live<Collider2D>()
                .Select(c => (c, depth: c.transform.position.z - cam.transform.position.z))
                .Where(x => x.depth > 0 && x.c.Contains(cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, x.depth))))
                .OrderBy(x => x.depth).Select(x => x.c).FirstOrDefault();
        }

        internal static void Step(float dt)
        {
            var bodies = Live<Rigidbody2D>().ToArray();
            foreach (var b in bodies)
            {
                var cf = b.GetComponent<ConstantForce2D>();
                if (cf != null && cf.enabled) { b.AddForce(cf.force); b.AddTorque(cf.torque); }
                b.Integrate(dt);
            }
            foreach (var j in Live<Joint2D>().ToArray()) j.Apply(dt);
            foreach (var b in bodies) b.Move(dt);

            var colliders = Live<Collider2D>().ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int k = i + 1; k < colliders.Length; k++)
                {
                    Collider2D a = colliders[i], c = colliders[k];
                    Rigidbody2D ra = a.attachedRigidbody, rc = c.attachedRigidbody;
                    if (ra == null && rc == null || ra == rc) continue;
                    if (Overlap(a, c)) now.Add((a, c));
                }
            foreach (var (a, c) in now.Where(p => !touching.Contains(p)).ToArray())
            {
                if (a.isTrigger || c.isTrigger)
                {
                    Runtime.Send(a.gameObject, "OnTriggerEnter2D", c, false);
                    Runtime.Send(c.gameObject, "OnTriggerEnter2D", a, false);
                }
                else
                {
                    Vector2 va = a.attachedRigidbody?.velocity ?? Vector2.zero, vc = c.attachedRigidbody?.velocity ?? Vector2.zero;
                    var point = (a.Closest(c.Center) + c.Closest(a.Center)) / 2;
                    var contacts = new[] { new ContactPoint2D { point = point } };
                    Runtime.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = c, relativeVelocity = vc - va, contacts = contacts }, false);
                    Runtime.Send(c.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a, relativeVelocity = va - vc, contacts = contacts }, false);
                }
            }
            // Exits are raised only for trigger pairs, and no stay messages are sent at all; Unity
            // also sends OnCollisionExit2D and the Stay messages.
            foreach (var (a, c) in touching.Where(p => !now.Contains(p)).ToArray())
                if ((a.isTrigger || c.isTrigger) && a && c)
                {
                    Runtime.Send(a.gameObject, "OnTriggerExit2D", c, false);
                    Runtime.Send(c.gameObject, "OnTriggerExit2D", a, false);
                }
            touching = now;
            // Only bodies against body-less ground are pushed apart; two overlapping bodies get
            // OnCollisionEnter2D but pass through each other, where Unity would keep them apart.
            foreach (var c in colliders.Where(c => !c.isTrigger && c.attachedRigidbody is Rigidbody2D rb && !rb.isKinematic))
                foreach (var ground in colliders.Where(g => !g.isTrigger && g.attachedRigidbody == null))
                    PushOut(c, ground);
        }

        static void PushOut(Collider2D c, Collider2D ground)
        {
            if (!Overlap(c, ground)) return;
            var center = c.Center;
            var surface = ground.Closest(center);
            var normal = (center - surface).normalized;
            float depth;
            if (normal == Vector2.zero)
            {
                // The centre is inside: out through the nearest face.
                var d = center - ground.Center; var h = ground.HalfSize;
                normal = h.x - Mathf.Abs(d.x) < h.y - Mathf.Abs(d.y) ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y));
                depth = Mathf.Abs(normal.x) > 0 ? h.x - Mathf.Abs(d.x) + c.HalfSize.x : h.y - Mathf.Abs(d.y) + c.HalfSize.y;
            }
            else depth = Vector2.Dot(c.HalfSize, new Vector2(Mathf.Abs(normal.x), Mathf.Abs(normal.y))) - (center - surface).magnitude;
            var body = c.attachedRigidbody;
            body.position += normal * depth;
            float into = Vector2.Dot(body.velocity, normal);
            if (into >= 0) return;
            body.velocity -= normal * into;
            // Friction takes up to 0.4 of the stopped speed off the sliding speed.
            var slide = body.velocity - normal * Vector2.Dot(body.velocity, normal);
            body.velocity -= slide.normalized * Mathf.Min(slide.magnitude, -0.4f * into);
        }

        static bool Overlap(Collider2D a, Collider2D c)
        {
            if (a is CircleCollider2D ca && c is CircleCollider2D cc)
                return (ca.Center - cc.Center).magnitude <= ca.WorldRadius + cc.WorldRadius;
            if (a is CircleCollider2D circle) return (c.Closest(circle.Center) - circle.Center).magnitude <= circle.WorldRadius;
            if (c is CircleCollider2D circle2) return (a.Closest(circle2.Center) - circle2.Center).magnitude <= circle2.WorldRadius;
            Vector2 d = a.Center - c.Center, h = a.HalfSize + c.HalfSize;
            return Mathf.Abs(d.x) <= h.x && Mathf.Abs(d.y) <= h.y;
        }
    }

    // The 3D physics types, which the scripts only refer to.
    public class Rigidbody : Component
    {
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    }
    public class Joint : Component { public Rigidbody connectedBody; }
    public class CharacterJoint : Joint { }
}
