/*
 * Adds relationship bonuses to Mick's pawn-shop negotiation through Harmony patches that share
 * static state in MickRuntime. When the player counters, the SetPlayerResponse prefix stores the
 * player's ask and Mick's previous offer. The PlayShopResponse prefix then reads those values,
 * together with the relationship and MickPolicy, and rewrites the game's response and amount: it
 * accepts a counter, turns a refusal into a counter, or raises Mick's counter. Other patches scale
 * Mick's opening total and his anger, and replace a zero payout with a fallback amount. Every
 * patch does nothing unless Ready is true and the relationship is above 0, and each logs
 * exceptions once.
 */
using System;
using HarmonyLib;
using Il2CppScheduleOne.UI;
using StreetTies.Core;
using UnityEngine;

namespace StreetTies;

/// <summary>
/// State and helpers shared by the pawn shop patches. Relationship improves
/// Mick's offers, counters and patience.
/// </summary>
internal static class MickRuntime
{
    /// <summary>
    /// Set by Capture when the player counters. While it is true, PlayShopResponse uses the
    /// captured amounts instead of reading the shop.
    /// </summary>
    internal static bool HasCounter;
    internal static float PlayerOffer;
    internal static float LastOffer;

    /// <summary>
    /// Counts zero-amount repairs for the session so that each log line is numbered.
    /// </summary>
    private static int _zeroRepairs;

    /// <summary>
    /// Requires the master switch, the MickBetterDeals switch and a built MickPolicy. Every
    /// pawn-shop patch returns early otherwise.
    /// </summary>
    internal static bool Ready()
    {
        var settings = StreetTiesMod.Settings;
        return settings != null
            && settings.Enabled != null && settings.Enabled.Value
            && settings.MickBetterDeals != null && settings.MickBetterDeals.Value
            && StreetTiesMod.MickPolicy != null;
    }

    internal static void Capture(PawnShopInterface shop)
    {
        // Without an amount selector nothing is captured, and HasCounter keeps its previous value.
        if (shop == null || shop.AmountSelector == null)
        {
            return;
        }

        // This runs in a prefix, before the game handles the counter. SelectedAmount is therefore
        // the player's ask, and LastShopOffer is still Mick's previous offer.
        PlayerOffer = shop.AmountSelector.SelectedAmount;
        LastOffer = shop.LastShopOffer;
        HasCounter = true;
    }

    internal static void Clear()
    {
        HasCounter = false;
        PlayerOffer = 0f;
        LastOffer = 0f;
    }

    internal static string RelationshipPercent(float relationship)
    {
        return RelationshipRules.Percent(relationship);
    }

    /// <summary>
    /// Returns the first amount above one cent, in this order: the player's counter, Mick's last
    /// offer, the shop's initial offer. It returns 0 when none qualifies. Example: player 0, last
    /// 0.005 and initial 120 give 120.
    /// </summary>
    internal static float FallbackAmount(PawnShopInterface shop, float playerOffer, float lastOffer)
    {
        if (playerOffer > 0.01f)
        {
            return playerOffer;
        }

        if (lastOffer > 0.01f)
        {
            return lastOffer;
        }

        if (shop != null && shop.InitialShopOffer > 0.01f)
        {
            return shop.InitialShopOffer;
        }

        return 0f;
    }

    internal static void LogZero(string message)
    {
        _zeroRepairs++;
        StreetTiesMod.Log(message + " (zero repair #" + _zeroRepairs + ").");
    }

    internal static void LogResponse(
        PawnShopInterface.EShopResponse nativeResponse,
        float lastOffer,
        float playerOffer,
        PawnShopInterface.EShopResponse response,
        float counter)
    {
        // Writes a log line only when verbose logging is on.
        var settings = StreetTiesMod.Settings;
        if (settings == null || settings.DebugLogging == null || settings.DebugLogging.Value == false)
        {
            return;
        }

        StreetTiesMod.Log("Mick response: native " + nativeResponse
            + ", last $" + lastOffer.ToString("0.00")
            + ", player $" + playerOffer.ToString("0.00")
            + ", final " + response + " $" + counter.ToString("0.00") + ".");
    }
}

