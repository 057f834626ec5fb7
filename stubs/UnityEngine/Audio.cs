// Stand-in for Unity: audio clips, sources and the speakers.
using UnityEditor;

namespace UnityEngine;

public class AudioClip : Object
{
    internal float[] data;
    public int samples, channels, frequency;
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
    public bool SetData(float[] samples, int offsetSamples) { samples.CopyTo(data, offsetSamples * channels); return true; }
}

public enum AudioRolloffMode { Linear }

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool playOnAwake, loop;
    public float volume, spatialBlend, dopplerLevel, minDistance, maxDistance;
    public AudioRolloffMode rolloffMode;
    internal double start = double.MaxValue;
    public void PlayScheduled(double time) => start = time;
}

public static class AudioSettings
{
    /// <summary>Everything the speakers played (mono).</summary>
    public static readonly List<float> Speakers = new();
    /// <summary>
    /// Fixed here, where Unity reports the output device's rate.
    /// </summary>
    public static int outputSampleRate => 48000;
    public static double dspTime => (double)Speakers.Count / outputSampleRate;

    internal static void Play(double until)
    {
        var mix = new float[(int)(until * outputSampleRate) - Speakers.Count];
        foreach (AudioSource source in GameObject.All.OfType<AudioSource>().Where(s => s.enabled && s.clip).ToArray())
        {
            var block = new float[mix.Length];
            for (int i = 0; i < block.Length; i++)
            {
                long k = (long)((dspTime + (double)i / outputSampleRate - source.start) * source.clip.frequency);
                if (source.loop && k >= 0) k %= source.clip.samples;
                // Only each frame's first channel is mixed, at plain volume; spatialBlend and
                // rolloff are ignored here, where Unity applies them.
                if (k >= 0 && k < source.clip.samples) block[i] = source.clip.data[k * source.clip.channels] * source.volume;
            }
            foreach (Component c in source.gameObject.components.ToArray()) EditorApplication.Send(c, "OnAudioFilterRead", block, 1);
            for (int i = 0; i < mix.Length; i++) mix[i] += block[i];
        }
        Speakers.AddRange(mix);
    }
}
