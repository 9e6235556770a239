/*
 * Supplier trust rules on the raw 0..5 scale: unsticking meetings and the trust a completed dead
 * drop earns, plus the relationship as a whole percent for log lines.
 */
using System;

namespace StreetTies.Core;

public static class RelationshipRules
{
    public const float MaxTrust = 5f;

    /// <summary>The game starts every dealer at 2.0, so no floor below neutral is allowed.</summary>
    public const float MinNeutralFloor = 2.5f;

    public const float MaxMeetingMargin = 2f;

    /// <summary>Keeps value within min..max; NaN counts as min.</summary>
    public static float Clamp(float value, float min, float max)
    {
        if (float.IsNaN(value) || value < min)
        {
            return min;
        }

        return value > max ? max : value;
    }

    /// <summary>Whole percent with a % sign: 0.734 gives "73%".</summary>
    public static string Percent(float relationship01)
    {
        return (int)Math.Round(relationship01 * 100f) + "%";
    }

    /// <summary>
    /// Raw trust at or above the floor and below the supplier's meetup requirement becomes
    /// requirement + margin, never above 5. Any other trust is returned as it is.
    /// </summary>
    public static float MeetingTrust(float rawTrust, float requirement, float neutralFloor, float margin)
    {
        var floor = Clamp(neutralFloor, MinNeutralFloor, MaxTrust);
        if (rawTrust >= floor && rawTrust < requirement)
        {
            return Math.Min(requirement + Clamp(margin, 0f, MaxMeetingMargin), MaxTrust);
        }

        return rawTrust;
    }

    /// <summary>Raw trust plus the per-order amount (within 0..5), never above 5.</summary>
    public static float AfterCompletedOrder(float rawTrust, float perOrder)
    {
        return Math.Min(rawTrust + Clamp(perOrder, 0f, MaxTrust), MaxTrust);
    }
}
