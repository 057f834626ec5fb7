// Stand-in for Unity's Input System, XR and XR Core Utils: controls set by the host.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; internal set; }
        public void Set(bool down) { wasPressedThisFrame |= down && !isPressed; isPressed = down; }
    }

    public class Vector2Control { public Vector2 value; public Vector2 ReadValue() => value; }
}

namespace UnityEngine.InputSystem
{
    public class Mouse
    {
        public static Mouse current = new();
        public readonly Vector2Control position = new(), delta = new();
        public readonly ButtonControl leftButton = new(), rightButton = new();
        public void MoveTo(Vector2 pixel) { delta.value = new Vector2(delta.value.x + pixel.x - position.value.x, delta.value.y + pixel.y - position.value.y); position.value = pixel; }
    }

    public class Keyboard { public static Keyboard current = new(); public readonly ButtonControl rKey = new(); }

    public class InputAction
    {
        /// <summary>XR control values by path, set by the host.</summary>
        public static readonly Dictionary<string, float> Controls = new();
        private readonly string binding;
        private bool enabled;
        internal InputAction(string name, string binding) { this.name = name; this.binding = binding; }
        public string name { get; }
        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
        /// <summary>
        /// Reads Controls at the binding path, or 0 when unset or disabled; Unity reads the bound
        /// device instead.
        /// </summary>
        public T ReadValue<T>() where T : struct => (T)(object)(enabled ? Controls.GetValueOrDefault(binding) : 0f);
        public bool IsPressed() => ReadValue<float>() >= .5f;
    }

    public class InputActionMap
    {
        private readonly List<InputAction> actions;
        internal InputActionMap(List<InputAction> actions) { this.actions = actions; }
        public InputAction AddAction(string name, string binding = null) { actions.Add(new InputAction(name, binding)); return actions[^1]; }
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputAction> actions = new();
        /// <summary>
        /// The map name is ignored and every map adds to the asset's single list, where Unity keeps
        /// each map's actions apart.
        /// </summary>
        public InputActionMap AddActionMap(string name) => new InputActionMap(actions);
        public InputAction FindAction(string name) => actions.Find(a => a.name == name);
        public void Enable() => actions.ForEach(a => a.Enable());
        public void Disable() => actions.ForEach(a => a.Disable());
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }
        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action };
    }
}

namespace UnityEngine.InputSystem.XR { public class TrackedPoseDriver : MonoBehaviour { } }

namespace UnityEngine.XR
{
    public static class XRSettings { public static bool isDeviceActive; }
    public enum XRNode { LeftHand, RightHand }
    public struct HapticCapabilities { public bool supportsImpulse; }

    public struct InputDevice
    {
        internal XRNode node;
        public bool TryGetHapticCapabilities(out HapticCapabilities capabilities) { capabilities.supportsImpulse = XRSettings.isDeviceActive; return true; }
        /// <summary>
        /// Only prints a line, where Unity would send the impulse to the device.
        /// </summary>
        public bool SendHapticImpulse(uint channel, float amplitude, float duration) { Console.WriteLine($"haptic {node} {amplitude}"); return true; }
    }

    public static class InputDevices { public static InputDevice GetDeviceAtXRNode(XRNode node) => new InputDevice { node = node }; }
}

namespace Unity.XR.CoreUtils { public class XROrigin : UnityEngine.MonoBehaviour { public UnityEngine.GameObject CameraFloorOffsetObject; public UnityEngine.Camera Camera; } }
