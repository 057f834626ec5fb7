/*
 * Plays the installed scene in the stub editor and checks the game through its fields and labels.
 * Play wipes the last run by leaving play mode, installs, captures the console into log, applies a
 * test's edits before play starts and runs half a second. Wait advances 90 frames per simulated
 * second. Stub input and time are static, so tests run serially.
 */
using MusicalMigration;
using UnityEditor;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private const string Install = "Musical Migration/Install or repair OpenXR scene";
    private static MigrationGame game;
    private static StringWriter log;
    private static MigrationCreature Held => game.rig.right.HeldCreature;

    private static void Play(Action before = null)
    {
        EditorApplication.isPlaying = false; EditorApplication.ExecuteMenuItem(Install); Console.SetOut(log = new StringWriter());
        // before runs after install but ahead of the OnEnable broadcast, so changes such as an
        // empty rig or a test stem are in place when the game starts.
        game = UnityEngine.Object.FindObjectOfType<MigrationGame>(); before?.Invoke(); EditorApplication.isPlaying = true; Wait(.5f);
    }

    private static void Wait(float seconds) { for (int i = 0; i < seconds * 90f; i++) EditorApplication.Step(); }
    private static MigrationCreature Citizen(string name) => game.Creatures.First(c => c.name == name);
    /// <summary>
    /// Prefixing &lt;XRController&gt; makes a path like {RightHand}/trigger match the bindings the
    /// install item creates.
    /// </summary>
    private static void Control(string path, float value) => InputAction.Controls["<XRController>" + path] = value;
    private static void Point(Transform at, bool pressed) { Vector3 p = game.rig.head.WorldToScreenPoint(at.position); Mouse.current.MoveTo(new Vector2(p.x, p.y)); Mouse.current.leftButton.Set(pressed); Wait(.3f); }

    [Fact]
    public void InstallSpawnsEighteenCitizensAndRepairsOnlyWhatIsMissing()
    {
        Play(); MigrationRig rig = game.rig; EditorApplication.ExecuteMenuItem(Install); Assert.Same(rig, game.rig);
        Assert.All(game.Planets, world => Assert.Equal(6, world.Count(world.identity))); Assert.EndsWith("A 6   B 0   C 0", game.planets[0].populationLabel.text);
        Assert.StartsWith("MUSICAL MIGRATION\nHarmony 50", game.statusLabel.text); Assert.StartsWith("Hold a trigger", game.hintLabel.text);
        // rig is cleared after install but before play, so the game starts incomplete and spawns
        // nobody.
        Play(() => game.rig = null); Assert.Contains("Incomplete scene", log.ToString()); Assert.Empty(game.Creatures);
    }

    [Fact]
    public void DesktopBeamCarriesAVisibleCitizenAndLetsGoOnFocusLossOrPause()
    {
        Play(); Point(Citizen("A - citizen 3").visual, true); MigrationCreature carried = Held;
        Point(game.planets[1].transform, true); Wait(.7f); Point(game.planets[1].transform, false);
        Assert.True(carried.species == Species.A && carried.Recovering && carried.IsResidentOf(game.planets[1]));
        Point(Citizen("C - citizen 1").visual, true); Assert.Null(Held);
        // Release before pressing again, since only a fresh press counts; losing focus must drop
        // the held citizen.
        Point(Citizen("A - citizen 4").visual, false); Point(Citizen("A - citizen 4").visual, true); Assert.NotNull(Held); EditorApplication.Broadcast("OnApplicationFocus", false); Assert.Null(Held);
        Point(Citizen("A - citizen 2").visual, false); Point(Citizen("A - citizen 2").visual, true); Assert.NotNull(Held);
        EditorApplication.ExecuteMenuItem("Musical Migration/Pause society"); EditorApplication.ExecuteMenuItem("Musical Migration/Reveal solution");
        Vector3 at = carried.transform.position; double beat = game.Beat; Wait(.5f);
        // While paused the held citizen is dropped and the carried one stays put, yet the beat
        // keeps running, and reveal writes the solution into the hint.
        Assert.Null(Held); Assert.Equal(at, carried.transform.position); Assert.True(game.Beat > beat + .5); Assert.StartsWith("A: 3A + 3B", game.hintLabel.text);
    }

    [Fact]
    public void VrTriggerLiftsWithAPulseAndLettingGoDrops()
    {
        Play(); XRSettings.isDeviceActive = true; Control("{RightHand}/isTracked", 1f);
        Transform hand = game.rig.right.transform, target = Citizen("B - citizen 3").visual;
        hand.position = target.position + new Vector3(0f, .1f, -.2f); hand.rotation = Quaternion.LookRotation(target.position - hand.position, Vector3.up);
        Control("{RightHand}/trigger", .9f); Wait(.1f); MigrationCreature lifted = Held; Control("{RightHand}/trigger", 0f); Wait(.1f);
        // Lifting must pulse at 0.25 and letting go at 0.12, logged in that order.
        Assert.True(lifted.visual == target && !lifted.Held); Assert.Contains("haptic RightHand 0.25\nhaptic RightHand 0.12", log.ToString());
    }

    [Fact]
    public void UntaughtBAttacksARaisingTensionAndItsWobbleButABThatMetCDoesNot()
    {
        // A one-sample clip of value 1 becomes world A's stem, so the mixed output carries that
        // stem's level over time.
        AudioClip tone = AudioClip.Create("tone", 1, 1, 48000, false); tone.SetData(new[] { 1f }, 0);
        Play(() => game.stems[0] = tone); Wait(2f);
        MigrationPlanet a = game.planets[0]; float calm = a.Tension; Color orbit = a.orbit.startColor; AudioSource[] stems = a.GetComponentsInChildren<AudioSource>();
        // Modulation depth over the last 4800 samples, 0.1 s: a level swinging between 0.3 and 0.6
        // gives 1 - 0.3/0.6 = 0.5.
        float Depth() { var last = AudioSettings.Speakers.TakeLast(4800); return 1f - last.Min() / last.Max(); }
        float still = Depth(); Assert.Equal(.43f, stems[0].volume, 3);
        MigrationCreature untaught = Citizen("B - citizen 4"), taught = Citizen("B - citizen 5"); untaught.ReturnHome(a); Wait(1f);
        Assert.True(untaught.IsAttacking && a.Tension > calm && a.orbit.startColor.r > orbit.r && game.Harmony < .5f && Citizen("A - citizen 1").metB);
        Assert.Equal(.05f, stems[1].volume, 3); Assert.True(Depth() > still + .2f);
        // C citizen 2 lands on world B while citizen 5 still lives there, so citizen 5 has met C
        // by the time it moves to A.
        Citizen("C - citizen 2").ReturnHome(game.planets[1]); Wait(.1f); taught.ReturnHome(a); Wait(.1f);
        Assert.True(taught.metC && !taught.IsAttacking && !untaught.metC);
    }

    [Fact]
    public void BalancedWorldsRestoreResonanceAndRestartByKeyOrBothButtonsSendsEveryoneHomeUntaught()
    {
        Play(); game.TeachAllB(); MigrationCreature b = Citizen("B - citizen 4");
        // Citizens numbered 4 to 6 of every species are marked as having met B and sent to their
        // species' destination.
        foreach (MigrationCreature c in game.Creatures.Where(c => "456".Contains(c.name[^1]))) { c.metB = true; c.ReturnHome(game.planets[(int)MigrationRules.Destination(c.species)]); }
        Wait(4.6f); Assert.False(game.Won);
        // The win needs the balance to last between 4.6 and 5.1 seconds after the moves.
        Wait(.5f); Assert.StartsWith("RESONANCE RESTORED", game.statusLabel.text);
        Keyboard.current.rKey.Set(true); Wait(.1f); Assert.True(b.IsResidentOf(game.planets[1]) && !b.metC && !game.Won);
        b.ReturnHome(game.planets[0]); Control("{LeftHand}/primaryButton", 1f); Control("{RightHand}/primaryButton", 1f);
        Wait(1.6f); Assert.True(b.IsResidentOf(game.planets[1]));
    }

    [Fact]
    public void ViewsFollowTheHeadsetAndTheBeatAndModelsFitTheirLengths()
    {
        Play(); Transform head = game.rig.head.transform; Quaternion facing = head.rotation; var glow = new MaterialPropertyBlock();
        game.planets[0].globe.GetPropertyBlock(glow); Color first = glow.GetColor("_EmissionColor");
        // Moving the mouse with the right button held turns the head; Point leaves the left button
        // up.
        Mouse.current.rightButton.Set(true); Point(game.planets[0].transform, false); game.planets[0].globe.GetPropertyBlock(glow);
        Assert.Equal(1.55f, head.position.y, 3); Assert.NotEqual(facing, head.rotation); Assert.NotEqual(first, glow.GetColor("_EmissionColor"));
        XRSettings.isDeviceActive = true; Wait(.05f); Assert.True(game.rig.headTracking.enabled); Assert.Equal(Vector3.zero, head.localPosition);

        Transform[] segments = Citizen("C - citizen 1").GetComponent<CaterpillarChain>().segments;
        // Reads a model's length as twice the y scale of its first mesh, which assumes a height-2
        // capsule.
        float Length(Transform model) => model.GetComponentsInChildren<MeshRenderer>()[0].transform.localScale.y * 2f;
        Assert.Equal(.1f, Length(Citizen("A - citizen 1").visual), 4); Assert.Equal(.025f, Length(segments[4]), 4);
        segments[0].localPosition += new Vector3(0f, 0f, .01f); Wait(.05f);
        // After the head segment moves 1 cm, the next one is pulled back to its 0.016 gap.
        Assert.Equal(.016f, Vector3.Distance(segments[0].position, segments[1].position), 4);
    }
}
