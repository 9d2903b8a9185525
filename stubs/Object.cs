// Stand-in for the Unity engine, written for this project: objects, game objects, components,
// transforms and behaviours, with the members that the scripts call. Not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string p_header) { } }
    /// <summary>
    /// The attribute is only stored: AddComponent adds no required component here, unlike Unity,
    /// which adds the named component to the game object automatically.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type p_type) { } }

    public class Object
    {
        private static int s_lastId;
        internal readonly int m_id = ++s_lastId;
        internal bool m_destroyed;

        public virtual string name { get; set; }

        /// <summary>A destroyed object equals null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object p_object) => !IsNull(p_object);
        private static bool IsNull(Object p_object) => p_object is null || p_object.m_destroyed;

        public static T Instantiate<T>(T p_original) where T : Object => Instantiate(p_original, null);

        /// <summary>Copies the whole hierarchy into the running scene, then wakes the copy.</summary>
        public static T Instantiate<T>(T p_original, Transform p_parent) where T : Object
        {
            // Anything but a game object or a component fails this cast, unlike Unity, which can
            // also copy other kinds of object.
            GameObject l_source = p_original as GameObject ?? ((Component)(Object)p_original).gameObject;
            var l_map = new Dictionary<Object, Object>();
            GameObject l_copy = Engine.CopyHierarchy(l_source, l_map);
            l_copy.name = l_source.name + "(Clone)";
            if (p_parent != null) l_copy.transform.SetParent(p_parent, false);
            Engine.CopyFields(l_map);
            Engine.Register(l_copy);
            return (T)l_map[p_original];
        }

        /// <summary>Done at the end of the frame.</summary>
        public static void Destroy(Object p_object)
        {
            if (p_object) Engine.s_toDestroy.Add(p_object);
        }

        public static T FindAnyObjectByType<T>() where T : Object => Engine.LiveComponents().OfType<T>().FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => FindAnyObjectByType<T>();
        public static Object[] FindObjectsOfType(Type p_type)
        {
            Component[] l_found = Engine.LiveComponents().Where(p_type.IsInstanceOfType).ToArray();
            Array l_array = Array.CreateInstance(p_type, l_found.Length);
            Array.Copy(l_found, l_array, l_found.Length);
            return (Object[])l_array;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new();
        internal bool m_live;
        internal bool m_active = true;
        private string m_name;

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string p_name = "New Game Object") : this(p_name, false)
        {
            if (!Engine.buildingPrefabs) Engine.Register(this);
        }

        internal GameObject(string p_name, bool p_unused)
        {
            m_name = p_name;
            transform = new Transform();
            Attach(transform);
        }

        public override string name { get => m_name; set => m_name = value; }
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool p_active)
        {
            m_active = p_active;
            if (m_live && p_active) Engine.Wake(this);
        }

        internal void Attach(Component p_component)
        {
            p_component.m_gameObject = this;
            m_components.Add(p_component);
        }

        public T AddComponent<T>() where T : Component
        {
            T l_component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(l_component);
            if (m_live) Engine.Wake(this);
            return l_component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T p_component) => (p_component = GetComponent<T>()) != null;

        public T[] GetComponentsInChildren<T>() => Engine.Hierarchy(this).Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<T>()).ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// Inactive game objects are searched too, unlike Unity, whose overload without arguments
        /// skips them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform l_t = transform; l_t != null; l_t = l_t.parent)
            {
                T l_found = l_t.gameObject.GetComponent<T>();
                if (l_found != null) return l_found;
            }
            return default;
        }

        /// <summary>
        /// A tag that no object carries, defined or not, gives null here, unlike Unity, which
        /// throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string p_tag) =>
            Engine.s_objects.FirstOrDefault(g => g.tag == p_tag && !g.m_destroyed && g.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken, m_started;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T p_component) => gameObject.TryGetComponent(out p_component);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_enabled = true;
        /// <summary>
        /// The setter only stores the flag and calls nothing itself, while Unity calls OnEnable or
        /// OnDisable at once when the value changes.
        /// </summary>
        public bool enabled { get => m_enabled; set => m_enabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object p_message) => Console.WriteLine(p_message);

        /// <summary>Runs to the first yield at once, then once per frame or after its wait.</summary>
        public Coroutine StartCoroutine(IEnumerator p_routine)
        {
            var l_coroutine = new Coroutine { m_owner = this, m_routine = p_routine };
            Engine.s_coroutines.Add(l_coroutine);
            Engine.Advance(l_coroutine);
            return l_coroutine;
        }

        public Coroutine StartCoroutine(string p_methodName) =>
            StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), p_methodName, 0).Invoke(this, null));

        public void StopCoroutine(Coroutine p_coroutine)
        {
            if (p_coroutine != null) p_coroutine.m_stopped = true;
        }

        public void InvokeRepeating(string p_methodName, float p_delay, float p_rate) =>
            Engine.s_invokes.Add(new Engine.Invocation { m_owner = this, m_method = Engine.FindMethod(GetType(), p_methodName, 0), m_next = Engine.s_time + p_delay, m_rate = p_rate });
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal bool m_stopped;
        internal double m_resumeTime;
        internal int m_resumeFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float p_seconds) { m_seconds = p_seconds; }
    }

    public class Transform : Component, IEnumerable
    {
        private Vector3 m_localPosition;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;
        private Transform m_parent;
        internal readonly List<Transform> m_children = new();

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Transform parent { get => m_parent; set => SetParent(value); }
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;
        public Transform GetChild(int p_index) => m_children[p_index];
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p_point) => position + rotation * Vector3.Scale(lossyScale, p_point);

        public Vector3 InverseTransformPoint(Vector3 p_point)
        {
            Vector3 l_scale = lossyScale;
            Vector3 l_local = Quaternion.Inverse(rotation) * (p_point - position);
            return new Vector3(l_local.x / l_scale.x, l_local.y / l_scale.y, l_local.z / l_scale.z);
        }

        public void SetParent(Transform p_parent, bool p_worldPositionStays = true)
        {
            Vector3 l_position = position;
            Quaternion l_rotation = rotation;
            m_parent?.m_children.Remove(this);
            m_parent = p_parent;
            p_parent?.m_children.Add(this);
            // Only world position and rotation are kept; localScale stays as it was, unlike Unity,
            // which also changes it so that the world scale stays the same.
            if (p_worldPositionStays)
            {
                position = l_position;
                rotation = l_rotation;
            }
        }

        /// <summary>In the transform's own space.</summary>
        public void Translate(Vector3 p_translation) => position += rotation * p_translation;

        /// <summary>Degrees, in the transform's own space.</summary>
        public void Rotate(Vector3 p_eulers) => m_localRotation = m_localRotation * Quaternion.Euler(p_eulers);
    }
}
