/*
 * Checks the pure rule classes with worked numbers: sanitizing and scaling of the order limit, the
 * trust rules for supplier meetings and completed orders, Mick's bonus formulas, and reading the
 * stack curve from a preferences file, including each fallback to 10 and 2.
 */
using System.IO;
using StreetTies.Core;
using Xunit;

namespace StreetTies.Tests;

public class CoreRulesTests
{
    [Fact]
    public void OrderLimitRulesClampAndScale()
    {
        // Sanitize raises BaseLimit 5 to the vanilla 10, PerLevel -1 to 0, and brings MaxLimit
        // 5000 down to 999.
        var clamped = new OrderLimitRules { BaseLimit = 5, PerLevel = -1, MaxLimit = 5000 }.Sanitize();
        Assert.Equal((10, 0, 999), (clamped.BaseLimit, clamped.PerLevel, clamped.MaxLimit));
        Assert.Equal(10, new OrderLimitRules { MaxLimit = 3 }.Sanitize().MaxLimit);

        // 2 * 5 + 1 = 11. Rank 0 tier 0 gives 0, which is raised to the minimum level 1.
        Assert.Equal(11, OrderLimitRules.LevelFromRankAndTier(2, 1, 5));
        Assert.Equal(1, OrderLimitRules.LevelFromRankAndTier(0, 0, 5));
        Assert.Equal(0.5f, OrderLimitRules.NormalizeRelationship(2.5f, 5f));
        Assert.Equal(1f, OrderLimitRules.NormalizeRelationship(7f, 5f));
        // NaN / 5 is NaN, which Clamp treats as its minimum. A max of 0 returns 0 without
        // dividing.
        Assert.Equal(0f, OrderLimitRules.NormalizeRelationship(float.NaN, 5f));
        Assert.Equal(0f, OrderLimitRules.NormalizeRelationship(3f, 0f));

        var rules = new OrderLimitRules { BaseLimit = 10, PerLevel = 2, MaxLimit = 200 };
        // 2 * (11 - 1) * 0.5 = 10 above the base gives 20. Level 2 at 0.25 gains 0.5, which rounds
        // away from zero to 1. Level 500 at full trust would give 1008, so it is capped at 200.
        Assert.Equal(20, rules.LimitFor(11, 0.5f));
        Assert.Equal(10, rules.LimitFor(1, 1f));
        Assert.Equal(10, rules.LimitFor(50, 0f));
        Assert.Equal(11, rules.LimitFor(2, 0.25f));
        Assert.Equal(200, rules.LimitFor(500, 1f));
    }

    [Fact]
    public void RelationshipRulesUnstickOnlyBetweenTheFloorAndTheRequirement()
    {
        Assert.Equal("73%", RelationshipRules.Percent(0.734f));

        // Trust 3 lies within [2.5, 3.5), so it becomes 3.5 + 0.25. A NaN margin clamps to 0.
        Assert.Equal(3.75f, RelationshipRules.MeetingTrust(3f, 3.5f, 2.5f, 0.25f));
        Assert.Equal(3.5f, RelationshipRules.MeetingTrust(2.5f, 3.5f, 2.5f, float.NaN));
        // A floor of 1 is raised to 2.5, which leaves 2.2 below it and unchanged. A floor of 3
        // leaves 2.9 outside the range.
        Assert.Equal(2.2f, RelationshipRules.MeetingTrust(2.2f, 3.5f, 1f, 0.25f));
        Assert.Equal(2.9f, RelationshipRules.MeetingTrust(2.9f, 3.5f, 3f, 0.25f));
        // Trust equal to the requirement is not below it, so it stays as it is.
        Assert.Equal(3.5f, RelationshipRules.MeetingTrust(3.5f, 3.5f, 2.5f, 0.25f));
        // The margin 9 is clamped to 2, giving 2.8 + 2. Then 4.9 + 0.25 is capped at 5.
        Assert.Equal(4.8f, RelationshipRules.MeetingTrust(2.6f, 2.8f, 2.5f, 9f));
        Assert.Equal(5f, RelationshipRules.MeetingTrust(3f, 4.9f, 2.5f, 0.25f));

        Assert.Equal(3.2f, RelationshipRules.AfterCompletedOrder(3f, 0.2f));
        Assert.Equal(5f, RelationshipRules.AfterCompletedOrder(4.9f, 0.2f));
        // A NaN per-order amount clamps to 0, so the trust is unchanged.
        Assert.Equal(3f, RelationshipRules.AfterCompletedOrder(3f, float.NaN));
    }

