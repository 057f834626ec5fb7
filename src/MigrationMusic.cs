/*
 * Plays a 3×3 grid of looping stems: each planet gets one AudioSource per species stem. All nine
 * are scheduled to start together on the DSP clock 0.25 s after Initialize, which keeps them
 * locked to one timeline. Each frame, Update eases every volume toward a level set by how many of
 * that species are on the planet, and passes the planet's Tension to a StemTension on its native
 * stem. Initialize must run after the game has assigned planets and stems.
 */
using UnityEngine;

namespace MusicalMigration
{
    /// <summary>Nine timeline-locked stems whose volumes follow each world's population.</summary>
    public class MigrationMusic : MonoBehaviour
    {
        public const float Bpm = 100f;
        /// <summary>
        /// Equals 60 / Bpm; Beat divides elapsed DSP time by this value.
        /// </summary>
        public const float SecondsPerBeat = 0.6f;

        public AudioClip[] stems;
        public MigrationGame game;
        private readonly AudioSource[,] sources = new AudioSource[3,3];
        private readonly StemTension[] tensions = new StemTension[3];
        public double StartDsp { get; private set; }
        /// <summary>
        /// Clamped at 0 during the 0.25 s lead-in before playback starts.
        /// </summary>
        public double Beat { get { return System.Math.Max(0, (AudioSettings.dspTime - StartDsp) / SecondsPerBeat); } }

        public void Initialize()
        {
            // The lead-in gives every PlayScheduled call a shared start time that lies in the
            // future.
            StartDsp = AudioSettings.dspTime + 0.25;
            for (int planet = 0; planet < 3; planet++)
                for (int stem = 0; stem < 3; stem++)
                {
                    var go = new GameObject("Stem " + (Species)stem + " on planet " + (Species)planet);
                    go.transform.SetParent(game.Planets[planet].transform, false);
                    var source = go.AddComponent<AudioSource>();
                    source.playOnAwake = false; source.clip = stems[stem]; source.loop = true;
                    source.spatialBlend = 0.8f; source.dopplerLevel = 0f; source.rolloffMode = AudioRolloffMode.Linear;
                    source.minDistance = 0.35f; source.maxDistance = 3f; source.volume = 0f;
                    sources[planet, stem] = source;
                    // Only the stem that matches the planet's own species gets a StemTension,
                    // which is given the output sample rate.
                    if (stem == planet)
                    {
                        tensions[planet] = go.AddComponent<StemTension>();
                        tensions[planet].sampleRate = AudioSettings.outputSampleRate;
                    }
                    source.PlayScheduled(StartDsp);
                }
        }

        private void Update()
        {
            // Skips frames until Initialize has filled the grid.
            if (!game || sources[0,0] == null) return;
            for (int planet = 0; planet < 3; planet++)
            {
                MigrationPlanet p = game.Planets[planet];
                tensions[planet].amount = p.Tension;
                for (int stem = 0; stem < 3; stem++)
                {
                    // Native stems keep a floor of 0.13, and each creature of the stem's species
                    // adds 0.05, up to six creatures: three natives give 0.13 + 0.15 = 0.28.
                    float target = (planet == stem ? .13f : 0f) + Mathf.Min(MigrationRules.PopulationPerSpecies, p.Count((Species)stem)) * .05f;
                    // Volume moves at most 0.22 per unscaled second, so rising from 0 to 0.28
                    // takes about 1.3 s.
                    sources[planet, stem].volume = Mathf.MoveTowards(sources[planet, stem].volume, target, Time.unscaledDeltaTime * .22f);
                }
            }
        }
    }
}