/// <summary>Captures the player's counter before Mick responds to it.</summary>
[HarmonyPatch(typeof(PawnShopInterface), "SetPlayerResponse")]
internal static class MickSetPlayerResponsePatch
{
    [HarmonyPrefix]
    public static void Prefix(PawnShopInterface __instance, PawnShopInterface.EPlayerResponse response)
    {
        if (!MickRuntime.Ready())
        {
            return;
        }

        // Cancelling or choosing double-or-nothing ends the negotiation, so the captured amounts
        // are dropped and not reused by a later response.
        if (response == PawnShopInterface.EPlayerResponse.CancelDeal
            || response == PawnShopInterface.EPlayerResponse.DoubleOrNothing)
        {
            MickRuntime.Clear();
            return;
        }

        // Any other response leaves the captured amounts as they are.
        if (response != PawnShopInterface.EPlayerResponse.CounterOffer)
        {
            return;
        }

        try
        {
            MickRuntime.Capture(__instance);
        }
        catch (Exception ex)
        {
            StreetTiesMod.WarnOnce("Mick capture", ex);
        }
    }
}

/// <summary>
/// Lets the relationship turn Mick's response into a better one before it is played.
/// </summary>
[HarmonyPatch(typeof(PawnShopInterface), "PlayShopResponse")]
internal static class MickPlayShopResponsePatch
{
    [HarmonyPrefix]
    public static void Prefix(
        PawnShopInterface __instance,
        ref PawnShopInterface.EShopResponse response,
        ref float counter)
    {
        if (!MickRuntime.Ready())
        {
            return;
        }

        try
        {
            // Kept so the log can show the game's own response next to the final one.
            var nativeResponse = response;
            var relationship = GameBridge.Relationship01(__instance.PawnShopNPC);
            // A relationship of 0, including one that could not be read, leaves the game's
            // response untouched.
            if (relationship <= 0f)
            {
                return;
            }

            var rules = StreetTiesMod.MickPolicy;
            // Without a captured counter, Mick's last offer comes from the shop and the player's
            // offer is 0.
            var lastOffer = MickRuntime.HasCounter
                ? MickRuntime.LastOffer : __instance.LastShopOffer;
            var playerOffer = MickRuntime.HasCounter ? MickRuntime.PlayerOffer : 0f;

            // The policy decides whether the player's ask is acceptable at this relationship. If
            // it is, the counter becomes an acceptance at the player's own amount.
            if (response == PawnShopInterface.EShopResponse.CounterOffer
                && rules.ShouldAccept(lastOffer, playerOffer, relationship))
            {
                response = PawnShopInterface.EShopResponse.Accept;
                counter = playerOffer;
                StreetTiesMod.LogMickOnce("accept",
                    "Mick accepted a counter at " + MickRuntime.RelationshipPercent(relationship) + " relationship.");
            }
            else if (response == PawnShopInterface.EShopResponse.RejectCounterOffer
                && rules.ShouldUpgradeRefusal(lastOffer, playerOffer, relationship))
            {
                // A refusal becomes a new counter, priced by BetterCounter from Mick's last offer
                // and the game's counter value.
                response = PawnShopInterface.EShopResponse.CounterOffer;
                counter = rules.BetterCounter(lastOffer, counter, relationship);
                StreetTiesMod.LogMickOnce("upgrade",
                    "Mick turned a refusal into a counter at " + MickRuntime.RelationshipPercent(relationship) + " relationship.");
            }
            else if (response == PawnShopInterface.EShopResponse.CounterOffer)
            {
                // An ordinary counter is only ever raised. A BetterCounter result at or below the
                // game's amount is ignored.
                var raised = rules.BetterCounter(lastOffer, counter, relationship);
                if (raised > counter)
                {
                    counter = raised;
                }
            }

            // An acceptance with no positive amount would pay nothing, so FallbackAmount supplies
            // the player's offer, the last offer or the initial offer instead.
            if (response == PawnShopInterface.EShopResponse.Accept && counter <= 0f)
            {
                var fallback = MickRuntime.FallbackAmount(__instance, playerOffer, lastOffer);
                if (fallback > 0f)
                {
                    counter = fallback;
                    MickRuntime.LogZero("Mick's accepted amount was zero; using $" + fallback.ToString("0") + " instead");
                }
            }

            if (response == PawnShopInterface.EShopResponse.Accept
                || response == PawnShopInterface.EShopResponse.CounterOffer)
            {
                if (counter > 0f)
                {
                    // The selector is set to the final amount and then read back. If it reports a
                    // different positive amount, that amount becomes the counter.
                    if (__instance.AmountSelector != null)
                    {
                        __instance.AmountSelector.SetAmount(counter);
                        var selected = __instance.AmountSelector.SelectedAmount;
                        if (selected > 0f)
                        {
                            counter = selected;
                        }
                    }

                    // Stored so the next round compares against this amount.
                    __instance.LastShopOffer = counter;
                }
            }

            MickRuntime.LogResponse(nativeResponse, lastOffer, playerOffer, response, counter);
        }
        catch (Exception ex)
        {
            StreetTiesMod.WarnOnce("Mick response", ex);
        }
    }
}

