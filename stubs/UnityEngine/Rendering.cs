// Stand-in for the engine's rendering side: Camera, GeometryUtility, renderers, sprites, materials,
// shaders, text meshes, canvases. Nothing is drawn; bounds and visibility are computed as the engine does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();

        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main => all.FirstOrDefault(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));

        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);

        float HalfHeight => orthographicSize;
        float HalfWidth => orthographicSize * pixelWidth / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            // Every camera is treated as orthographic and unrotated, unlike Unity, which applies
            // the camera's rotation and uses a perspective projection when orthographic is false.
            return new Vector3(c.x + (p.x / pixelWidth * 2 - 1) * HalfWidth, c.y + (p.y / pixelHeight * 2 - 1) * HalfHeight, c.z + p.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / (2 * HalfWidth) + 0.5f, (p.y - c.y) / (2 * HalfHeight) + 0.5f, p.z - c.z);
        }

        /// <summary>
        /// The box always faces the world axes, so a rotated camera or one with orthographic false
        /// gives the wrong planes, unlike Unity.
        /// </summary>
        internal Plane[] FrustumPlanes()
        {
            var c = transform.position;
            return new[]
            {
                new Plane(Vector3.right, new Vector3(c.x - HalfWidth, 0, 0)),
                new Plane(Vector3.left, new Vector3(c.x + HalfWidth, 0, 0)),
                new Plane(Vector3.up, new Vector3(0, c.y - HalfHeight, 0)),
                new Plane(Vector3.down, new Vector3(0, c.y + HalfHeight, 0)),
                new Plane(Vector3.forward, new Vector3(0, 0, c.z + nearClipPlane)),
                new Plane(new Vector3(0, 0, -1), new Vector3(0, 0, c.z + farClipPlane)),
            };
        }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera) => camera.FrustumPlanes();

        /// <summary>True when the box is inside or crosses every plane.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var p in planes)
            {
                var n = p.normal;
                var e = bounds.extents;
                float r = e.x * Math.Abs(n.x) + e.y * Math.Abs(n.y) + e.z * Math.Abs(n.z);
                if (p.GetDistanceToPoint(bounds.center) + r < 0) return false;
            }
            return true;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            name = "Texture2D";
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
            var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0);
            return new Sprite { texture = texture, rect = rect, bounds = new Bounds(center, size), name = texture?.name };
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        static readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        /// <summary>
        /// A new shader is returned for any name, unlike Unity, which returns null when no shader
        /// has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static void SetGlobalFloat(string name, float value) => floats[name] = value;
        public static void SetGlobalVector(string name, Vector4 value) => vectors[name] = value;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) { name = shader?.name; }

        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            mainTexture = source.mainTexture;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get; set; }

        public void SetColor(string property, Color value) => colors[property] = value;
        public Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : Color.white;
    }

    public sealed class Font : Object { }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Renderer : Component
    {
        Material materialValue;
        bool wasVisible;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Both properties share one field, so setting or changing material also changes
        /// sharedMaterial, unlike Unity, where reading material makes a copy for this renderer
        /// alone.
        /// </summary>
        public Material material { get => materialValue; set => materialValue = value; }
        public Material sharedMaterial { get => materialValue; set => materialValue = value; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        /// <summary>
        /// The box is a unit cube scaled by the transform, while Unity takes a MeshRenderer's
        /// bounds from its mesh.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.Scale(Vector3.one, transform.lossyScale));

        internal bool IsVisibleTo(Plane[] planes) => enabled && gameObject.activeInHierarchy && GeometryUtility.TestPlanesAABB(planes, bounds);

        /// <summary>Sends OnBecameInvisible when a renderer that was seen leaves the camera's view.</summary>
        internal static void SendVisibility()
        {
            var cam = Camera.main;
            if (cam == null) return;
            var planes = cam.FrustumPlanes();
            foreach (var r in Engine.components.OfType<Renderer>().ToList())
            {
                if (r.destroyed) continue;
                bool visible = r.IsVisibleTo(planes);
                if (r.wasVisible && !visible) Engine.SendToObject(r.gameObject, "OnBecameInvisible");
                r.wasVisible = visible;
            }
        }

        protected Bounds WorldBox(Bounds local)
        {
            var box = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
            var e = local.extents;
            for (int i = 0; i < 8; i++)
            {
                var corner = local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                box.Encapsulate(transform.TransformPoint(corner));
            }
            return box;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        Vector2? sizeValue;

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }

        /// <summary>The size drawn in Sliced and Tiled modes; the sprite's size until one is set.</summary>
        public Vector2 size
        {
            get => sizeValue ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero);
            set => sizeValue = value;
        }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null && drawMode == SpriteDrawMode.Simple) return new Bounds(transform.position, Vector3.zero);
                var local = drawMode == SpriteDrawMode.Simple ? sprite.bounds : new Bounds(Vector3.zero, size);
                return WorldBox(local);
            }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public AnimationCurve widthCurve { get; set; } = AnimationCurve.Linear(0, 1, 1, 1);

        public int positionCount
        {
            get => positions.Length;
            set { var p = positions; Array.Resize(ref p, Math.Max(0, value)); positions = p; }
        }

        public void SetPosition(int index, Vector3 position)
        {
            // An index out of range is ignored silently, while Unity logs an error.
            if (index >= 0 && index < positions.Length) positions[index] = position;
        }

        public Vector3 GetPosition(int index) => index >= 0 && index < positions.Length ? positions[index] : Vector3.zero;

        public void SetPositions(Vector3[] values)
        {
            for (int i = 0; i < Math.Min(values.Length, positions.Length); i++) positions[i] = values[i];
        }

        public int GetPositions(Vector3[] values)
        {
            int n = Math.Min(values.Length, positions.Length);
            Array.Copy(positions, values, n);
            return n;
        }

        public override Bounds bounds
        {
            get
            {
                if (positions.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var box = new Bounds(positions[0], Vector3.zero);
                foreach (var p in positions) box.Encapsulate(p);
                return box;
            }
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }

    [RequireComponent(typeof(RectTransform))]
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
