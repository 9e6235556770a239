/*
 * The dead-drop item limit: BaseLimit at level 1 or at zero relationship, growing with the
 * relationship's share of PerLevel items for every level above 1, never above MaxLimit.
 */
using System;

namespace StreetTies.Core;

public sealed class OrderLimitRules
{
    /// <summary>The game's own item limit for one dead-drop order.</summary>
    public const int VanillaLimit = 10;

    public int BaseLimit;
    public int PerLevel;
    public int MaxLimit;

    /// <summary>BaseLimit at least 10, PerLevel at least 0, MaxLimit within 10..999.</summary>
    public OrderLimitRules Sanitize()
    {
        return new OrderLimitRules
        {
            BaseLimit = Math.Max(BaseLimit, VanillaLimit),
            PerLevel = Math.Max(PerLevel, 0),
            MaxLimit = Math.Clamp(MaxLimit, VanillaLimit, 999),
        };
    }

    /// <summary>Rank counts from 0 and tier from 1, so level = rank * tiersPerRank + tier, at least 1.</summary>
    public static int LevelFromRankAndTier(int rank, int tier, int tiersPerRank)
    {
        return Math.Max(1, rank * tiersPerRank + tier);
    }

    /// <summary>delta / max within 0..1; 0 when max is not positive.</summary>
    public static float NormalizeRelationship(float delta, float max)
    {
        return max > 0f ? RelationshipRules.Clamp(delta / max, 0f, 1f) : 0f;
    }

    /// <summary>Example: base 10, +2 per level, max 200, level 11 and relationship 0.5 give 20.</summary>
    public int LimitFor(int level, float relationship01)
    {
        var gain = PerLevel * Math.Max(0, level - 1) * RelationshipRules.Clamp(relationship01, 0f, 1f);
        var limit = BaseLimit + (int)Math.Round(gain, MidpointRounding.AwayFromZero);
        return Math.Min(limit, MaxLimit);
    }
}
