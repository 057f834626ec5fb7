// Stand-in for Unity: rays and sphere casts against sphere colliders; nothing collides.
namespace UnityEngine;

public class Collider : Component { }
public class CapsuleCollider : Collider { }
public class SphereCollider : Collider { public Vector3 center; public float radius = .5f; }

public class Rigidbody : Component
{
    public bool isKinematic;
    public Vector3 position => transform.position;
    public void MovePosition(Vector3 position) => transform.position = position;
}

public struct RaycastHit { public float distance; public Collider collider; }
public enum QueryTriggerInteraction { Ignore }

public static class Physics
{
    /// <summary>
    /// This does nothing here, unlike Unity, where the two layers stop colliding.
    /// </summary>
    public static void IgnoreLayerCollision(int layer1, int layer2) { }
    /// <summary>
    /// layerMask and triggers are ignored, and only SphereCollider objects can be hit, unlike
    /// Unity, which filters by layer and tests every collider type.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction triggers) =>
        (hit = Cast(origin, direction, 0f, maxDistance).FirstOrDefault()).collider != null;
    public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
    {
        var hits = Cast(origin, direction, radius, maxDistance); int count = Math.Min(hits.Length, results.Length);
        Array.Copy(hits, results, count); return count;
    }
    public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask, QueryTriggerInteraction triggers) => Raycast(start, end - start, out hit, Vector3.Distance(start, end), layerMask, triggers);

    private static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance)
    {
        direction = direction.normalized;
        return GameObject.All.OfType<SphereCollider>().Select(c =>
        {
            Vector3 offset = origin - c.transform.TransformPoint(c.center), scale = c.transform.lossyScale;
            float reach = c.radius * Mathf.Max(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)) + radius;
            float along = Vector3.Dot(offset, direction), outside = offset.sqrMagnitude - reach * reach;
            return new RaycastHit { collider = c, distance = outside > 0f ? -along - MathF.Sqrt(along * along - outside) : float.NaN };
        }).Where(h => h.distance >= 0f && h.distance <= maxDistance).OrderBy(h => h.distance).ToArray();
    }
}
