// Stand-in for UnityEngine's camera, renderers, materials, shaders, lights, sprites, textures,
// Animation and AnimationCurve. Nothing is drawn: bounds, camera conversions, material values and
// shader globals are computed and kept as Unity documents them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // An orthographic camera looking along its transform's forward.
    public sealed class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye
        {
            Left,
            Right,
            Mono,
        }

        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_NearClipPlane = 0.3f;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.objects)
                {
                    if (go.destroyed || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect;
            float y = (position.y / Screen.height - 0.5f) * 2f * orthographicSize;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = (local.x / (2f * orthographicSize * aspect) + 0.5f) * Screen.width;
            float y = (local.y / (2f * orthographicSize) + 0.5f) * Screen.height;
            return new Vector3(x, y, local.z);
        }

        // Corners in camera space on the plane z ahead: bottom-left, top-left, top-right, bottom-right.
        public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
        {
            float halfW = orthographicSize * aspect;
            float halfH = orthographicSize;
            float x0 = (viewport.xMin * 2f - 1f) * halfW;
            float x1 = (viewport.xMax * 2f - 1f) * halfW;
            float y0 = (viewport.yMin * 2f - 1f) * halfH;
            float y1 = (viewport.yMax * 2f - 1f) * halfH;
            outCorners[0] = new Vector3(x0, y0, z);
            outCorners[1] = new Vector3(x0, y1, z);
            outCorners[2] = new Vector3(x1, y1, z);
            outCorners[3] = new Vector3(x1, y0, z);
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // Texture and pivot are dropped and only rect and pixelsPerUnit are kept; Unity's
            // Sprite keeps both, as sprite.texture and sprite.pivot.
            return new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public sealed class Shader : Object
    {
        internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        public static void SetGlobalInt(string name, int value) { globals[name] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
        public static int GetGlobalInt(string name) { return globals.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public static Vector4 GetGlobalVector(string name) { return globals.TryGetValue(name, out object v) && v is Vector4 f ? f : default(Vector4); }
        public static Color GetGlobalColor(string name) { return globals.TryGetValue(name, out object v) && v is Color c ? c : default(Color); }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// The shader is ignored and the material starts with no float values, while a Unity
        /// material keeps its shader and takes that shader's default property values.
        /// </summary>
        public Material(Shader shader) { }

        public Material(Material source)
        {
            if (source != null)
            {
                foreach (KeyValuePair<string, float> pair in source.floats) floats[pair.Key] = pair.Value;
                name = source.name;
            }
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
    }

    public static class SortingLayer
    {
        /// <summary>
        /// Any name but Default is hashed into an ID without checking that such a layer exists,
        /// while Unity looks the name up among the project's sorting layers.
        /// </summary>
        public static int NameToID(string name) { return name == "Default" ? 0 : StringComparer.Ordinal.GetHashCode(name); }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_SharedMaterial;
        [SerializeField] int m_SortingOrder;
        [SerializeField] int m_SortingLayerID;
        Material instance;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; } }

        // Unity gives each renderer its own copy of the shared material on first access.
        public Material material
        {
            get
            {
                if (instance is null) instance = new Material(m_SharedMaterial);
                return instance;
            }
            set { instance = value; }
        }

        // The renderer's unit size x lossyScale, around the transform's position.
        public Bounds bounds
        {
            get
            {
                Vector2 size = LocalSize;
                Vector3 s = transform.lossyScale;
                // Rotation and depth are ignored, so a rotated renderer gets the same box; Unity's
                // bounds is the world-space box around the rotated geometry.
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
            }
        }

        /// <summary>
        /// Plain Renderer, MeshRenderer and LineRenderer keep this fixed 1 by 1 size, where Unity
        /// measures the mesh or the line's points.
        /// </summary>
        internal virtual Vector2 LocalSize { get { return Vector2.one; } }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }

        internal override Vector2 LocalSize
        {
            get { return m_Sprite == null ? Vector2.one : new Vector2(m_Sprite.rect.width / m_Sprite.pixelsPerUnit, m_Sprite.rect.height / m_Sprite.pixelsPerUnit); }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        public float startWidth { get; set; }
        public float endWidth { get; set; }

        /// <summary>
        /// Empty body: the points are dropped, while Unity's LineRenderer stores them.
        /// </summary>
        public void SetPositions(Vector3[] positions) { }
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] LightType m_Type = LightType.Point;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f;

        public LightType type { get { return m_Type; } set { m_Type = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
    }

    // Plays nothing: no animation clip is run in the stand-in.
    public sealed class Animation : Behaviour
    {
        public bool Play() { return true; }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    // Interpolates its keys linearly; 0 with no keys.
    [Serializable]
    public sealed class AnimationCurve
    {
        Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = (Keyframe[])keys.Clone();
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }

        public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>
        /// Between keys this follows a straight line, while Unity follows each key's tangents,
        /// which this Keyframe does not have.
        /// </summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; ++i)
            {
                if (time <= m_Keys[i].time)
                {
                    Keyframe a = m_Keys[i - 1];
                    Keyframe b = m_Keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
                }
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }
}
