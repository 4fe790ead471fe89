// Stand-in for the Unity engine's value types and built-in components (UnityEngine, UnityEngine.UI), not
// the engine: they hold what the scripts set and answer what they ask. No physics, sound or rendering;
// a Sprite is blank placeholder art with a size.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float length = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            return length <= maxDistanceDelta ? target : current + d * (maxDistanceDelta / length);
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Here identity is all zeros and rotation is never applied, whereas Unity's identity is
        /// (0, 0, 0, 1).
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
        public static float Abs(float f) => Math.Abs(f);
        public static float Round(float f) => (float)Math.Round(f);
    }

    /// <summary>Seeded by InitState, so a run can be repeated.</summary>
    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static float value => (float)rng.NextDouble();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// Here the float Range never returns max, since NextDouble is always below 1, whereas
        /// Unity's float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    /// <summary>
    /// These attributes drop their arguments and do nothing here, whereas in Unity they shape the
    /// Inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspectorAttribute : Attribute { }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    /// <summary>Orthographic; the host sets its size and aspect.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect = 1;

        /// <summary>The live camera tagged MainCamera.</summary>
        public static Camera main =>
            Host.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault();

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(d.x / (2 * orthographicSize * aspect) + 0.5f, d.y / (2 * orthographicSize) + 0.5f, d.z);
        }
    }

    /// <summary>A box of size (scaled by the object) around the object's position.</summary>
    public class Collider2D : Behaviour
    {
        /// <summary>
        /// In Unity, Collider2D has no size and cannot be added by itself, and BoxCollider2D
        /// carries the size. Here any Collider2D is a box.
        /// </summary>
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; }
        public Collision2D(GameObject other) { gameObject = other; }
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// velocity is only stored here, with no gravity or movement following, unlike Unity's
        /// Rigidbody2D.
        /// </summary>
        public Vector2 velocity;
    }

    public class MeshCollider : Behaviour { }

    public static class Physics2D
    {
        /// <summary>A live, enabled collider on a layer in the mask whose box overlaps the circle, else null.</summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Host.objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .Select(g => g.GetComponent<Collider2D>()).FirstOrDefault(c => c != null && c.enabled && Overlaps(c, point, radius));

        static bool Overlaps(Collider2D c, Vector2 p, float r)
        {
            Vector3 centre = c.transform.position, scale = c.transform.lossyScale;
            float dx = Math.Max(Math.Abs(p.x - centre.x) - Math.Abs(c.size.x * scale.x) / 2, 0);
            float dy = Math.Max(Math.Abs(p.y - centre.y) - Math.Abs(c.size.y * scale.y) / 2, 0);
            return dx * dx + dy * dy <= r * r;
        }
    }

    /// <summary>Blank placeholder art: a name and a size in world units.</summary>
    public class Sprite : Object
    {
        public Bounds bounds { get; }
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            bounds = new Bounds { size = new Vector3(width, height, 0) };
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, size = sprite.bounds.size;
                return new Bounds { size = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0) };
            }
        }
    }

    public class LineRenderer : Component
    {
        readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    /// <summary>Keeps and reports what plays; makes no sound.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("Audio: " + clip.name + (loop ? " plays in a loop" : " plays"));
        }

        public void PlayOneShot(AudioClip clip) => Debug.Log("Audio: " + clip.name + " plays once");

        public void Stop()
        {
            if (isPlaying)
                Debug.Log("Audio: " + clip.name + " stops");
            isPlaying = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}
