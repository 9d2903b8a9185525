// Stand-in for the Unity engine, written for this project: physics, audio, lights, rendering,
// animation, UI, video, logging, JSON and the application folder, with the members that the
// scripts call. State only, except colliders and raycasts, which the frame loop really tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        /// <summary>World centre, world half extents, and the radius of a sphere (-1 for a box).</summary>
        internal abstract (Vector3 center, Vector3 extents, float radius) WorldBounds();

        internal static bool Overlap((Vector3 center, Vector3 extents, float radius) a, (Vector3 center, Vector3 extents, float radius) b)
        {
            if (a.radius >= 0 && b.radius >= 0) return Vector3.Distance(a.center, b.center) <= a.radius + b.radius;
            if (a.radius >= 0) (a, b) = (b, a);
            if (b.radius >= 0) return Vector3.Distance(ClosestPoint(a, b.center), b.center) <= b.radius;
            Vector3 l_d = a.center - b.center, l_e = a.extents + b.extents;
            return Math.Abs(l_d.x) <= l_e.x && Math.Abs(l_d.y) <= l_e.y && Math.Abs(l_d.z) <= l_e.z;
        }

        private static Vector3 ClosestPoint((Vector3 center, Vector3 extents, float radius) p_box, Vector3 p_point) => new(
            Math.Clamp(p_point.x, p_box.center.x - p_box.extents.x, p_box.center.x + p_box.extents.x),
            Math.Clamp(p_point.y, p_box.center.y - p_box.extents.y, p_box.center.y + p_box.extents.y),
            Math.Clamp(p_point.z, p_box.center.z - p_box.extents.z, p_box.center.z + p_box.extents.z));

        /// <summary>Distance along the ray to where it enters the bounds, or -1.</summary>
        internal float Intersect(Vector3 p_origin, Vector3 p_direction)
        {
            var l_b = WorldBounds();
            if (l_b.radius >= 0)
            {
                Vector3 l_o = p_origin - l_b.center;
                float l_p = Vector3.Dot(l_o, p_direction), l_q = Vector3.Dot(l_o, l_o) - l_b.radius * l_b.radius;
                if (l_q <= 0) return 0;
                float l_disc = l_p * l_p - l_q;
                return l_disc < 0 || l_p > 0 ? -1 : -l_p - MathF.Sqrt(l_disc);
            }
            float l_near = 0, l_far = float.MaxValue;
            float[] l_origin = { p_origin.x, p_origin.y, p_origin.z }, l_dir = { p_direction.x, p_direction.y, p_direction.z };
            float[] l_min = { l_b.center.x - l_b.extents.x, l_b.center.y - l_b.extents.y, l_b.center.z - l_b.extents.z };
            float[] l_max = { l_b.center.x + l_b.extents.x, l_b.center.y + l_b.extents.y, l_b.center.z + l_b.extents.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(l_dir[i]) < 1e-8f)
                {
                    if (l_origin[i] < l_min[i] || l_origin[i] > l_max[i]) return -1;
                    continue;
                }
                float l_t1 = (l_min[i] - l_origin[i]) / l_dir[i], l_t2 = (l_max[i] - l_origin[i]) / l_dir[i];
                l_near = Math.Max(l_near, Math.Min(l_t1, l_t2));
                l_far = Math.Min(l_far, Math.Max(l_t1, l_t2));
            }
            return l_near <= l_far ? l_near : -1;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override (Vector3, Vector3, float) WorldBounds()
        {
            Quaternion l_r = transform.rotation;
            Vector3 l_h = Vector3.Scale(size * 0.5f, transform.lossyScale);
            Vector3 l_x = l_r * new Vector3(l_h.x, 0, 0), l_y = l_r * new Vector3(0, l_h.y, 0), l_z = l_r * new Vector3(0, 0, l_h.z);
            Vector3 l_extents = new(Math.Abs(l_x.x) + Math.Abs(l_y.x) + Math.Abs(l_z.x), Math.Abs(l_x.y) + Math.Abs(l_y.y) + Math.Abs(l_z.y), Math.Abs(l_x.z) + Math.Abs(l_y.z) + Math.Abs(l_z.z));
            return (transform.TransformPoint(center), l_extents, -1);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override (Vector3, Vector3, float) WorldBounds()
        {
            Vector3 l_s = transform.lossyScale;
            float l_r = radius * Math.Max(Math.Abs(l_s.x), Math.Max(Math.Abs(l_s.y), Math.Abs(l_s.z)));
            return (transform.TransformPoint(center), new Vector3(l_r, l_r, l_r), l_r);
        }
    }

    public class Rigidbody : Component { }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>Every collider that the ray enters within maxDistance.</summary>
        public static RaycastHit[] RaycastAll(Vector3 p_origin, Vector3 p_direction, float p_maxDistance)
        {
            Vector3 l_dir = p_direction.normalized;
            var l_hits = new List<RaycastHit>();
            foreach (Collider l_c in Engine.LiveColliders())
            {
                float l_t = l_c.Intersect(p_origin, l_dir);
                if (l_t >= 0 && l_t <= p_maxDistance) l_hits.Add(new RaycastHit { transform = l_c.transform, point = p_origin + l_dir * l_t });
            }
            return l_hits.ToArray();
        }
    }

    public static class LayerMask
    {
        private static readonly Dictionary<string, int> s_layers = new();
        public static int NameToLayer(string p_name) => s_layers.TryGetValue(p_name, out int l_layer) ? l_layer : s_layers[p_name] = 8 + s_layers.Count;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object { }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float time;
        public float pitch = 1f;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float maxDistance = 500f;
        public float spatialBlend;
        public AudioRolloffMode rolloffMode;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Material
    {
        private readonly Dictionary<string, Color> m_colors = new();
        public void SetColor(string p_name, Color p_color) => m_colors[p_name] = p_color;
        public Color GetColor(string p_name) => m_colors.TryGetValue(p_name, out Color l_color) ? l_color : default;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material m_material;
        /// <summary>Each renderer has its own material.</summary>
        public Material material => m_material ??= new Material();
    }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour { }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, int> m_integers = new();
        public void SetInteger(string p_name, int p_value) => m_integers[p_name] = p_value;
        public int GetInteger(string p_name) => m_integers.TryGetValue(p_name, out int l_value) ? l_value : 0;
    }

    public static class Debug
    {
        public static void Log(object p_message) => Console.WriteLine(p_message);
        public static void LogWarning(object p_message) => Console.WriteLine("Warning: " + p_message);
        public static void LogError(object p_message) => Console.WriteLine("Error: " + p_message);
        public static void DrawRay(Vector3 p_start, Vector3 p_direction, Color p_color) { }
    }

    public static class JsonUtility
    {
        /// <summary>Public fields, handed on to System.Text.Json.</summary>
        public static string ToJson(object p_object) => JsonSerializer.Serialize(p_object, p_object.GetType(), new JsonSerializerOptions { IncludeFields = true });
    }

    public static class Application
    {
        private static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "stealth-game-data");

        /// <summary>A folder that exists; the host or a test may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(s_persistentDataPath).FullName;
            set => s_persistentDataPath = value;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic { }

    public class RawImage : Graphic { }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length { get; set; }
    }

    public class VideoPlayer : Behaviour
    {
        private readonly Dictionary<ushort, float> m_volumes = new();
        public VideoClip clip;
        public void SetDirectAudioVolume(ushort p_track, float p_volume) => m_volumes[p_track] = p_volume;
        public float GetDirectAudioVolume(ushort p_track) => m_volumes.TryGetValue(p_track, out float l_volume) ? l_volume : 1f;
    }
}
