using UnityEngine;

namespace MusicalMigration
{
    /// <summary>Chained caterpillar segments: every segment after the head trails the one before it at its first gap.</summary>
    public class CaterpillarChain : MonoBehaviour
    {
        public Transform[] segments;
        private float[] gaps;
        private Vector3[] trail;

        public void Initialize()
        {
            gaps = new float[segments.Length]; trail = new Vector3[segments.Length];
            for (int i = 0; i < segments.Length; i++) { trail[i] = segments[i].position; if (i > 0) gaps[i] = Vector3.Distance(trail[i], trail[i - 1]); }
        }

        private void LateUpdate()
        {
            for (int i = 1; i < segments.Length; i++)
            {
                Vector3 ahead = segments[i - 1].position, back = trail[i] - ahead;
                if (back.magnitude > gaps[i] * 3f) back = segments[i].position - ahead; // placed anew: keep its pose
                segments[i].position = trail[i] = ahead + back.normalized * gaps[i];
            }
        }
    }
}
