/*
 * Each Update picks an aim ray from the controller, or from the mouse for the right-hand beam on
 * desktop. It finds the nearest unblocked creature on that ray, grabs it on a fresh press and
 * drops it when the press or input mode ends. FixedUpdate then reels the held creature in along
 * the aim stored by the last Update. Grab and release both send a haptic pulse to the hand's XR
 * device.
 */
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.InputSystem;

namespace MusicalMigration
{
    /// <summary>One aiming ray for VR and desktop: hold the trigger or mouse button to lift a creature and pull it along the ray.</summary>
    public class TractorBeam : MonoBehaviour
    {
        public XRNode hand = XRNode.RightHand;
        [Range(.2f,1.8f)] public float reach = 1.5f;
        public float holdDistance = .22f;
        public InputActionReference trigger, tracking;
        public LineRenderer line;
        public MigrationGame game;
        public MigrationCreature HeldCreature { get; private set; }
        private readonly RaycastHit[] aimHits = new RaycastHit[64];
        private bool wasPressed;
        private Vector3 aimOrigin, aimDirection;
        private float heldDistance;

        private void OnEnable() { if (trigger != null) trigger.action.Enable(); if (tracking != null) tracking.action.Enable(); }

        private void Update()
        {
            if (!game) return;
            // A tracking value above zero counts as the controller being present.
            bool vrActive = tracking != null && tracking.action.ReadValue<float>() > 0f;
            // Only the right-hand beam follows the mouse, so two beams never share it.
            bool desktopActive = game.Rig && game.Rig.DesktopActive && hand == XRNode.RightHand;
            bool pressed = false;
            aimOrigin = transform.position; aimDirection = transform.forward;
            if (desktopActive && Mouse.current != null)
            {
                Ray ray = game.Rig.head.ScreenPointToRay(Mouse.current.position.ReadValue());
                aimOrigin = ray.origin; aimDirection = ray.direction;
                pressed = Mouse.current.leftButton.isPressed;
            }
            else if (vrActive) pressed = trigger != null && trigger.action.ReadValue<float>() > .65f;
            if (game.Paused) pressed = false;
            // A lost press, a pause, or the loss of both input modes drops the held creature
            // before a new aim is chosen.
            if (HeldCreature && (!pressed || (!vrActive && !desktopActive))) Release();
            // Stop at the first surface and skip creatures hidden behind a planet.
            MigrationCreature aimed = null; float reachDistance = reach;
            // The 2.5 cm margin lets the sphere cast still catch colliders just past the first
            // surface hit.
            if (Physics.Raycast(aimOrigin, aimDirection, out RaycastHit surface, reach, ~0, QueryTriggerInteraction.Ignore)) reachDistance = surface.distance + .025f;
            // Hits come back in no set order, so the loop keeps the nearest one; at most 64 are
            // considered.
            int hitCount = Physics.SphereCastNonAlloc(aimOrigin, .018f, aimDirection, aimHits, Mathf.Min(reach, reachDistance), ~0, QueryTriggerInteraction.Ignore);
            float bestDistance = float.MaxValue;
            for (int i = 0; i < hitCount; i++)
            {
                RaycastHit hit = aimHits[i];
                MigrationCreature creature = hit.collider.GetComponentInParent<MigrationCreature>();
                if (!creature || creature.Held || creature.Recovering || hit.distance >= bestDistance) continue;
                // A creature is skipped when the line from the aim origin to it first meets a
                // planet collider.
                if (Physics.Linecast(aimOrigin, creature.transform.position, out RaycastHit occlusion, ~0, QueryTriggerInteraction.Ignore) && occlusion.collider.GetComponentInParent<MigrationPlanet>()) continue;
                bestDistance = hit.distance; aimed = creature;
            }
            // A grab needs a fresh press, so sweeping a held trigger over creatures picks none up.
            if (pressed && !wasPressed && !HeldCreature && aimed && aimed.TryGrab(this))
            {
                HeldCreature = aimed; heldDistance = Vector3.Distance(aimOrigin, aimed.transform.position); Pulse(.25f);
            }
            wasPressed = pressed;
            if (line)
            {
                line.enabled = vrActive || desktopActive;
                line.SetPosition(0, aimOrigin);
                line.SetPosition(1, HeldCreature ? HeldCreature.transform.position : aimed ? aimed.transform.position : aimOrigin + aimDirection * Mathf.Min(reachDistance, reach));
                line.startColor = line.endColor = HeldCreature ? new Color(.3f,1f,.8f) : aimed ? Color.white : new Color(.2f,.6f,.75f,.35f);
            }
        }

        private void FixedUpdate()
        {
            if (!HeldCreature || game.Paused) return;
            // On desktop creatures are held 0.85 m from the camera; VR uses holdDistance.
            float atGrab = game.Rig.DesktopActive ? .85f : holdDistance;
            // Reels in at 0.55 m/s. A VR grab at 1.4 m with holdDistance 0.22 takes about 2.1 s to
            // settle.
            heldDistance = Mathf.MoveTowards(heldDistance, atGrab, Time.fixedDeltaTime * .55f);
            // The body moves at most 1.2 m/s toward its spot on the ray, so fast aiming leaves it
            // trailing behind.
            HeldCreature.Body.MovePosition(Vector3.MoveTowards(HeldCreature.Body.position, aimOrigin + aimDirection * heldDistance, Time.fixedDeltaTime * 1.2f));
        }

        public void Release()
        {
            if (HeldCreature) { HeldCreature.Release(); Pulse(.12f); }
            HeldCreature = null;
        }

        private void Pulse(float strength)
        {
            var device = InputDevices.GetDeviceAtXRNode(hand);
            // Devices without impulse support get no pulse; others get a 45 ms pulse on channel 0.
            if (device.TryGetHapticCapabilities(out HapticCapabilities c) && c.supportsImpulse) device.SendHapticImpulse(0, strength, .045f);
        }

        /// <summary>
        /// Disabling, losing focus or pausing each drop the creature so it is never left grabbed.
        /// </summary>
        private void OnDisable() { Release(); wasPressed = false; }
        private void OnApplicationFocus(bool focused) { if (!focused) Release(); }
        private void OnApplicationPause(bool paused) { if (paused) Release(); }
    }
}
