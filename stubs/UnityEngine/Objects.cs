// Stand-in for Unity: the one open scene, its objects, components and transforms.
using UnityEditor;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }
    public static implicit operator bool(Object o) => o is not null && !o.destroyed;
    public static T FindObjectOfType<T>() where T : Object => GameObject.All.OfType<T>().FirstOrDefault();
    /// <summary>
    /// Destroys at once here; Unity defers Destroy until the end of the frame.
    /// </summary>
    public static void Destroy(Object o) => DestroyImmediate(o);
    /// <summary>
    /// Destroying a GameObject here only flags it and drops it from the scene list; its components
    /// and children are not destroyed, unlike Unity.
    /// </summary>
    public static void DestroyImmediate(Object o) { o.destroyed = true; if (o is Component c) c.gameObject.components.Remove(c); else GameObject.Scene.Remove(o as GameObject); }
    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        var copy = new GameObject(original.name) { layer = original.layer };
        // Components are shallow copies and get no Awake or OnEnable, unlike Unity's Instantiate;
        // references between them still point at the original's objects.
        foreach (Component c in original.components.Skip(1)) { var k = (Component)c.MemberwiseClone(); k.gameObject = copy; copy.components.Add(k); }
        foreach (Transform child in original.transform.children) Instantiate(child.gameObject, copy.transform);
        var (from, to) = (original.transform, copy.transform); to.SetParent(parent, false); (to.localPosition, to.localRotation, to.localScale) = (from.localPosition, from.localRotation, from.localScale);
        return copy;
    }
}

public class GameObject : Object
{
    internal static readonly List<GameObject> Scene = new();
    internal static IEnumerable<Component> All => Scene.SelectMany(g => g.components);
    internal readonly List<Component> components = new();
    public int layer; public string tag;
    public Transform transform { get; }
    public GameObject(string name) { this.name = name; Scene.Add(this); transform = AddComponent<Transform>(); }
    public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; components.Add(c); return c; }
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>() => components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
    public static GameObject Find(string name) => Scene.FirstOrDefault(g => g.name == name);
    public static GameObject CreatePrimitive(PrimitiveType type)
    {
        var primitive = new GameObject(type.ToString());
        primitive.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, type == PrimitiveType.Sphere ? Vector3.one : new Vector3(1, 2, 1));
        if (type == PrimitiveType.Sphere) primitive.AddComponent<SphereCollider>(); else primitive.AddComponent<CapsuleCollider>();
        return primitive;
    }
}

public enum PrimitiveType { Sphere, Capsule }

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInParent<T>() => GetComponent<T>() ?? (transform.parent ? transform.parent.GetComponentInParent<T>() : default);
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
}

public class Behaviour : Component { public bool enabled = true; }
public class MonoBehaviour : Behaviour { }
public class ScriptableObject : Object { public static T CreateInstance<T>() where T : ScriptableObject, new() => new T(); }

public class Transform : Component
{
    internal readonly List<Transform> children = new();
    public Vector3 localPosition, localScale = Vector3.one;
    public Quaternion localRotation = Quaternion.identity;
    public Transform parent { get; private set; }
    /// <summary>Keeps the local placement.</summary>
    public void SetParent(Transform newParent, bool worldPositionStays) { parent?.children.Remove(this); parent = newParent; newParent?.children.Add(this); }
    public Vector3 position { get => TransformPoint(Vector3.zero); set => localPosition = parent ? parent.InverseTransformPoint(value) : value; }
    public Quaternion rotation { get => parent ? parent.rotation * localRotation : localRotation; set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value; }
    public Vector3 lossyScale => parent ? Vector3.Scale(parent.lossyScale, localScale) : localScale;
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 TransformPoint(Vector3 point) { point = localPosition + localRotation * Vector3.Scale(localScale, point); return parent ? parent.TransformPoint(point) : point; }
    public Vector3 InverseTransformPoint(Vector3 point)
    {
        point = Quaternion.Inverse(localRotation) * ((parent ? parent.InverseTransformPoint(point) : point) - localPosition);
        return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
    }
}

public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
public class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }

public static class Debug { public static void LogError(object message, Object context) => Console.WriteLine("error: " + message); }
public static class Application { public static bool isPlaying => EditorApplication.isPlaying; }
public static class Gizmos { public static Color color; public static void DrawWireSphere(Vector3 center, float radius) { } }

public static class Time
{
    public static float fixedDeltaTime = .02f;
    /// <summary>
    /// Unity measures real frame time; here each frame is a fixed ninetieth of a second.
    /// </summary>
    public static float deltaTime => 1f / 90f;
    public static float unscaledDeltaTime => deltaTime;
    public static float unscaledTime { get; internal set; }
}
