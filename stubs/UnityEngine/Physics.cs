// A stand-in for the Unity engine, not the engine: rays against boxes lined up with the world
// axes, and the bodies that the frame loop moves.
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Transform transform;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    /// <summary>
    /// A box lined up with the world axes (rotation is ignored), centred on position + center ×
    /// localScale, of size × localScale.
    /// </summary>
    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
        {
            return Cast(origin, direction, out hitInfo, maxDistance, layerMask, null);
        }

        // The nearest box that the ray enters within maxDistance; a box that holds the origin is
        // not hit, nor one on the skipped object.
        internal static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, GameObject skip)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
            {
                return false;
            }
            float nearest = maxDistance;
            bool found = false;
            foreach (BoxCollider box in Engine.Live<BoxCollider>().Where(b => b.gameObject != skip && (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                Vector3 scale = box.transform.localScale, p = box.transform.position;
                float[] o = { origin.x, origin.y, origin.z }, v = { d.x, d.y, d.z };
                float[] c = { p.x + box.center.x * scale.x, p.y + box.center.y * scale.y, p.z + box.center.z * scale.z };
                float[] h = { Mathf.Abs(box.size.x * scale.x) / 2, Mathf.Abs(box.size.y * scale.y) / 2, Mathf.Abs(box.size.z * scale.z) / 2 };
                if (Enumerable.Range(0, 3).All(i => Mathf.Abs(o[i] - c[i]) <= h[i]))
                {
                    continue;
                }
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int face = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (v[i] == 0)
                    {
                        if (Mathf.Abs(o[i] - c[i]) > h[i])
                        {
                            exit = float.NegativeInfinity;
                        }
                        continue;
                    }
                    float t1 = (c[i] - h[i] - o[i]) / v[i], t2 = (c[i] + h[i] - o[i]) / v[i];
                    if (System.MathF.Min(t1, t2) > enter)
                    {
                        enter = System.MathF.Min(t1, t2);
                        face = i;
                    }
                    exit = System.MathF.Min(exit, System.MathF.Max(t1, t2));
                }
                if (enter <= exit && enter >= 0 && enter <= nearest)
                {
                    float[] n = new float[3];
                    n[face] = v[face] > 0 ? -1 : 1;
                    nearest = enter;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + d * enter, normal = new Vector3(n[0], n[1], n[2]), transform = box.transform };
                }
            }
            return found;
        }
    }
}
