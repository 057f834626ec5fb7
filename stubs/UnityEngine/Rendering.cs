// Stand-in for Unity: renderers, materials and the camera as plain data.
namespace UnityEngine;

/// <summary>
/// This returns a shader for any name, unlike Unity, whose Shader.Find gives null when no shader
/// has that name.
/// </summary>
public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
public class Material : Object { public Color color; public Material(Shader shader) { name = shader.name; } }

public class MaterialPropertyBlock
{
    internal Dictionary<string, Color> colors = new();
    public void SetColor(string property, Color color) => colors[property] = color;
    public Color GetColor(string property) => colors.GetValueOrDefault(property);
}

public class Renderer : Component
{
    public bool enabled = true;
    internal Bounds localBounds;
    private Dictionary<string, Color> properties = new();
    private Material[] materials = new Material[1];
    public Material[] sharedMaterials { get => (Material[])materials.Clone(); set => materials = (Material[])value.Clone(); }
    public void GetPropertyBlock(MaterialPropertyBlock block) => block.colors = new(properties);
    public void SetPropertyBlock(MaterialPropertyBlock block) => properties = new(block.colors);
    public Bounds bounds
    {
        get
        {
            Vector3 min = localBounds.min, max = localBounds.max; var box = new Bounds(transform.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++) box.Encapsulate(transform.TransformPoint(new Vector3((i & 1) > 0 ? max.x : min.x, (i & 2) > 0 ? max.y : min.y, (i & 4) > 0 ? max.z : min.z)));
            return box;
        }
    }
}

public class MeshRenderer : Renderer { }
public class TextMesh : Component { public string text = ""; }

public class LineRenderer : Renderer
{
    private Vector3[] points = new Vector3[2];
    public Color startColor, endColor;
    public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
    public void SetPosition(int index, Vector3 position) => points[index] = position;
    public Vector3 GetPosition(int index) => points[index];
}

public class Camera : Behaviour
{
    /// <summary>
    /// Screen size is fixed at 1280 by 720 and the vertical field of view at 60 degrees, unlike
    /// Unity, which uses the camera's fieldOfView and pixel size.
    /// </summary>
    private const float Width = 1280f, Height = 720f;
    private static float Tan => MathF.Tan(30f * Mathf.Deg2Rad);
    public Ray ScreenPointToRay(Vector2 pixel) => new Ray(transform.position, transform.rotation * new Vector3((pixel.x / Width * 2f - 1f) * Tan * Width / Height, (pixel.y / Height * 2f - 1f) * Tan, 1f));
    public Vector3 WorldToScreenPoint(Vector3 point)
    {
        Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.position);
        return new Vector3((local.x / local.z / Tan / (Width / Height) + 1f) * Width / 2f, (local.y / local.z / Tan + 1f) * Height / 2f, local.z);
    }
}
