/*
 * Pins MigrationRules results for fixed species pairs and counts in one xUnit test.
 */
using static MusicalMigration.MigrationRules;
using static MusicalMigration.Species;

public class RulesTests
{
    [Fact]
    public void AnUntaughtAAttacksCAndOnlyNativesAndAcceptedPartnersBalanceAWorld()
    {
        // Passing true as the fourth argument flips Attacks(A, C, false) from true to false.
        Assert.True(Attacks(A, C, false)); Assert.False(Attacks(A, C, false, true)); Assert.False(Accepts(A, C, true)); Assert.True(Accepts(A, C, false, true));
        Assert.False(IsSettled(B, C, true)); Assert.True(IsSettled(A, C, false, true)); Assert.False(IsBalancedPlanet(3, 3, 1, 3)); Assert.Equal(0f, Harmony(1, 5));
    }
}
