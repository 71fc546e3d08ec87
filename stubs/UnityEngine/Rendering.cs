// Stand-in for the game engine's cameras and rendering types (UnityEngine). Cameras map between
// world, viewport and screen (looking along +z, without rotation); renderers, materials, sprites,
// textures and particles hold their values. Nothing is drawn: that is the renderer's part.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        const float fieldOfView = 60f;

        public static Camera main =>
            Runtime.SceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public float aspect => (float)Screen.width / Screen.height;

        float HalfHeight(float depth) => orthographic ? orthographicSize : depth * Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            var c = transform.position;
            float depth = world.z - c.z, h = HalfHeight(depth);
            if (h == 0) return new Vector3(0.5f, 0.5f, depth);
            return new Vector3(0.5f + (world.x - c.x) / (2 * h * aspect), 0.5f + (world.y - c.y) / (2 * h), depth);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var v = WorldToViewportPoint(world);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var c = transform.position;
            float h = HalfHeight(screen.z);
            return new Vector3(c.x + (screen.x / Screen.width - 0.5f) * 2 * h * aspect, c.y + (screen.y / Screen.height - 0.5f) * 2 * h, c.z + screen.z);
        }

        /// <summary>Draws nothing; image effects on the camera's object get their call.</summary>
        public void Render() => Runtime.Send(gameObject, "OnRenderImage", null, true);
    }

    public static class Graphics
    {
        /// <summary>Draws nothing: there is no renderer.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class Texture : Object { }
    public class Texture2D : Texture
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class RenderTexture : Texture { }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture?.name ?? "" };
    }

    /// <summary>A material: the properties its shader declares, and the values set on them.</summary>
    public class Material : Object
    {
        readonly HashSet<string> declared;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>The host's part: a material whose shader declares these properties.</summary>
        public Material(string shaderName, params string[] properties)
        {
            name = shaderName;
            declared = new HashSet<string>(properties) { "_Color", "_MainTex" };
        }
        public Material(Material source)
        {
            name = source.name;
            declared = new HashSet<string>(source.declared);
            values = new Dictionary<string, object>(source.values);
        }

        public bool HasProperty(string property) => declared.Contains(property);
        public void SetFloat(string property, float value) => values[property] = value;
        public void SetColor(string property, Color value) => values[property] = value;
        public Color GetColor(string property) => values.TryGetValue(property, out var v) && v is Color c ? c : Color.white;
        public void SetTexture(string property, Texture value) => values[property] = value;
        public Texture GetTexture(string property) => values.TryGetValue(property, out var v) ? v as Texture : null;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public int sortingLayerID;
        [NonSerialized] bool instanced;
        public Material sharedMaterial;

        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        /// <summary>Draws nothing: there is no renderer.</summary>
        public void SetPositions(Vector3[] points) { }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
    }

    public static class SortingLayer
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int> { ["Default"] = 0 };
        /// <summary>Each layer name has its own id; "Default" is 0.</summary>
        public static int NameToID(string name)
        {
            if (name == null) return 0;
            if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count;
            return id;
        }
    }
}
