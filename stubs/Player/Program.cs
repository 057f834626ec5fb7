// Stand-in for the Unity editor's play mode: installs the scene, plays it and reads one command a line.
using System.Reflection;
using MusicalMigration;
using UnityEditor;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR;

string[] Option(string name, int count) => Array.IndexOf(args, name) is int at and >= 0 ? args[(at + 1)..(at + 1 + count)] : null;
string[] stems = Option("--stems", 3), wav = Option("--wav", 1);
EditorApplication.ExecuteMenuItem("Musical Migration/Install or repair OpenXR scene");
MigrationGame game = UnityEngine.Object.FindObjectOfType<MigrationGame>();
if (stems != null) game.stems = stems.Select(ReadWav).ToArray();
EditorApplication.isPlaying = true;
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string rest = string.Join(' ', w.Skip(1));
    float Number(int i) => float.Parse(w[i]);
    try
    {
        switch (w.FirstOrDefault())
        {
            case null: break;
            // Time moves in fixed 1/90 s frames, so "wait 2" runs 180 steps, not wall-clock play
            // mode time.
            case "wait": for (int i = (int)(Number(1) * 90f); i > 0; i--) EditorApplication.Step(); break;
            case "show": Show(); break;
            case "mouse": Vector3 p = w.Length == 3 && float.TryParse(w[1], out float x) ? new Vector3(x, Number(2), 0f) : game.rig.head.WorldToScreenPoint(Aim(rest)); Mouse.current.MoveTo(new Vector2(p.x, p.y)); break;
            case "press" or "release": (w[1] == "left" ? Mouse.current.leftButton : w[1] == "right" ? Mouse.current.rightButton : null).Set(w[0] == "press"); break;
            case "key" when w[1] == "r": Keyboard.current.rKey.Set(true); Keyboard.current.rKey.Set(false); break;
            case "xr": XRSettings.isDeviceActive = w[1] == "on"; break;
            case "hand":
                Transform hand = (w[1] == "left" ? game.rig.left : w[1] == "right" ? game.rig.right : null).transform; hand.position = new Vector3(Number(2), Number(3), Number(4));
                hand.rotation = w.Length == 7 && float.TryParse(w[5], out float pitch) ? Quaternion.Euler(pitch, Number(6), 0f) : Quaternion.LookRotation(Aim(string.Join(' ', w.Skip(5))) - hand.position, Vector3.up); break;
            case "control": InputAction.Controls[w[1]] = Number(2); break;
            case "menu": if (!EditorApplication.ExecuteMenuItem(rest)) (game.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<UnityEngine.ContextMenu>()?.menuItem == rest) ?? throw new ArgumentException("no menu item")).Invoke(game, null); break;
            case "focus": EditorApplication.Broadcast("OnApplicationFocus", w[1] == "on"); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }
    catch (Exception e) { Console.WriteLine($"cannot do: {line} ({e.Message})"); }
}
if (wav != null) WriteWav(wav[0]);

// The middle of a named object's first renderer.
Vector3 Aim(string name)
{
    GameObject named = GameObject.Find(name) ?? throw new ArgumentException("no object " + name);
    Renderer seen = named.GetComponentsInChildren<Renderer>().FirstOrDefault(); return seen ? seen.bounds.center : named.transform.position;
}

string Text(TextMesh label) => label.text.Replace("\n", " | ");

void Show()
{
    Console.WriteLine($"status: {Text(game.statusLabel)}\nhint: {Text(game.hintLabel)}");
    var glow = new MaterialPropertyBlock();
    foreach (MigrationPlanet world in game.planets)
    {
        world.globe.GetPropertyBlock(glow);
        Console.WriteLine($"{world.name}: {Text(world.populationLabel)} | glow {glow.GetColor("_EmissionColor")} | orbit {world.orbit.startColor}");
        foreach (AudioSource stem in world.GetComponentsInChildren<AudioSource>()) Console.WriteLine($"  {stem.name}: volume {stem.volume:F2}");
    }
    foreach (MigrationCreature c in game.Creatures)
    {
        Vector3 s = game.rig.head.WorldToScreenPoint(c.transform.position);
        Console.WriteLine($"{c.name} at ({s.x:F0}, {s.y:F0}): " + (c.Planet ? "on " + c.Planet.name : c.Held ? "held" : "falling")
            + (c.Recovering ? ", recovering" : "") + (c.IsAttacking ? ", attacking" : "") + (c.metB ? ", met B" : "") + (c.metC ? ", met C" : ""));
    }
    foreach (TractorBeam beam in new[] { game.rig.left, game.rig.right })
        Console.WriteLine($"{beam.name}: " + (beam.line.enabled ? $"{beam.line.GetPosition(0)} -> {beam.line.GetPosition(1)} {beam.line.startColor}" : "off"));
}

// 16-bit PCM, the format chunk first.
static AudioClip ReadWav(string path)
{
    byte[] b = File.ReadAllBytes(path); int channels = BitConverter.ToInt16(b, 22), data = b.AsSpan().IndexOf("data"u8) + 8;
    float[] samples = Enumerable.Range(0, BitConverter.ToInt32(b, data - 4) / 2).Select(k => BitConverter.ToInt16(b, data + 2 * k) / 32768f).ToArray();
    AudioClip clip = AudioClip.Create(path, samples.Length / channels, channels, BitConverter.ToInt32(b, 24), false); clip.SetData(samples, 0); return clip;
}

static void WriteWav(string path)
{
    List<float> played = AudioSettings.Speakers; using var w = new BinaryWriter(File.Create(path));
    w.Write("RIFF"u8); w.Write(36 + played.Count * 2); w.Write("WAVEfmt "u8); w.Write(16); w.Write(0x10001); w.Write(48000); w.Write(96000); w.Write(0x100002); w.Write("data"u8); w.Write(played.Count * 2);
    foreach (float s in played) w.Write((short)(Math.Clamp(s, -1f, 1f) * 32767f));
}
