/*
 * How the relationship (0..1) improves Mick's pawn-shop deals. Every bonus scales linearly with
 * the relationship and reaches its Max value at 100%.
 */
using System;

namespace StreetTies.Core;

public sealed class MickRules
{
    public float MaxOfferBonus;
    public float MaxAcceptBonus;
    public float MaxCounterBonus;
    public float MaxAngerReduction;

    /// <summary>Keeps each bonus within 0..1.</summary>
    public MickRules Sanitize()
    {
        return new MickRules
        {
            MaxOfferBonus = RelationshipRules.Clamp(MaxOfferBonus, 0f, 1f),
            MaxAcceptBonus = RelationshipRules.Clamp(MaxAcceptBonus, 0f, 1f),
            MaxCounterBonus = RelationshipRules.Clamp(MaxCounterBonus, 0f, 1f),
            MaxAngerReduction = RelationshipRules.Clamp(MaxAngerReduction, 0f, 1f),
        };
    }

    public float OfferMultiplier(float relationship)
    {
        return 1f + MaxOfferBonus * relationship;
    }

    public float AngerMultiplier(float relationship)
    {
        return 1f - MaxAngerReduction * relationship;
    }

    /// <summary>Both offers positive and the player's at most the accept bonus above Mick's.</summary>
    public bool ShouldAccept(float lastOffer, float playerOffer, float relationship)
    {
        return lastOffer > 0f && playerOffer > 0f
            && playerOffer <= lastOffer * (1f + MaxAcceptBonus * relationship);
    }

    /// <summary>The larger of the game's counter and Mick's last offer raised by the counter bonus.</summary>
    public float BetterCounter(float lastOffer, float counter, float relationship)
    {
        return Math.Max(counter, lastOffer * (1f + MaxCounterBonus * relationship));
    }

    /// <summary>
    /// True when the player's ask is above Mick's better counter, so the new counter stays below
    /// the ask, and within the accept and counter bonuses together.
    /// </summary>
    public bool ShouldUpgradeRefusal(float lastOffer, float playerOffer, float relationship)
    {
        return lastOffer > 0f
            && playerOffer > lastOffer * (1f + MaxCounterBonus * relationship)
            && playerOffer <= lastOffer * (1f + (MaxAcceptBonus + MaxCounterBonus) * relationship);
    }
}
