/*
 * Multiplies the audio passing through this object by a slow sine wobble whose depth follows
 * amount. The depth is eased in over many samples rather than applied at once.
 */
using UnityEngine;

namespace MusicalMigration
{
    /// <summary>Amplitude wobble on a world's native stem that deepens with that world's tension.</summary>
    public class StemTension : MonoBehaviour
    {
        /// <summary>
        /// Read on the audio thread every buffer.
        /// </summary>
        public volatile float amount = .5f;
        public int sampleRate = 48000;
        private double phase;
        private float smoothed;

        private void OnAudioFilterRead(float[] data, int channels)
        {
            double step = 290.5929222273408 / System.Math.Max(1, sampleRate);
            float depth = amount * .8f;
            for (int i = 0; i < data.Length; i += channels)
            {
                smoothed += (depth - smoothed) * .0002f;
                // Gain swings between 1 - 2 × smoothed and 1; at amount 0.5 the depth is 0.4, so
                // the gain ranges from 0.2 to 1.
                float gain = 1f - smoothed + smoothed * (float)System.Math.Sin(phase);
                for (int c = 0; c < channels; c++) data[i + c] *= gain;
                phase += step;
                if (phase >= 2.0 * System.Math.PI) phase -= 2.0 * System.Math.PI;
            }
        }
    }
}
