/*
 * Builds or repairs the game scene in code and toggles two debug flags on the game.
 * InstallOrRepair reuses or creates the MigrationGame and forces its planet, material and stem
 * arrays to three slots. It then fills only the empty slots and fields, so a second run leaves
 * existing parts alone. Rig must create the input actions before Beam, which looks them up by
 * name.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XR;
using Unity.XR.CoreUtils;

namespace MusicalMigration
{
    /// <summary>The Musical Migration menu: installs or repairs the OpenXR scene, adding only what is missing, and toggles the debug controls.</summary>
    public static class MigrationMenu
    {
        [MenuItem("Musical Migration/Install or repair OpenXR scene")]
        public static void InstallOrRepair()
        {
            // Reuses the first MigrationGame in the scene, so a second run repairs that game
            // rather than adding another.
            MigrationGame game = Object.FindObjectOfType<MigrationGame>() ?? new GameObject("Musical Migration").AddComponent<MigrationGame>();
            // Resizing comes first because the loop below reads and writes slots 0 to 2 of each
            // array.
            game.planets = Three(game.planets); game.speciesMaterials = Three(game.speciesMaterials); game.stems = Three(game.stems);
            for (int s = 0; s < 3; s++)
            {
                if (!game.planets[s]) game.planets[s] = World((Species)s);
                if (!game.speciesMaterials[s]) game.speciesMaterials[s] = new Material(Shader.Find("Standard")) { color = game.SpeciesColor((Species)s) };
                // Missing art: a silent loop of sixteen beats stands in for each stem.
                if (!game.stems[s]) game.stems[s] = AudioClip.Create((Species)s + " stem (placeholder)", (int)(16 * MigrationMusic.SecondsPerBeat * AudioSettings.outputSampleRate), 1, AudioSettings.outputSampleRate, false);
            }
            if (!game.statusLabel) game.statusLabel = Place(null, "Status", new Vector3(0f, 1.5f, 1f)).AddComponent<TextMesh>();
            if (!game.hintLabel) game.hintLabel = Place(null, "Hint", new Vector3(0f, 1.38f, 1f)).AddComponent<TextMesh>();
            if (!game.rig) game.rig = Rig(game);
        }

        [MenuItem("Musical Migration/Pause society")]
        public static void TogglePause() { MigrationGame game = Object.FindObjectOfType<MigrationGame>(); if (game) game.pauseSociety = !game.pauseSociety; }

        [MenuItem("Musical Migration/Reveal solution")]
        public static void ToggleReveal() { MigrationGame game = Object.FindObjectOfType<MigrationGame>(); if (game) game.revealSolution = !game.revealSolution; }

        // A left, B ahead, C right: the desktop hold distance ends above the world pointed at.
        private static MigrationPlanet World(Species identity)
        {
            // Species values 0, 1 and 2 give x of -0.45, 0 and 0.45, all at height 1.05; B alone
            // sits deeper, at z 0.7 instead of 0.55.
            var planet = Place(null, "World " + identity, new Vector3(((int)identity - 1) * .45f, 1.05f, identity == Species.B ? .7f : .55f)).AddComponent<MigrationPlanet>();
            planet.identity = identity;
            planet.globe = GameObject.CreatePrimitive(PrimitiveType.Sphere).GetComponent<Renderer>(); planet.globe.name = "Globe";
            // The sphere primitive has diameter 1, so scaling by twice the radius puts its surface
            // at planet.radius.
            planet.globe.transform.SetParent(planet.transform, false); planet.globe.transform.localScale = Vector3.one * planet.radius * 2f;
            planet.populationLabel = Place(planet.transform, "Population", new Vector3(0f, planet.radius + .07f, 0f)).AddComponent<TextMesh>();
            planet.orbit = Place(planet.transform, "Orbit", Vector3.zero).AddComponent<LineRenderer>(); planet.orbit.positionCount = 48;
            // 48 points 7.5 degrees apart close a circle at radius + 0.05 around the planet, in
            // world coordinates taken from where the planet already stands.
            for (int i = 0; i < 48; i++) planet.orbit.SetPosition(i, planet.transform.position + Quaternion.Euler(0f, i * 7.5f, 0f) * Vector3.forward * (planet.radius + .05f));
            return planet;
        }

        private static MigrationRig Rig(MigrationGame game)
        {
            var origin = Place(null, "XR Origin", Vector3.zero).AddComponent<XROrigin>();
            var rig = origin.gameObject.AddComponent<MigrationRig>(); rig.origin = origin; rig.game = game;
            origin.CameraFloorOffsetObject = Place(origin.transform, "Camera Offset", Vector3.zero);
            rig.head = origin.Camera = Place(origin.CameraFloorOffsetObject.transform, "Main Camera", Vector3.zero).AddComponent<Camera>(); rig.head.gameObject.tag = "MainCamera";
            rig.headTracking = rig.head.gameObject.AddComponent<TrackedPoseDriver>();
            rig.actions = ScriptableObject.CreateInstance<InputActionAsset>();
            InputActionMap map = rig.actions.AddActionMap("XR");
            // Each pair splits into an action-name suffix and a control path, so Left with
            // Trigger/trigger gives action LeftTrigger bound to <XRController>{LeftHand}/trigger;
            // six actions in all.
            foreach (string side in new[] { "Left", "Right" })
                foreach (string control in new[] { "Trigger/trigger", "Tracking/isTracked", "Restart/primaryButton" })
                    map.AddAction(side + control.Split('/')[0], binding: "<XRController>{" + side + "Hand}/" + control.Split('/')[1]);
            rig.left = Beam(rig, "Left"); rig.right = Beam(rig, "Right");
            return rig;
        }

        private static TractorBeam Beam(MigrationRig rig, string side)
        {
            var beam = Place(rig.origin.CameraFloorOffsetObject.transform, side + " Controller", new Vector3(side == "Left" ? -.2f : .2f, 1.1f, .1f)).AddComponent<TractorBeam>();
            beam.hand = side == "Left" ? XRNode.LeftHand : XRNode.RightHand; beam.game = rig.game; beam.line = beam.gameObject.AddComponent<LineRenderer>();
            // Only the trigger and tracking actions go to the beam; the Restart actions stay in
            // rig.actions.
            beam.trigger = InputActionReference.Create(rig.actions.FindAction(side + "Trigger"));
            beam.tracking = InputActionReference.Create(rig.actions.FindAction(side + "Tracking"));
            return beam;
        }

        /// <summary>
        /// An array of exactly three is kept; null or any other length gives three empty slots, so
        /// a two-element planets array is dropped and all three worlds are rebuilt.
        /// </summary>
        private static T[] Three<T>(T[] items) { return items?.Length == 3 ? items : new T[3]; }

        private static GameObject Place(Transform parent, string name, Vector3 position)
        {
            // Local position is set after parenting, so it is relative to the parent, or to the
            // world when parent is null.
            var placed = new GameObject(name); placed.transform.SetParent(parent, false); placed.transform.localPosition = position; return placed;
        }
    }
}
