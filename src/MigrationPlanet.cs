/*
 * Counts the creatures living on one world by species and turns those counts into harmony credits,
 * a balanced flag and a 0..1 tension. It then shows the result on a label, the globe's glow and
 * the orbit colour. RefreshPopulation does all of this in one pass over the game's creatures, and
 * the properties keep its last results until it is called again.
 */
using UnityEngine;

namespace MusicalMigration
{
    /// <summary>Tallies a world's residents and shows its balance, tension and beat.</summary>
    public class MigrationPlanet : MonoBehaviour
    {
        public Species identity;
        [Tooltip("Metres. 0.1524 gives a one-foot diameter globe.")]
        public float radius = 0.1524f;
        public TextMesh populationLabel;
        public Renderer globe;
        public LineRenderer orbit;

        /// <summary>
        /// One slot per species, indexed by the species' integer value, so only values 0 to 2 fit.
        /// </summary>
        private readonly int[] counts = new int[3];
        private MaterialPropertyBlock properties;
        public int HarmonyCredits { get; private set; }
        public bool Balanced { get; private set; }
        public float Tension { get; private set; } = .5f;
        public int Count(Species species) { return counts[(int)species]; }

        public void RefreshPopulation(MigrationGame game)
        {
            System.Array.Clear(counts, 0, counts.Length);
            int credits = 0, conflicts = 0;
            foreach (MigrationCreature creature in game.Creatures)
            {
                if (!creature.IsResidentOf(this)) continue;
                counts[(int)creature.species]++;
                // A credit goes only to resident partner-species creatures that the rules accept,
                // given their metC and metB values.
                if (creature.species == MigrationRules.PartnerFor(identity) && MigrationRules.Accepts(creature.species, identity, creature.metC, creature.metB)) credits++;
                if (creature.IsAttacking) conflicts++;
            }
            int natives = Count(identity), partners = Count(MigrationRules.PartnerFor(identity));
            // Residents that are neither native nor partner species.
            int others = counts[0] + counts[1] + counts[2] - natives - partners;
            HarmonyCredits = MigrationRules.HarmonyCredits(natives, credits);
            Balanced = MigrationRules.IsBalancedPlanet(natives, partners, others, credits);
            // Credits pull tension down while strangers and fights push it up. For example, 3
            // harmony credits, 1 other and no conflicts give 1 - 0.5 + 0.1 = 0.6.
            Tension = Mathf.Clamp01(1f - HarmonyCredits / 6f + others * .1f + conflicts * .15f);
            if (populationLabel) populationLabel.text = identity + "   /   " + game.PlanetTitle(identity) + "\nA " + counts[0] + "   B " + counts[1] + "   C " + counts[2];
            if (globe)
            {
                if (properties == null) properties = new MaterialPropertyBlock();
                // Reading the block first keeps this renderer's other overrides, and the block
                // tints this globe without changing the shared material.
                globe.GetPropertyBlock(properties);
                // The glow is 0.12 of the species colour plus 0.14 per unit of BeatPulse, so it
                // throbs with the beat.
                properties.SetColor("_EmissionColor", game.SpeciesColor(identity) * (.12f + game.BeatPulse * .14f));
                globe.SetPropertyBlock(properties);
            }
            // At full tension the orbit sits 65% of the way from the species colour to red.
            if (orbit) orbit.startColor = orbit.endColor = Color.Lerp(game.SpeciesColor(identity), new Color(1f,.18f,.12f), Tension * .65f);
        }

        private void OnDrawGizmosSelected()
        {
            // The inner wire sphere marks the radius and the fainter one sits 5 cm outside it.
            Gizmos.color = Color.cyan; Gizmos.DrawWireSphere(transform.position, radius);
            Gizmos.color = new Color(.3f,.7f,1f,.3f); Gizmos.DrawWireSphere(transform.position, radius + .05f);
        }
    }
}
