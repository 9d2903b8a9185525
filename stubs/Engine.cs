// Stand-in for the Unity engine, written for this project: the frame loop (messages, coroutines,
// invokes, deferred destruction, trigger and collision messages), prefab copies, time, input and
// scene loading. Not the engine's code. The members of Engine are for the host that plays the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>While true, new game objects are prefabs: outside the running scene.</summary>
        public static bool buildingPrefabs;

        internal static readonly List<GameObject> s_objects = new();
        internal static readonly List<Coroutine> s_coroutines = new();
        internal static readonly List<Invocation> s_invokes = new();
        internal static readonly List<Object> s_toDestroy = new();
        internal static readonly Dictionary<string, Action> s_scenes = new();
        internal static string s_sceneToLoad;
        internal static double s_time;
        internal static int s_frame;
        private static HashSet<(Collider, Collider)> s_contacts = new();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new();
        private const double c_epsilon = 1e-6;

        internal class Invocation
        {
            internal MonoBehaviour m_owner;
            internal MethodInfo m_method;
            internal double m_next;
            internal float m_rate;
        }

        /// <summary>Destroys the running scene and builds the one registered under that name.</summary>
        public static void LoadScene(string p_name)
        {
            foreach (GameObject l_root in s_objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(l_root);
            s_objects.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_toDestroy.Clear();
            s_contacts.Clear();
            s_sceneToLoad = null;
            Input.s_held.Clear();
            Input.s_previous.Clear();
            s_scenes[p_name]();
        }

        public static void Frames(int p_count, params KeyCode[] p_keys)
        {
            for (int i = 0; i < p_count; i++) Frame(p_keys);
        }

        /// <summary>One frame of Time.deltaTime with these keys held.</summary>
        public static void Frame(params KeyCode[] p_keys)
        {
            Input.s_held = new HashSet<KeyCode>(p_keys);
            s_frame++;
            s_time += Time.deltaTime;

            foreach (Component l_c in LiveComponents().Where(c => c.m_awoken && !c.m_started && IsEnabled(c)).ToList())
            {
                l_c.m_started = true;
                Send(l_c, "Start");
            }
            StepPhysics();
            foreach (Component l_c in LiveComponents().Where(c => c.m_started).ToList())
            {
                if (!l_c.m_destroyed && IsEnabled(l_c) && l_c.gameObject.activeInHierarchy) Send(l_c, "Update");
            }
            foreach (Coroutine l_c in s_coroutines.ToList())
            {
                if (l_c.m_resumeFrame <= s_frame && s_time + c_epsilon >= l_c.m_resumeTime) Advance(l_c);
            }
            foreach (Invocation l_i in s_invokes.ToList())
            {
                while (!l_i.m_owner.m_destroyed && s_time + c_epsilon >= l_i.m_next)
                {
                    l_i.m_next += l_i.m_rate;
                    if (l_i.m_owner.gameObject.activeInHierarchy) Call(l_i.m_owner, l_i.m_method, null);
                }
            }
            s_invokes.RemoveAll(i => i.m_owner.m_destroyed);
            FlushDestroyed();
            if (s_sceneToLoad != null) LoadScene(s_sceneToLoad);
            Input.s_previous = Input.s_held;
        }

        internal static IEnumerable<Component> LiveComponents() =>
            s_objects.ToList().Where(g => !g.m_destroyed && g.activeInHierarchy).SelectMany(g => g.m_components.ToList());

        internal static IEnumerable<GameObject> Hierarchy(GameObject p_root) =>
            new[] { p_root }.Concat(p_root.transform.m_children.ToList().SelectMany(t => Hierarchy(t.gameObject)));

        private static bool IsEnabled(Component p_component) => p_component is not Behaviour l_b || l_b.enabled;

        /// <summary>Puts a hierarchy into the running scene, then sends Awake.</summary>
        internal static void Register(GameObject p_root)
        {
            foreach (GameObject l_go in Hierarchy(p_root))
            {
                l_go.m_live = true;
                s_objects.Add(l_go);
            }
            Wake(p_root);
        }

        /// <summary>Awake, once, for each component whose object is active.</summary>
        internal static void Wake(GameObject p_root)
        {
            foreach (Component l_c in Hierarchy(p_root).Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.ToList()).ToList())
            {
                if (l_c.m_awoken) continue;
                l_c.m_awoken = true;
                Send(l_c, "Awake");
            }
        }

        internal static GameObject CopyHierarchy(GameObject p_source, Dictionary<Object, Object> p_map)
        {
            var l_copy = new GameObject(p_source.name, false) { tag = p_source.tag, layer = p_source.layer, m_active = p_source.m_active };
            p_map[p_source] = l_copy;
            p_map[p_source.transform] = l_copy.transform;
            l_copy.transform.localPosition = p_source.transform.localPosition;
            l_copy.transform.localRotation = p_source.transform.localRotation;
            l_copy.transform.localScale = p_source.transform.localScale;
            foreach (Component l_c in p_source.m_components.Where(c => c is not Transform))
            {
                var l_new = (Component)Activator.CreateInstance(l_c.GetType(), true);
                l_copy.Attach(l_new);
                p_map[l_c] = l_new;
            }
            foreach (Transform l_child in p_source.transform.m_children)
            {
                CopyHierarchy(l_child.gameObject, p_map).transform.SetParent(l_copy.transform, false);
            }
            return l_copy;
        }

        /// <summary>Copies the fields the engine serializes; references into the copied hierarchy point into the copy.</summary>
        internal static void CopyFields(Dictionary<Object, Object> p_map)
        {
            foreach (var l_pair in p_map.Where(p => p.Key is Component && p.Key is not Transform))
            {
                CopyFields(l_pair.Key, l_pair.Value, p_map);
            }
        }

        private static void CopyFields(object p_source, object p_target, Dictionary<Object, Object> p_map)
        {
            for (Type l_t = p_source.GetType(); l_t != null && l_t != typeof(Object); l_t = l_t.BaseType)
            {
                foreach (FieldInfo l_f in l_t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((l_f.IsPublic || l_f.IsDefined(typeof(SerializeField))) && !l_f.IsInitOnly)
                    {
                        l_f.SetValue(p_target, CopyValue(l_f.GetValue(p_source), p_map));
                    }
                }
            }
        }

        private static object CopyValue(object p_value, Dictionary<Object, Object> p_map)
        {
            switch (p_value)
            {
                case null:
                    return null;
                case Object l_object:
                    return p_map.TryGetValue(l_object, out Object l_copy) ? l_copy : l_object;
                case Array l_array:
                    Array l_newArray = Array.CreateInstance(l_array.GetType().GetElementType(), l_array.Length);
                    for (int i = 0; i < l_array.Length; i++) l_newArray.SetValue(CopyValue(l_array.GetValue(i), p_map), i);
                    return l_newArray;
                case IList l_list:
                    var l_newList = (IList)Activator.CreateInstance(l_list.GetType());
                    foreach (object l_item in l_list) l_newList.Add(CopyValue(l_item, p_map));
                    return l_newList;
            }
            if (p_value.GetType().IsClass && p_value.GetType().IsDefined(typeof(SerializableAttribute), false) && p_value is not string)
            {
                object l_new = Activator.CreateInstance(p_value.GetType(), true);
                CopyFields(p_value, l_new, p_map);
                return l_new;
            }
            return p_value;
        }

        internal static MethodInfo FindMethod(Type p_type, string p_name, int p_parameters)
        {
            if (s_methods.TryGetValue((p_type, p_name, p_parameters), out MethodInfo l_found)) return l_found;
            for (Type l_t = p_type; l_t != null && l_found == null; l_t = l_t.BaseType)
            {
                l_found = l_t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == p_name && m.GetParameters().Length == p_parameters);
            }
            return s_methods[(p_type, p_name, p_parameters)] = l_found;
        }

        /// <summary>Sends a message by name, as the engine does: private and inherited methods included.</summary>
        internal static void Send(Component p_target, string p_message, object p_argument = null)
        {
            MethodInfo l_method = FindMethod(p_target.GetType(), p_message, p_argument == null ? 0 : 1);
            if (l_method != null) Call(p_target, l_method, p_argument == null ? null : new[] { p_argument });
        }

        /// <summary>An exception is logged and the frame goes on, as in the engine.</summary>
        private static object Call(Component p_target, MethodInfo p_method, object[] p_arguments)
        {
            try
            {
                return p_method.Invoke(p_target, p_arguments);
            }
            catch (TargetInvocationException l_e)
            {
                Debug.LogError(l_e.InnerException);
                return null;
            }
        }

        internal static void Advance(Coroutine p_coroutine)
        {
            Behaviour l_owner = p_coroutine.m_owner;
            bool l_alive = !p_coroutine.m_stopped && !l_owner.m_destroyed && l_owner.gameObject.activeInHierarchy;
            try
            {
                l_alive = l_alive && p_coroutine.m_routine.MoveNext();
            }
            catch (Exception l_e)
            {
                Debug.LogError(l_e);
                l_alive = false;
            }
            if (!l_alive)
            {
                s_coroutines.Remove(p_coroutine);
                return;
            }
            p_coroutine.m_resumeFrame = s_frame + 1;
            p_coroutine.m_resumeTime = p_coroutine.m_routine.Current is WaitForSeconds l_wait ? s_time + l_wait.m_seconds : 0;
        }

        private static void FlushDestroyed()
        {
            while (s_toDestroy.Count > 0)
            {
                Object l_object = s_toDestroy[0];
                s_toDestroy.RemoveAt(0);
                if (l_object.m_destroyed) continue;
                if (l_object is GameObject l_go)
                {
                    l_go.transform.SetParent(null, false);
                    DestroyNow(l_go);
                }
                else if (l_object is Component l_c)
                {
                    DestroyComponent(l_c);
                    l_c.gameObject.m_components.Remove(l_c);
                }
            }
        }

        private static void DestroyNow(GameObject p_root)
        {
            foreach (GameObject l_go in Hierarchy(p_root).ToList())
            {
                foreach (Component l_c in l_go.m_components.ToList()) DestroyComponent(l_c);
                l_go.m_destroyed = true;
                s_objects.Remove(l_go);
            }
        }

        private static void DestroyComponent(Component p_component)
        {
            if (p_component.m_awoken) Send(p_component, "OnDestroy");
            p_component.m_destroyed = true;
        }

        private static bool IsLiveCollider(Collider p_collider) =>
            !p_collider.m_destroyed && p_collider.enabled && p_collider.gameObject.m_live && p_collider.gameObject.activeInHierarchy;

        /// <summary>
        /// Colliders of different roots that stop or begin overlapping send OnTriggerExit / Enter when
        /// either is a trigger, OnCollisionEnter when neither is; exits first.
        /// </summary>
        private static void StepPhysics()
        {
            Collider[] l_colliders = LiveColliders().ToArray();
            var l_bounds = l_colliders.Select(c => c.WorldBounds()).ToArray();
            var l_roots = l_colliders.Select(c => c.transform.root).ToArray();
            var l_contacts = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < l_colliders.Length; i++)
            {
                for (int j = i + 1; j < l_colliders.Length; j++)
                {
                    if (l_roots[i] == l_roots[j] || !Collider.Overlap(l_bounds[i], l_bounds[j])) continue;
                    Collider a = l_colliders[i], b = l_colliders[j];
                    l_contacts.Add(a.m_id < b.m_id ? (a, b) : (b, a));
                }
            }
            foreach (var (a, b) in s_contacts.Where(p => !l_contacts.Contains(p)).ToList())
            {
                if (IsLiveCollider(a) && IsLiveCollider(b) && (a.isTrigger || b.isTrigger))
                {
                    SendToObject(a, "OnTriggerExit", b);
                    SendToObject(b, "OnTriggerExit", a);
                }
            }
            foreach (var (a, b) in l_contacts.Where(p => !s_contacts.Contains(p)).ToList())
            {
                if (a.isTrigger || b.isTrigger)
                {
                    SendToObject(a, "OnTriggerEnter", b);
                    SendToObject(b, "OnTriggerEnter", a);
                }
                else
                {
                    SendToObject(a, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
                    SendToObject(b, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
                }
            }
            s_contacts = l_contacts;
        }

        private static void SendToObject(Collider p_receiver, string p_message, object p_argument)
        {
            if (!IsLiveCollider(p_receiver)) return;
            foreach (Component l_c in p_receiver.gameObject.m_components.ToList()) Send(l_c, p_message, p_argument);
        }

        internal static IEnumerable<Collider> LiveColliders() => LiveComponents().OfType<Collider>().Where(c => c.enabled);
    }

    public static class Time
    {
        /// <summary>The fixed frame step: 50 frames a second.</summary>
        public static float deltaTime => 0.02f;
        public static float time => (float)Engine.s_time;
    }

    public enum KeyCode
    {
        None, Space, Tab, E, F, W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow, LeftShift, LeftControl
    }

    public static class Input
    {
        internal static HashSet<KeyCode> s_held = new();
        internal static HashSet<KeyCode> s_previous = new();

        public static bool GetKey(KeyCode p_key) => s_held.Contains(p_key);
        public static bool GetKeyDown(KeyCode p_key) => s_held.Contains(p_key) && !s_previous.Contains(p_key);
        public static bool GetKeyUp(KeyCode p_key) => !s_held.Contains(p_key) && s_previous.Contains(p_key);
        public static bool GetKeyDown(string p_name) => GetKeyDown(Enum.Parse<KeyCode>(p_name, true));

        /// <summary>-1, 0 or 1 from the arrows and WASD.</summary>
        public static float GetAxis(string p_axis) => p_axis == "Horizontal"
            ? Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A)
            : Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);

        private static float Axis(KeyCode p_arrow, KeyCode p_letter) => GetKey(p_arrow) || GetKey(p_letter) ? 1 : 0;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>For the host: what builds the scene of that name.</summary>
        public static void Register(string p_name, System.Action p_build) => Engine.s_scenes[p_name] = p_build;

        /// <summary>Done at the end of the frame.</summary>
        public static void LoadScene(string p_name) => Engine.s_sceneToLoad = p_name;
    }
}
