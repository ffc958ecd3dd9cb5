// Stand-in for the Unity engine: plain physics. Bodies move by their velocity each fixed step, slow
// to rest by drag, and fall to the ground at y = 0. There is no collision detection: the host says
// which objects touch.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse
    }

    public class Rigidbody : Component
    {
        const float Drag = 3f, Rest = 0.05f;
        public float mass = 1;
        public Vector3 velocity;
        public bool useGravity = true;
        [SerializeField] bool m_IsKinematic;

        public bool isKinematic
        {
            get => m_IsKinematic;
            set
            {
                m_IsKinematic = value;
                if (value)
                    velocity = Vector3.zero;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic)
                return;
            // Force mode changes velocity at once by force / mass × fixedDeltaTime, while Unity
            // stores the force and applies it in the next physics step. For example, force 10 on
            // mass 2 adds 0.1 right away.
            velocity += mode == ForceMode.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }

        internal void Step(float dt)
        {
            if (m_IsKinematic)
                return;
            Vector3 pos = transform.position;
            bool grounded = useGravity && pos.y <= 0 && velocity.y <= 0;
            if (useGravity && !grounded)
                velocity.y -= 9.81f * dt;
            velocity.x *= Mathf.Max(0, 1 - Drag * dt);
            velocity.z *= Mathf.Max(0, 1 - Drag * dt);
            if (!useGravity)
                velocity.y *= Mathf.Max(0, 1 - Drag * dt);
            pos += velocity * dt;
            if (useGravity && pos.y <= 0)
            {
                pos.y = 0;
                velocity.y = 0;
            }
            if (velocity.magnitude < Rest && (!useGravity || pos.y <= 0))
                velocity = Vector3.zero;
            transform.position = pos;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class CharacterJoint : Component
    {
        public Rigidbody connectedBody;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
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

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) => ignored.Contains((collider1, collider2));

        /// <summary>
        /// For the host: a and b start (begin) or stop touching. Trigger messages go to both sides when
        /// either has a trigger collider, then collision messages when both have solid ones that are still
        /// enabled and not ignored; ignored pairs and disabled colliders send nothing.
        /// </summary>
        public static void Touch(GameObject a, GameObject b, bool begin)
        {
            // No Rigidbody is required on either side, unlike Unity, which sends trigger and
            // collision messages only when at least one of the two objects has a Rigidbody.
            if (!a.activeInHierarchy || !b.activeInHierarchy)
                return;
            Collider triggerA = null, triggerB = null, solidA = null, solidB = null;
            foreach (var ca in a.GetComponents<Collider>())
                foreach (var cb in b.GetComponents<Collider>())
                {
                    if (!ca.enabled || !cb.enabled || GetIgnoreCollision(ca, cb))
                        continue;
                    if (ca.isTrigger || cb.isTrigger)
                    {
                        triggerA ??= ca;
                        triggerB ??= cb;
                    }
                    else if (solidA == null)
                    {
                        solidA = ca;
                        solidB = cb;
                    }
                }
            if (triggerA != null)
            {
                Tell(a, begin ? "OnTriggerEnter" : "OnTriggerExit", triggerB);
                Tell(b, begin ? "OnTriggerEnter" : "OnTriggerExit", triggerA);
            }
            if (solidA != null && solidA.enabled && solidB.enabled && !GetIgnoreCollision(solidA, solidB))
            {
                Tell(a, begin ? "OnCollisionEnter" : "OnCollisionExit", new Collision { gameObject = b, collider = solidB });
                Tell(b, begin ? "OnCollisionEnter" : "OnCollisionExit", new Collision { gameObject = a, collider = solidA });
            }
        }

        static void Tell(GameObject go, string message, object arg)
        {
            foreach (var c in go.GetComponents<MonoBehaviour>())
                if (c.awoken)
                    Engine.Send(c, message, arg);
        }
    }
}
