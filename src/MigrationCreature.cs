/*
 * Moves one creature between standing on a planet, being held and falling after release. TryGrab
 * and Release switch between these states, and each unpaused Update moves a falling creature until
 * Land puts it back on a surface. While resident, a creature circles its planet, records which
 * species it has met, and asks MigrationRules whether it attacks a neighbour. Landing starts a
 * one-second recovery that blocks both grabbing and attacking.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MusicalMigration
{
    /// <summary>One citizen: lives, walks, learns and attacks on a world, and can be lifted by a beam and dropped on another.</summary>
    public class MigrationCreature : MonoBehaviour
    {
        public Species species;
        /// <summary>
        /// These flags stay set once raised and are passed to MigrationRules.Attacks.
        /// </summary>
        public bool metC, metB;
        public Transform visual, scythe;

        private MigrationGame game;
        private MigrationPlanet fallingTo;
        private int index;
        private float recovering;
        private Vector3 up;
        private Quaternion scytheRest;

        public Rigidbody Body { get; private set; }
        public MigrationPlanet Planet { get; private set; }
        public bool Held { get; private set; }
        public bool Grounded { get; private set; }
        public bool Recovering { get { return recovering > 0f; } }
        public bool IsAttacking { get; private set; }
        /// <summary>
        /// This is an east-west tangent of the surface point, and odd indices walk the opposite
        /// way.
        /// </summary>
        private Vector3 Heading { get { return Vector3.Cross(Vector3.up, up).normalized * (index % 2 == 0 ? 1f : -1f); } }

        public void Initialize(MigrationGame game, Species species, int index, MigrationPlanet home)
        {
            this.game = game; this.species = species; this.index = index;
            Body = gameObject.AddComponent<Rigidbody>(); Body.isKinematic = true;
            var collider = gameObject.AddComponent<SphereCollider>(); collider.center = new Vector3(0f, .035f, 0f); collider.radius = .04f;
            if (scythe) scytheRest = scythe.localRotation;
            // ReturnHome sets the starting spot and clears the recovery that Land starts, so a new
            // creature can be grabbed at once.
            ReturnHome(home);
        }

        /// <summary>Six home spots spread over the upper half of the globe.</summary>
        public void ReturnHome(MigrationPlanet home) { Held = false; Land(home, Quaternion.Euler(50f, index * 60f + 30f, 0f) * Vector3.up); recovering = 0f; }

        public bool IsResidentOf(MigrationPlanet planet) { return Planet == planet && Grounded && !Held; }

        public bool TryGrab(TractorBeam beam)
        {
            // Clearing Planet makes IsResidentOf false, so Update stops walking it. A creature
            // that is already held or still recovering is refused.
            if (Held || Recovering) return false; Held = true; Planet = null; Grounded = false; return true;
        }

        /// <summary>
        /// Update then moves the creature toward the centre of this planet.
        /// </summary>
        public void Release() { Held = false; fallingTo = game.ClosestPlanet(transform.position); }

        private void Land(MigrationPlanet planet, Vector3 normal)
        {
            // A recovery of one second starts here, which blocks TryGrab and attacks until Update
            // counts it down.
            Planet = planet; Grounded = true; IsAttacking = false; recovering = 1f; up = normal.normalized; Stand();
        }

        private void Stand()
        {
            transform.position = Planet.transform.position + up * Planet.radius;
            transform.rotation = Quaternion.LookRotation(Heading, up);
        }

        private IEnumerable<MigrationCreature> Neighbours() { return game.Creatures.Where(other => other != this && other.IsResidentOf(Planet)); }

        private void Update()
        {
            if (game.Paused) return;
            recovering = Mathf.Max(0f, recovering - Time.deltaTime);
            if (!Held && !Grounded && fallingTo)
            {
                Vector3 down = transform.position - fallingTo.transform.position; float fall = Time.deltaTime * .6f;
                // The creature falls at 0.6 units per second, so one 1/60 s frame moves it 0.01.
                // It lands once the gap to the surface is no more than one step, using the
                // centre-to-creature direction as its normal, so it stands where it arrived.
                if (down.magnitude - fallingTo.radius <= fall) Land(fallingTo, down); else Body.MovePosition(transform.position - down.normalized * fall);
            }
            // Reset every frame, so a held or falling creature never attacks.
            IsAttacking = false;
            if (IsResidentOf(Planet))
            {
                // The up vector is nudged along the heading by an angle of speed/radius and then
                // renormalized. On a radius-1 planet, index 2 turns about 0.012 radians per
                // second.
                up = (up + Heading * (Time.deltaTime * (.008f + index * .002f) / Planet.radius)).normalized; Stand();
                foreach (MigrationCreature other in Neighbours())
                {
                    metC |= species == Species.B && other.species == Species.C;
                    metB |= species == Species.A && other.species == Species.B;
                }
                // Recovering creatures never attack.
                IsAttacking = !Recovering && Neighbours().Any(other => MigrationRules.Attacks(species, other.species, metC, metB));
            }
            float hop = game.BeatPulse, lunge = IsAttacking ? hop : 0f;
            // The body hops with the beat, and lunges forward by up to 0.02 only while attacking.
            visual.localPosition = new Vector3(0f, (species == Species.C ? .0125f : .05f) + hop * .01f, lunge * .02f);
            if (scythe) scythe.localRotation = scytheRest * Quaternion.Euler(-45f * lunge, 0f, 0f);
        }
    }
}
