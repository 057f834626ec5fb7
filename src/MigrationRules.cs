/*
 * Pure functions that decide which species a planet accepts, which pairs fight, and how
 * populations turn into harmony credits and balance.
 */
using System;

namespace MusicalMigration
{
    public enum Species { A, B, C }

    /// <summary>Pure rules for acceptance, attacks and balance on the three worlds.</summary>
    public static class MigrationRules
    {
        public const int PopulationPerSpecies = 6;
        public const int TotalPopulation = 18;
        public const int HalfPopulation = 3;
        /// <summary>
        /// The partner is the next species: A→B, B→C, C→A.
        /// </summary>
        public static Species PartnerFor(Species planet) { return (Species)(((int)planet + 1) % 3); }
        /// <summary>
        /// Two steps on: A→C, B→A, C→B.
        /// </summary>
        public static Species Destination(Species species) { return (Species)(((int)species + 2) % 3); }
        /// <summary>
        /// Natives are always accepted; otherwise B needs metC on any planet, and A needs metB only
        /// on planet C.
        /// </summary>
        public static bool Accepts(Species species, Species planet, bool metC, bool metB = false) { return species == planet || ((species != Species.B || metC) && (species != Species.A || planet != Species.C || metB)); }
        /// <summary>
        /// A attacks C until it has metB; B attacks A until it has metC.
        /// </summary>
        public static bool Attacks(Species attacker, Species victim, bool attackerMetC, bool attackerMetB = false) { return (attacker == Species.A && victim == Species.C && !attackerMetB) || (attacker == Species.B && victim == Species.A && !attackerMetC); }
        public static bool IsSettled(Species species, Species planet, bool metC, bool metB = false) { return (species == planet || species == PartnerFor(planet)) && Accepts(species, planet, metC, metB); }
        /// <summary>
        /// Each half is capped at 3, so one planet scores at most 6 and three planets at most 18.
        /// </summary>
        public static int HarmonyCredits(int natives, int acceptedPartners) { return Math.Min(HalfPopulation, natives) + Math.Min(HalfPopulation, acceptedPartners); }
        /// <summary>
        /// Needs exactly three natives and three partners, all of them accepted, and no other
        /// species.
        /// </summary>
        public static bool IsBalancedPlanet(int natives, int partners, int others, int acceptedPartners) { return natives == HalfPopulation && partners == HalfPopulation && others == 0 && acceptedPartners == HalfPopulation; }
        /// <summary>Eighteen credits are full harmony; each conflict costs four percent.</summary>
        public static float Harmony(int credits, int conflicts) { return Math.Max(0f, Math.Min(1f, credits / 18f - .04f * conflicts)); }
    }
}