[HarmonyPatch(typeof(PawnShopInterface), "ChangeAnger")]
internal static class MickChangeAngerPatch
{
    [HarmonyPrefix]
    public static void Prefix(PawnShopInterface __instance, ref float change)
    {
        // Only increases in anger are scaled. Changes of zero or below pass through unchanged.
        if (!MickRuntime.Ready() || change <= 0f)
        {
            return;
        }

        try
        {
            var relationship = GameBridge.Relationship01(__instance.PawnShopNPC);
            if (relationship <= 0f)
            {
                return;
            }

            change = change * StreetTiesMod.MickPolicy.AngerMultiplier(relationship);
        }
        catch (Exception ex)
        {
            StreetTiesMod.WarnOnce("Mick anger", ex);
        }
    }
}

[HarmonyPatch(typeof(PawnShopInterface), "GetTotalValue")]
internal static class MickTotalValuePatch
{
    [HarmonyPostfix]
    public static void Postfix(PawnShopInterface __instance, ref float __result)
    {
        if (!MickRuntime.Ready())
        {
            return;
        }

        try
        {
            var relationship = GameBridge.Relationship01(__instance.PawnShopNPC);
            if (relationship <= 0f)
            {
                return;
            }

            // The postfix scales the game's computed total, which is Mick's offer. The multiplier
            // is computed a second time for the log line.
            __result = __result * StreetTiesMod.MickPolicy.OfferMultiplier(relationship);
            StreetTiesMod.LogMickOnce("offer",
                "Mick's offer multiplier at " + MickRuntime.RelationshipPercent(relationship)
                + " relationship: x" + StreetTiesMod.MickPolicy.OfferMultiplier(relationship).ToString("0.00") + ".");
        }
        catch (Exception ex)
        {
            StreetTiesMod.WarnOnce("Mick total value", ex);
        }
    }
}

[HarmonyPatch(typeof(PawnShopInterface), "FinalizeDeal")]
internal static class MickFinalizeDealPatch
{
    [HarmonyPrefix]
    public static void Prefix(PawnShopInterface __instance, ref float amount)
    {
        // Only amounts at or below one cent are replaced, and any real amount goes through
        // unchanged.
        if (!MickRuntime.Ready() || amount > 0.01f)
        {
            return;
        }

        try
        {
            // The player's offer is passed as 0, so the fallback is the shop's last offer, then
            // its initial offer.
            var fallback = MickRuntime.FallbackAmount(__instance, 0f, __instance.LastShopOffer);
            if (fallback <= 0f)
            {
                return;
            }

            amount = fallback;
            MickRuntime.LogZero("Mick's deal amount was zero; paying $" + fallback.ToString("0") + " instead");
        }
        catch (Exception ex)
        {
            StreetTiesMod.WarnOnce("Mick finalize", ex);
        }
    }
}
