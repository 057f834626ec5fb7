/*
 * Switches the camera between headset tracking and a fixed desktop view whenever an XR device
 * appears or disappears, and handles restart input in both modes. Each Update first re-applies the
 * camera pose on the first frame or on a mode change. Then it times a two-handed restart hold, and
 * on desktop only it reads the R key and right-button mouse look. TractorBeam reads DesktopActive
 * to choose its aiming source.
 */
using UnityEngine;
using UnityEngine.XR;
using Unity.XR.CoreUtils;
using UnityEngine.InputSystem;

namespace MusicalMigration
{
    public class MigrationRig : MonoBehaviour
    {
        public Camera head;
        public XROrigin origin;
        public UnityEngine.InputSystem.XR.TrackedPoseDriver headTracking;
        public InputActionAsset actions;
        public TractorBeam left, right;
        public MigrationGame game;
        public bool DesktopActive { get; private set; }
        private bool initialized;
        private float restartHeld;
        /// <summary>
        /// Desktop pitch and yaw in degrees; the 28 degree pitch starts the view tilted down.
        /// </summary>
        private Vector2 look = new Vector2(28f, 0f);

        private void OnEnable() { if (actions) actions.Enable(); }
        private void OnDisable() { if (actions) actions.Disable(); }

        private void Update()
        {
            bool desktopNow = !XRSettings.isDeviceActive;
            // Runs once at start and again only when the mode flips, so mouse look is not
            // overwritten every frame.
            if (!initialized || desktopNow != DesktopActive)
            {
                initialized = true;
                DesktopActive = desktopNow;
                headTracking.enabled = !desktopNow;
                if (desktopNow)
                {
                    // Subtracting the floor offset's height keeps the eye 1.55 m above the origin
                    // when the camera sits under that offset object, 0.2 m back.
                    head.transform.localPosition = new Vector3(0f, 1.55f - origin.CameraFloorOffsetObject.transform.localPosition.y, -.2f);
                    head.transform.localRotation = Quaternion.Euler(look.x, look.y, 0f);
                }
                else { head.transform.localPosition = Vector3.zero; head.transform.localRotation = Quaternion.identity; }
            }
            bool holdingRestart = actions && actions.FindAction("LeftRestart").IsPressed() && actions.FindAction("RightRestart").IsPressed();
            // Unscaled time keeps the hold counting even when the time scale is zero.
            restartHeld = holdingRestart ? restartHeld + Time.unscaledDeltaTime : 0f;
            // Setting -100 stops a second restart until both buttons are let go, which resets the
            // timer to 0.
            if (restartHeld >= 1.5f) { game.Restart(); restartHeld = -100f; }
            if (!desktopNow || Keyboard.current == null) return;
            if (Keyboard.current.rKey.wasPressedThisFrame) game.Restart();
            if (Mouse.current != null && Mouse.current.rightButton.isPressed)
            {
                Vector2 d = Mouse.current.delta.ReadValue();
                // Turns 0.08 degrees per pixel of mouse movement; pitch is clamped to -65..75
                // degrees while yaw is free.
                look.x = Mathf.Clamp(look.x - d.y * .08f, -65f, 75f); look.y += d.x * .08f;
                head.transform.localRotation = Quaternion.Euler(look.x, look.y, 0f);
            }
        }
    }
}
