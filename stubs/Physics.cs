// Stand-in for Unity's 2D physics (UnityEngine): bodies move by their velocity, gravity and forces;
// overlapping boxes make contact messages. There is no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds no friction or bounciness here, unlike Unity's material, which has both.
    /// </summary>
    public class PhysicsMaterial2D : Object { }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType;
        public RigidbodyConstraints2D constraints;
        public float mass = 1;
        public float gravityScale = 1;
        public PhysicsMaterial2D sharedMaterial;
        Vector2 force;

        /// <summary>
        /// The position is ignored here, so no torque results, unlike Unity, where a force applied
        /// away from the centre of mass also turns the body; forces add up until the next Step.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position) => this.force += force;

        internal void Step()
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += (Physics2D.gravity * gravityScale + force / mass) * Time.deltaTime;
            }
            force = Vector2.zero;
            if (bodyType == RigidbodyType2D.Static)
            {
                return;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
            {
                velocity.x = 0;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
            {
                velocity.y = 0;
            }
            transform.position += (Vector3)(velocity * Time.deltaTime);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        /// <summary>
        /// The box sits at the position plus offset and keeps its size as given, ignoring the
        /// transform's scale and rotation, which Unity's BoxCollider2D applies.
        /// </summary>
        internal Vector2 Centre => (Vector2)transform.position + offset;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts;

        public GameObject gameObject => collider.gameObject;
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    /// <summary>The level sets jointAngle, as the swing of the hinge would.</summary>
    public class HingeJoint2D : Joint2D
    {
        public float jointAngle;
    }

    public class SliderJoint2D : Joint2D
    {
        public bool autoConfigureAngle;
        public bool autoConfigureConnectedAnchor;
        public float angle;
    }

    public class FrictionJoint2D : Joint2D
    {
        public float maxForce;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(BoxCollider2D, BoxCollider2D), Vector2?> contacts = new Dictionary<(BoxCollider2D, BoxCollider2D), Vector2?>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add((collider1, collider2));
                ignored.Add((collider2, collider1));
            }
            else
            {
                ignored.Remove((collider1, collider2));
                ignored.Remove((collider2, collider1));
            }
        }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) => ignored.Contains((collider1, collider2));

        internal static void Clear()
        {
            ignored.Clear();
            contacts.Clear();
        }

        /// <summary>
        /// Moves the bodies, then finds the overlapping pairs: a trigger contact (null point) or a
        /// collision with its point at the centre of the overlap.
        /// </summary>
        internal static void Step()
        {
            foreach (Rigidbody2D body in Engine.Live<Rigidbody2D>())
            {
                body.Step();
            }
            List<BoxCollider2D> boxes = Engine.Live<BoxCollider2D>().Where(box => box.enabled).ToList();
            Dictionary<(BoxCollider2D, BoxCollider2D), Vector2?> now = new Dictionary<(BoxCollider2D, BoxCollider2D), Vector2?>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    if (ignored.Contains((a, b)) || !a.GetComponent<Rigidbody2D>() && !b.GetComponent<Rigidbody2D>())
                    {
                        continue;
                    }
                    Vector2 min = Max(a.Centre - a.size / 2, b.Centre - b.size / 2);
                    Vector2 max = Min(a.Centre + a.size / 2, b.Centre + b.size / 2);
                    if (min.x < max.x && min.y < max.y)
                    {
                        // A collision gets one point, the centre of the overlapping area, where
                        // Unity reports the points where the two shapes actually touch.
                        now[(a, b)] = a.isTrigger || b.isTrigger ? (Vector2?)null : (min + max) / 2;
                    }
                }
            }
            foreach (var pair in now)
            {
                Notify(pair.Key, pair.Value, contacts.ContainsKey(pair.Key) ? "Stay" : "Enter");
            }
            foreach (var pair in contacts.Where(pair => !now.ContainsKey(pair.Key)))
            {
                Notify(pair.Key, pair.Value, "Exit");
            }
            contacts = now;
        }

        static Vector2 Max(Vector2 a, Vector2 b) => new Vector2(System.Math.Max(a.x, b.x), System.Math.Max(a.y, b.y));

        static Vector2 Min(Vector2 a, Vector2 b) => new Vector2(System.Math.Min(a.x, b.x), System.Math.Min(a.y, b.y));

        static void Notify((BoxCollider2D a, BoxCollider2D b) pair, Vector2? point, string phase)
        {
            if (pair.a && pair.b)
            {
                Notify(pair.a, pair.b, point, phase);
                Notify(pair.b, pair.a, point, phase);
            }
        }

        static void Notify(Collider2D self, Collider2D other, Vector2? point, string phase)
        {
            object argument = point == null ? other
                : new Collision2D { collider = other, contacts = new[] { new ContactPoint2D { point = point.Value } } };
            foreach (MonoBehaviour behaviour in self.GetComponents<MonoBehaviour>())
            {
                if (Engine.Ready(behaviour))
                {
                    Engine.Send(behaviour, (point == null ? "OnTrigger" : "OnCollision") + phase + "2D", argument);
                }
            }
        }
    }
}
