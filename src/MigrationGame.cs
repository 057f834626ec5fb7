/*
 * Spawns eighteen creatures, six per species, onto three planets, then adds a music component that
 * plays stems on each planet, and scores the society every frame. Start checks the scene wiring
 * before spawning. It creates MigrationMusic only after the population exists, because the music
 * reads planet counts. Update refreshes each planet's population, sums harmony credits and
 * balance, counts attacking creatures, and declares a win after a stable stretch; status and hint
 * labels refresh on an unscaled timer. Other components reach the shared creature list, planets,
 * rig, beat and harmony through the public properties.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MusicalMigration
{
    /// <summary>Whole-game authority: three habitats, eighteen citizens, one transferable song.</summary>
    public class MigrationGame : MonoBehaviour
    {
        /// <summary>
        /// Layer given to every citizen; Start turns off collisions between objects on this layer,
        /// so creatures pass through one another.
        /// </summary>
        public const int CitizenLayer = 29;

        [Header("Original art, normalized to metres on spawn")]
        public GameObject mantisModel;
        public GameObject duckModel;
        public GameObject caterpillarHead, caterpillarBody, caterpillarTail;
        public Material[] speciesMaterials;
        public Material darkMaterial, lightMaterial;
        public AudioClip[] stems;

        [Header("Scene wiring")]
        public MigrationPlanet[] planets;
        public MigrationRig rig;
        public TextMesh statusLabel, hintLabel;

        [Header("Debug controls (also in Musical Migration menu)")]
        [Tooltip("Freeze the society and release beams. The musical clock continues.")]
        public bool pauseSociety;
        [Tooltip("Show the destination solution in the world-space hint panel.")]
        public bool revealSolution;

        private readonly List<MigrationCreature> creatures = new List<MigrationCreature>();
        private MigrationMusic music;
        /// <summary>
        /// Seconds the society has stayed balanced with no conflicts; reaching 4.8 sets Won.
        /// </summary>
        private float stableTime;
        /// <summary>
        /// Countdown in unscaled seconds that limits label rewrites to about one every 0.15 s.
        /// </summary>
        private float uiTimer;
        /// <summary>
        /// Unscaled time until which the announcement replaces the default hint text.
        /// </summary>
        private float announcementUntil;
        private string announcement;

        public IReadOnlyList<MigrationCreature> Creatures { get { return creatures; } }
        public MigrationPlanet[] Planets { get { return planets; } }
        public MigrationRig Rig { get { return rig; } }
        public bool Paused { get { return pauseSociety; } }
        public bool Won { get; private set; }
        public float Harmony { get; private set; } = .5f;
        /// <summary>
        /// Beat count from the music clock, or 0 before the music component exists.
        /// </summary>
        public double Beat { get { return music ? music.Beat : 0.0; } }
        /// <summary>
        /// Falls from 1 at each beat onset toward 0 just before the next, and is cubed so it drops
        /// quickly: at half a beat it is 0.5³ = 0.125.
        /// </summary>
        public float BeatPulse { get { return Mathf.Pow(1f - (float)(Beat % 1.0), 3f); } }

        public Color SpeciesColor(Species species)
        {
            return species == Species.A ? new Color(0.3f,0.65f,1f) : species == Species.B ? new Color(1f,0.63f,0.2f) : new Color(0.45f,1f,0.67f);
        }

        public string PlanetTitle(Species species)
        {
            return species == Species.A ? "CHIME" : species == Species.B ? "PULSE" : "BLOOM";
        }

        private void Start()
        {
            // 1/90 s, so physics steps 90 times per second.
            Time.fixedDeltaTime = 0.011111111f;
            Physics.IgnoreLayerCollision(CitizenLayer, CitizenLayer);
            // Species, planets and stems are all indexed 0–2, so exactly three of each are
            // required; disabling the component also stops Update from running.
            if (planets == null || planets.Length != 3 || !rig || stems == null || stems.Length != 3)
            {
                Debug.LogError("Incomplete scene. Run Musical Migration > Install or repair OpenXR scene.", this);
                enabled = false; return;
            }
            SpawnPopulation();
            // Music is added after spawning; its Initialize parents the stems under the planets
            // and reads game.Planets.
            music = gameObject.AddComponent<MigrationMusic>(); music.game = this; music.stems = stems; music.Initialize();
            Announce("Hold a trigger to abduct one creature. Release above another world.");
        }

        private void SpawnPopulation()
        {
            // The species index s also selects the home planet and the material, so
            // speciesMaterials needs at least three entries; 3 × 6 gives the eighteen citizens.
            for (int s = 0; s < 3; s++) for (int i = 0; i < MigrationRules.PopulationPerSpecies; i++)
            {
                var citizen = new GameObject((Species)s + " - citizen " + (i + 1));
                citizen.layer = CitizenLayer; citizen.transform.SetParent(transform, false);
                var creature = citizen.AddComponent<MigrationCreature>();
                var body = new GameObject("Animated body").transform; body.SetParent(citizen.transform, false); creature.visual = body;
                if (s < 2)
                {
                    // A uses the mantis model and B the duck, each fitted to 0.1 m; for A, the
                    // first descendant whose name contains "head" becomes the creature's scythe
                    // transform.
                    GameObject visual = PlaceModel(s == 0 ? mantisModel : duckModel, body, 0.1f, speciesMaterials[s]);
                    if (s == 0)
                        foreach (Transform t in visual.GetComponentsInChildren<Transform>())
                            if (t.name.ToLowerInvariant().Contains("head")) { creature.scythe = t; break; }
                }
                else
                {
                    // C is built from five 0.025 m pieces spaced 0.016 m apart along local z,
                    // running from +0.032 at the head to −0.032 at the tail.
                    var chain = citizen.AddComponent<CaterpillarChain>(); chain.segments = new Transform[5];
                    for (int j = 0; j < 5; j++)
                    {
                        var segment = new GameObject(j == 0 ? "Head" : j == 4 ? "Tail" : "Segment " + j).transform;
                        segment.SetParent(body, false); segment.localPosition = new Vector3(0, 0, 0.032f - j * 0.016f);
                        PlaceModel(j == 0 ? caterpillarHead : j == 4 ? caterpillarTail : caterpillarBody, segment, 0.025f, speciesMaterials[s]);
                        chain.segments[j] = segment;
                    }
                    chain.Initialize();
                }
                // Each creature's home planet is planets[s].
                creature.Initialize(this, (Species)s, i, planets[s]); creatures.Add(creature);
            }
        }

        /// <summary>
        /// Fits any model to a target largest dimension: it instantiates the asset, or a capsule if
        /// none is given, and resets the local transform so bounds are measured at unit scale. It
        /// then writes the single material into every slot, scales by length divided by the largest
        /// bounds axis, and shifts by the scaled centre so the model sits centred on the parent. A
        /// model 2 m tall with length 0.1 gets scale 0.05.
        /// </summary>
        public static GameObject PlaceModel(GameObject asset, Transform parent, float length, Material material)
        {
            var instance = asset ? Instantiate(asset, parent) : GameObject.CreatePrimitive(PrimitiveType.Capsule);
            instance.transform.SetParent(parent, false);
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;
            var renderers = instance.GetComponentsInChildren<Renderer>();
            if (renderers.Length > 0)
            {
                // Starting from the first renderer's bounds keeps the world origin out of the
                // union, which a default Bounds would include.
                var bounds = renderers[0].bounds;
                foreach (Renderer renderer in renderers)
                {
                    bounds.Encapsulate(renderer.bounds);
                    var materials = renderer.sharedMaterials;
                    for (int i = 0; i < materials.Length; i++) materials[i] = material;
                    renderer.sharedMaterials = materials;
                }
                float largest = Mathf.Max(bounds.size.x, bounds.size.y, bounds.size.z);
                // The 0.0001 floor prevents division by zero when the bounds are empty.
                float scale = length / Mathf.Max(0.0001f, largest);
                Vector3 center = parent.InverseTransformPoint(bounds.center);
                instance.transform.localScale = Vector3.one * scale;
                instance.transform.localPosition = -center * scale;
            }
            foreach (Collider collider in instance.GetComponentsInChildren<Collider>())
                if (Application.isPlaying) Destroy(collider); else DestroyImmediate(collider);
            return instance;
        }

        /// <summary>
        /// Compares squared distances, which rank the same as true distances without square roots;
        /// returns null only when planets is empty.
        /// </summary>
        public MigrationPlanet ClosestPlanet(Vector3 position)
        {
            MigrationPlanet closest = null; float best = float.MaxValue;
            foreach (MigrationPlanet planet in planets)
            {
                float distance = (position - planet.transform.position).sqrMagnitude;
                if (distance < best) { best = distance; closest = planet; }
            }
            return closest;
        }

        private void Update()
        {
            if (creatures.Count == 0) return;
            int credits = 0, conflicts = 0, harmlessB = 0, taughtA = 0;
            bool balanced = true;
            // Each planet recounts its population first, so HarmonyCredits and Balanced reflect
            // this frame; balanced stays true only if all three planets report Balanced.
            foreach (MigrationPlanet planet in planets) { planet.RefreshPopulation(this); credits += planet.HarmonyCredits; balanced &= planet.Balanced; }
            foreach (MigrationCreature creature in creatures)
            {
                // These tallies feed only the status label, and they are counted before the skip
                // below, so held or airborne creatures still count.
                if (creature.species == Species.B && creature.metC) harmlessB++;
                if (creature.species == Species.A && creature.metB) taughtA++;
                // Only creatures that are grounded, on a planet, not held and not recovering can
                // add a conflict.
                if (creature.Recovering || creature.Held || !creature.Grounded || !creature.Planet) continue;
                if (creature.IsAttacking) conflicts++;
            }
            // Example: 15 credits and 2 conflicts give 15/18 − 0.08 ≈ 0.75.
            Harmony = MigrationRules.Harmony(credits, conflicts);
            // Any imbalance or conflict revokes a win at once, even while paused.
            if (!balanced || conflicts > 0) { Won = false; stableTime = 0f; }
            if (!Won && !Paused)
            {
                // Pausing freezes the timer without resetting it; 4.8 s equals eight beats at 0.6
                // s each.
                stableTime = balanced && conflicts == 0 ? stableTime + Time.deltaTime : 0f;
                if (stableTime >= 4.8f) { Won = true; Announce("RESONANCE RESTORED. Three worlds, one living song."); }
            }

            // Unscaled time keeps the labels updating even when timeScale is zero.
            uiTimer -= Time.unscaledDeltaTime;
            if (uiTimer > 0f) return; uiTimer = 0.15f;
            if (statusLabel) statusLabel.text = Won
                ? "RESONANCE RESTORED\nThree balanced societies, one song"
                : "MUSICAL MIGRATION\nHarmony " + Harmony.ToString("P0") + "   /   A met B: " + taughtA + "/6   B met C: " + harmlessB + "/6";
            // Precedence is the revealed solution first, then a live announcement, then the
            // default instructions.
            if (hintLabel) hintLabel.text = revealSolution
                ? "A: 3A + 3B   /   B: 3B + 3C   /   C: 3C + 3A\nC teaches B. B teaches A.\nThree natives + three partners on every world."
                : Time.unscaledTime < announcementUntil ? announcement
                : "C teaches B. B teaches A restraint.\nKeep half at home. Find each world's partner.\nHold trigger to lift / release to migrate.";
        }

        /// <summary>
        /// Announcements stay up for 7 unscaled seconds, and a new one replaces the previous one at
        /// once.
        /// </summary>
        public void Announce(string message) { announcement = message; announcementUntil = Time.unscaledTime + 7f; }

        [ContextMenu("Restart all eighteen citizens")]
        public void Restart()
        {
            if (!Application.isPlaying) return;
            // Both hands release first, so no creature is still held while being sent home.
            rig.left.Release(); rig.right.Release();
            // Clearing metC and metB returns the attack and acceptance rules to their untaught
            // state.
            foreach (MigrationCreature creature in creatures) { creature.metC = false; creature.metB = false; creature.ReturnHome(planets[(int)creature.species]); }
            Won = false; stableTime = 0f; Harmony = .5f; Announce("A fresh beginning. Listen before you move.");
        }

        [ContextMenu("Debug: teach every B (spoiler)")]
        public void TeachAllB()
        {
            // With metC set, every B is accepted on any planet and stops attacking A.
            foreach (MigrationCreature creature in creatures) if (creature.species == Species.B) creature.metC = true;
        }

        private void OnDrawGizmosSelected()
        {
            // Draws a translucent wire sphere at the world origin while the object is selected in
            // the editor.
            Gizmos.color = new Color(.2f,.9f,.8f,.35f); Gizmos.DrawWireSphere(Vector3.zero, 1.8288f);
        }
    }
}
