// Stand-in for the Unity engine: the transform hierarchy, the frame loop that sends the messages,
// runs coroutines and destroys objects, and the copy that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }

        public Vector3 position
        {
            // Position is the parent's position plus the local offset, ignoring parent rotation
            // and scale, unlike Unity, where a rotated or scaled parent turns and stretches the
            // child's offset.
            get => parentTransform is null ? m_LocalPosition : parentTransform.position + m_LocalPosition;
            set => m_LocalPosition = parentTransform is null ? value : value - parentTransform.position;
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation;
            set => m_LocalRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform is null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = pos;
            rotation = rot;
            if (was != gameObject.activeInHierarchy && Engine.hold == 0)
                Engine.Activate(gameObject, !was, true);
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<GameObject> built = new List<GameObject>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int hold;
        internal static bool building;
        static float fixedTime;
        static int fixedStep;

        internal static void Send(Component c, string message, object arg = null)
        {
            var type = c.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message);
                messages[(type, message)] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(c, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Awaken(Component c)
        {
            if (c is MonoBehaviour mb && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    Send(mb, "OnEnable");
            }
        }

        /// <summary>
        /// Sends the messages of a change of activeInHierarchy to an object and the children that follow it.
        /// </summary>
        internal static void Activate(GameObject go, bool on, bool top)
        {
            if (!top && !go.activeSelf)
                return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb))
                    continue;
                if (on)
                {
                    if (!mb.awoken)
                        Awaken(mb);
                    else if (mb.enabled)
                        Send(mb, "OnEnable");
                }
                else if (mb.awoken)
                {
                    if (mb.enabled)
                        Send(mb, "OnDisable");
                    mb.StopAllCoroutines();
                }
            }
            foreach (var child in go.transform.children.ToArray())
                Activate(child.gameObject, on, false);
        }

        internal static void EndBuild()
        {
            building = false;
            var list = built.ToArray();
            built.Clear();
            foreach (var go in list)
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        Awaken(c);
        }

        static List<MonoBehaviour> Running(bool started)
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is MonoBehaviour mb && mb.awoken && mb.enabled && mb.started == started)
                            list.Add(mb);
            return list;
        }

        static void Call(List<MonoBehaviour> list, string message)
        {
            foreach (var mb in list)
                if (mb.isActiveAndEnabled && !mb.destroyed)
                    Send(mb, message);
        }

        internal static void Frame()
        {
            SceneManager.LoadPending();
            for (var fresh = Running(false); fresh.Count > 0; fresh = Running(false))
                foreach (var mb in fresh)
                {
                    if (!mb.isActiveAndEnabled || mb.destroyed)
                        continue;
                    mb.started = true;
                    Send(mb, "Start");
                }

            fixedTime += Time.FrameTime * Time.timeScale;
            // A long frame runs as many fixed steps as fit, with no cap like Unity's
            // Time.maximumDeltaTime.
            while (fixedTime >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTime -= Time.fixedDeltaTime;
                fixedStep++;
                Time.deltaTime = Time.fixedDeltaTime;
                Call(Running(true), "FixedUpdate");
                foreach (var body in Object.FindObjectsOfType<Rigidbody>())
                    body.Step(Time.fixedDeltaTime);
                Resume(co => co.wait is WaitForFixedUpdate && co.fixedStep < fixedStep);
            }

            Time.deltaTime = Time.FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var agent in Object.FindObjectsOfType<NavMeshAgent>())
                agent.Step(Time.deltaTime);
            // No LateUpdate is sent, unlike Unity, which calls it after every Update of the frame.
            Call(Running(true), "Update");
            // Any yielded value other than a wait for seconds, an AsyncOperation or a fixed-update
            // wait resumes on the next frame as null does, unlike Unity, which waits for a yielded
            // coroutine or a yield instruction such as WaitUntil to finish.
            Resume(co => co.frame < Time.frameCount && (co.wait is WaitForSeconds ? Time.time >= co.until
                : co.wait is AsyncOperation op ? op.isDone : !(co.wait is WaitForFixedUpdate)));
            Time.frameCount++;

            for (var due = Due(); due.Count > 0; due = Due())
                foreach (var obj in due)
                    DestroyNow(obj);
        }

        static List<Object> Due()
        {
            var due = toDestroy.Where(d => d.at <= Time.time + 1e-5f).Select(d => d.obj).ToList();
            toDestroy.RemoveAll(d => d.at <= Time.time + 1e-5f);
            return due;
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var co in routines.ToArray())
                if (routines.Contains(co) && ready(co))
                {
                    routines.Remove(co);
                    if (Step(co))
                        routines.Add(co);
                }
        }

        /// <summary>
        /// Runs a coroutine to its next yield; false once it has ended or was stopped.
        /// </summary>
        internal static bool Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                    return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            if (co.generation != co.owner.generation || co.owner.destroyed)
                return false;
            co.wait = co.routine.Current;
            co.frame = Time.frameCount;
            co.fixedStep = fixedStep;
            if (co.wait is WaitForSeconds w)
                co.until = Time.time + w.seconds;
            return true;
        }

        internal static void QueueDestroy(Object obj, float at) => toDestroy.Add((obj, at));

        internal static void DestroyNow(Object obj)
        {
            // A component queued for destruction on its own is dropped here without effect, unlike
            // Unity, which removes just that component; only whole GameObjects are destroyed.
            if (!(obj is GameObject go) || go.destroyed)
                return;
            DestroyTree(go, go.activeInHierarchy);
            go.transform.parent?.children.Remove(go.transform);
        }

        static void DestroyTree(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (active && mb.enabled)
                        Send(mb, "OnDisable");
                    Send(mb, "OnDestroy");
                    mb.StopAllCoroutines();
                }
            foreach (var child in go.transform.children.ToArray())
                DestroyTree(child.gameObject, active && child.gameObject.activeSelf);
            go.destroyed = true;
            foreach (var c in go.components)
                c.destroyed = true;
            objects.Remove(go);
        }

        internal static void DestroyAll()
        {
            foreach (var go in objects.ToArray())
                if (go.transform.parent is null)
                    DestroyNow(go);
            toDestroy.Clear();
        }
    }

    /// <summary>
    /// The copy that Instantiate makes: the hierarchy, its components and their serialized fields, with
    /// references into the copied hierarchy pointing at the copies.
    /// </summary>
    internal static class Cloner
    {
        internal static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            var pairs = new List<(Component, Component)>();
            var copy = CopyTree(original, map, pairs);
            foreach (var (from, to) in pairs)
                CopyFields(from, to, map);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(original.name) { tag = original.tag, active = original.activeSelf };
            map[original] = copy;
            foreach (var c in original.components)
            {
                var nc = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType());
                if (!(c is Transform))
                {
                    nc.go = copy;
                    copy.components.Add(nc);
                }
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in original.transform.children)
                CopyTree(child.gameObject, map, pairs).transform.SetParent(copy.transform);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                        newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
            {
                var copy = Activator.CreateInstance(type);
                CopyFields(value, copy, map);
                return copy;
            }
            // A public or SerializeField field holding an instance of a class without the
            // Serializable attribute ends up shared between original and copy, while Unity does
            // not serialize such a field and leaves the copy's own initialized value.
            return value;
        }
    }
}
