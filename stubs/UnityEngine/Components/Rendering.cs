// Stand-in for Unity 4.6's rendering assets and components: Texture, Shader, Material, Renderer kinds, TextMesh, Light, Font, Sprite, RenderSettings, Gizmos, GL.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }
    public enum CullMode { Off = 0 }
}

namespace UnityEngine
{
    public enum LightShadows { None = 0, Soft = 2 }

    public class Texture : Object
    {
        int w, h;
        internal Texture() { }
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is dropped here and no GPU texture is made, while Unity's
        /// RenderTexture keeps depth as a property.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public sealed class Font : Object { internal Font() { } }
    public sealed class Sprite : Object { internal Sprite() { } }

    public sealed class Shader : Object
    {
        // the shaders a build holds: Unity's built-in ones that the game names, and the project's own (Host.Shader)
        internal static readonly HashSet<string> built = new HashSet<string> { "Diffuse", "Hidden/Internal-Colored" };
        internal Shader() { }
        public static Shader Find(string name) { return built.Contains(name) ? new Shader { name = name } : null; }
    }

    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        internal Renderer owner;
        public Material(Shader shader) { if (shader == null) throw new ArgumentNullException("shader"); this.shader = shader; }
        public Material(Material source) { name = source.name; shader = source.shader; props = source.props; }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return Bag.Get<Vector2>(props, "_MainTex_Offset"); } set { SetTextureOffset("_MainTex", value); } }
        public void SetInt(string propertyName, int value) { props = Bag.With(props, propertyName, (float)value); }
        public void SetFloat(string propertyName, float value) { props = Bag.With(props, propertyName, value); }
        public void SetColor(string propertyName, Color color) { props = Bag.With(props, propertyName, color); }
        public Color GetColor(string propertyName) { return Bag.Get<Color>(props, propertyName); }
        public void SetVector(string propertyName, Vector4 vector) { props = Bag.With(props, propertyName, vector); }
        public Vector4 GetVector(string propertyName) { return Bag.Get<Vector4>(props, propertyName); }
        public void SetTexture(string propertyName, Texture texture) { props = Bag.With(props, propertyName, texture); }
        public Texture GetTexture(string propertyName) { return Bag.Get<Texture>(props, propertyName); }
        /// <summary>
        /// True only for names already stored in this material's property bag, whereas Unity
        /// answers whether the shader declares the property, set or not.
        /// </summary>
        public bool HasProperty(string propertyName) { return props.ContainsKey(propertyName); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { props = Bag.With(props, propertyName + "_Offset", offset); }
        /// <summary>
        /// Always reports success and binds nothing; Unity's SetPass activates the pass for GL
        /// drawing and can return false.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Renderer : Component
    {
        bool on = true;
        Material[] mats = new Material[0];
        internal Vector3 meshCenter, meshSize = Vector3.one;
        public bool enabled { get { return on; } set { on = value; } }
        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { Material[] m = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1]; m[0] = value; mats = m; }
        }
        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
        public Material material
        {
            get
            {
                Material m = sharedMaterial;
                if (m != null && !ReferenceEquals(m.owner, this)) sharedMaterial = m = new Material(m) { name = m.name + " (Instance)", owner = this };
                return m;
            }
            set { sharedMaterial = value; }
        }
        public Bounds bounds { get { Vector3 a, b; Physics.Box(transform, meshCenter, meshSize, out a, out b); return new Bounds((a + b) * 0.5f, b - a); } }
        /// <summary>
        /// Only Camera.main is tested, against the box from Physics.Box; Unity counts a renderer
        /// visible when any camera, the scene view included, sees it.
        /// </summary>
        public bool isVisible
        {
            get
            {
                Camera c = Camera.main;
                if (!on || c == null || !gameObject.activeInHierarchy) return false;
                Vector3 a, b;
                Physics.Box(transform, meshCenter, meshSize, out a, out b);
                return c.Sees(a, b);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        internal Color startColor = Color.white, endColor = Color.white;
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public sealed class TextMesh : Component
    {
        public float characterSize { get; set; } = 1f;
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static Color ambientLight { get; set; }
        static RenderSettings() { ResetState(); }
        internal static void ResetState()
        {
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        }
    }

    /// <summary>
    /// Every draw call here has an empty body, so nothing is drawn or recorded, unlike Unity, which
    /// draws these in the scene view.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    /// <summary>
    /// All calls are empty: no matrix stack is kept and no lines are drawn, unlike Unity's
    /// immediate-mode GL.
    /// </summary>
    public static class GL
    {
        public const int LINES = 1;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }
}
