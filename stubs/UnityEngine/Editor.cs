// Stand-in for Unity's editor: menu items, play mode and the frame loop.
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR;

namespace UnityEditor;

public class MenuItem : Attribute { public readonly string menuItem; public MenuItem(string itemName) { menuItem = itemName; } }

public static class EditorApplication
{
    private static bool playing;
    private static long frames;
    private static readonly HashSet<Behaviour> started = new();

    public static bool isPlaying
    {
        get => playing;
        set
        {
            if (value == playing) return;
            if (playing = value) { Broadcast("OnEnable"); return; }
            // Leaving play mode here empties the whole scene and resets input, where Unity would
            // restore the scene as it was before play.
            GameObject.Scene.Clear(); started.Clear(); frames = 0; AudioSettings.Speakers.Clear();
            Mouse.current = new(); Keyboard.current = new(); InputAction.Controls.Clear(); XRSettings.isDeviceActive = false;
        }
    }

    public static bool ExecuteMenuItem(string path)
    {
        MethodInfo item = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"))
            .SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .FirstOrDefault(m => m.GetCustomAttribute<MenuItem>()?.menuItem == path);
        item?.Invoke(null, null); return item != null;
    }

    public static void Step()
    {
        // FixedUpdate runs once per frame at a fixed 90 frames a second, unlike Unity's separate
        // fixed-timestep loop.
        foreach (string phase in new[] { "FixedUpdate", "Update", "LateUpdate" })
            foreach (Behaviour b in Behaviours())
            {
                if (started.Add(b)) Send(b, "Start");
                if (b && b.enabled) Send(b, phase);
            }
        Time.unscaledTime = ++frames / 90f; AudioSettings.Play(frames / 90.0);
        Mouse.current.delta.value = default; Mouse.current.leftButton.wasPressedThisFrame = Mouse.current.rightButton.wasPressedThisFrame = Keyboard.current.rKey.wasPressedThisFrame = false;
    }

    public static void Broadcast(string message, params object[] args) { foreach (Behaviour b in Behaviours()) Send(b, message, args); }

    internal static void Send(Component target, string message, params object[] args) =>
        target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);

    private static Behaviour[] Behaviours() => GameObject.All.OfType<MonoBehaviour>().Where(b => b.enabled).ToArray();
}