    [Fact]
    public void MickRulesScaleWithTheRelationshipWithinTheirBounds()
    {
        // NaN becomes 0, 2 is cut to 1 and -1 is raised to 0.
        var clamped = new MickRules { MaxOfferBonus = float.NaN, MaxAcceptBonus = 2f, MaxCounterBonus = -1f }.Sanitize();
        Assert.Equal((0f, 1f, 0f), (clamped.MaxOfferBonus, clamped.MaxAcceptBonus, clamped.MaxCounterBonus));

        var rules = new MickRules { MaxOfferBonus = 0.25f, MaxAcceptBonus = 0.25f, MaxCounterBonus = 0.15f, MaxAngerReduction = 0.5f };
        // 1 + 0.25 * 0.5 = 1.125 and 1 - 0.5 * 0.5 = 0.75.
        Assert.Equal(1.125f, rules.OfferMultiplier(0.5f));
        Assert.Equal(0.75f, rules.AngerMultiplier(0.5f));

        // At full relationship the accept limit is 100 * 1.25 = 125. A zero offer on either side
        // is never accepted.
        Assert.True(rules.ShouldAccept(100f, 125f, 1f));
        Assert.False(rules.ShouldAccept(100f, 126f, 1f));
        Assert.False(rules.ShouldAccept(100f, 0f, 1f));
        Assert.False(rules.ShouldAccept(0f, 10f, 1f));

        // 100 * 1.15 = 115 beats the game's 105, while a game counter of 120 is kept.
        Assert.Equal(115f, rules.BetterCounter(100f, 105f, 1f));
        Assert.Equal(120f, rules.BetterCounter(100f, 120f, 1f));

        // The upgrade window is above 115 (the better counter) and at most 100 * (1 + 0.25 + 0.15)
        // = 140.
        Assert.False(rules.ShouldUpgradeRefusal(100f, 115f, 1f));
        Assert.True(rules.ShouldUpgradeRefusal(100f, 116f, 1f));
        Assert.True(rules.ShouldUpgradeRefusal(100f, 140f, 1f));
        Assert.False(rules.ShouldUpgradeRefusal(100f, 141f, 1f));
        Assert.False(rules.ShouldUpgradeRefusal(0f, 10f, 1f));
    }

    [Fact]
    public void TheStackCurveIsReadFromItsTableOrFallsBackTo10And2()
    {
        var path = Path.GetTempFileName();
        // The Other table also has BaseStackLimit 50, which shows that only the HellishStacks
        // table is read.
        File.WriteAllText(path, "[Other]\nBaseStackLimit = 50\n\n[HellishStacks]\nBaseStackLimit = 12\nStackLimitPerLevel = 3\n");
        Assert.True(StackCurveConfig.TryRead(path, out var baseLimit, out var perLevel));
        Assert.Equal((12, 3), (baseLimit, perLevel));

        // With one key missing, the read fails, and both outputs keep the defaults because they
        // are assigned only after both keys are read.
        File.WriteAllText(path, "[HellishStacks]\nBaseStackLimit = 12\n");
        Assert.False(StackCurveConfig.TryRead(path, out baseLimit, out perLevel));
        Assert.Equal((10, 2), (baseLimit, perLevel));

        File.WriteAllText(path, "[Other]\nBaseStackLimit = 12\nStackLimitPerLevel = 3\n");
        Assert.False(StackCurveConfig.TryRead(path, out baseLimit, out perLevel));
        Assert.Equal((10, 2), (baseLimit, perLevel));

        // Once the file is deleted, File.Exists fails before any parsing.
        File.Delete(path);
        Assert.False(StackCurveConfig.TryRead(path, out baseLimit, out perLevel));
        Assert.Equal((10, 2), (baseLimit, perLevel));
    }
}
