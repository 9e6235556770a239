/*
 * Reads every piece of game state the mod needs through static helpers that never throw. Each
 * helper wraps its game access in try/catch and returns a neutral default when the object is
 * missing or the read fails: false, level 1, relationship 0, an empty array, or a placeholder
 * name. Relationship reads pass RelationDelta through OrderLimitRules.NormalizeRelationship, with
 * MaxRelationship as the scale.
 */
using System;
using HarmonyLib;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Economy;
using Il2CppScheduleOne.Levelling;
using Il2CppScheduleOne.Messaging;
using Il2CppScheduleOne.NPCs;
using Il2CppScheduleOne.NPCs.Relation;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.UI;
using Il2CppScheduleOne.UI.Phone;
using StreetTies.Core;
using UnityEngine;
using UnityEngine.UI;

namespace StreetTies;

/// <summary>
/// Every read of game state the mod relies on lives here, so a game update means
/// editing one file. Every method degrades quietly when something is missing.
/// </summary>
internal static class GameBridge
{
    /// <summary>
    /// Top of the raw relationship scale, used as the upper bound when normalizing RelationDelta.
    /// </summary>
    public const float MaxRelationship = 5f;

    /// <summary>
    /// Returns false outside a loaded game scene and while the load manager is not available yet.
    /// </summary>
    public static bool InGame()
    {
        try
        {
            var load = Singleton<LoadManager>.Instance;
            return load != null && load.IsInGameScene;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>Player level from the current rank and tier; 1 when it cannot be read.</summary>
    public static int PlayerLevel()
    {
        try
        {
            var levels = NetworkSingleton<LevelManager>.Instance;
            if (levels == null)
            {
                return 1;
            }

            var fullRank = levels.GetFullRank();
            var rank = (int)fullRank.Rank;
            var tier = fullRank.Tier;

            // A tier of zero or less from GetFullRank counts as unreadable, so the manager's own
            // Rank and Tier are tried next. If those also give no tier, the level falls back to 1.
            if (tier <= 0)
            {
                rank = (int)levels.Rank;
                tier = levels.Tier;
            }

            if (tier <= 0)
            {
                return 1;
            }

            return OrderLimitRules.LevelFromRankAndTier(rank, tier, LevelManager.TIERS_PER_RANK);
        }
        catch
        {
            return 1;
        }
    }

    public static float Relationship01(NPC npc)
    {
        if (npc == null)
        {
            return 0f;
        }

        try
        {
            var data = npc.RelationData;
            // A null RelationData and any exception both give 0. The pawn-shop patches treat 0 as
            // no bonus.
            return data == null
                ? 0f
                : OrderLimitRules.NormalizeRelationship(data.RelationDelta, MaxRelationship);
        }
        catch
        {
            return 0f;
        }
    }

    public static float Relationship01(Supplier supplier)
    {
        // Casts the Supplier to NPC so it goes through the same relationship read.
        return Relationship01((NPC)supplier);
    }

    public static Supplier[] Suppliers()
    {
        try
        {
            // Searches the loaded scene on every call. A failure returns an empty array, so
            // callers can loop without a null check.
            return (Supplier[])UnityEngine.Object.FindObjectsOfType<Supplier>();
        }
        catch
        {
            return new Supplier[0];
        }
    }

    public static string SupplierId(Supplier supplier)
    {
        try
        {
            return supplier == null ? "?" : supplier.ID;
        }
        catch
        {
            return "?";
        }
    }

    public static string SupplierName(Supplier supplier)
    {
        try
        {
            return supplier == null ? "supplier" : supplier.FullName;
        }
        catch
        {
            return "supplier";
        }
    }

    /// <summary>Raw supplier trust, 0 to 5; 0 when it cannot be read.</summary>
    public static float RawTrust(Supplier supplier) => Read(() => supplier.RelationData.RelationDelta, 0f);

    /// <summary>Raw trust the supplier wants before meeting; 0, which lifts no one, when unreadable.</summary>
    public static float MeetupRequirement(Supplier supplier) => Read(() => supplier.MinRelationToMeet, 0f);

    /// <summary>Sets raw trust through the supplier's RelationData; false when that fails.</summary>
    public static bool SetTrust(Supplier supplier, float rawTrust)
    {
        return Read(() =>
        {
            supplier.RelationData.SetRelationship(rawTrust);
            return true;
        }, false);
    }

    public static string ContactName(MSGConversation conversation) => Read(() => conversation.ContactName, null);

    public static int Quantity(PhoneShopInterface.Listing listing) => Read(() => listing.Quantity, 0);

    public static int CartItemCount(PhoneShopInterface shop) => Read(() => shop.GetCartItemCount(), 0);

    public static float CartCost(PhoneShopInterface shop) => Read(() => shop.GetOrderTotal(), 0f);

    /// <summary>The cash order limit; 0, which confirms nothing that costs money, when unreadable.</summary>
    public static float CashOrderLimit(PhoneShopInterface shop) => Read(() => shop.OrderLimit, 0f);

    public static Text ItemLimitLabel(PhoneShopInterface shop) => Read(() => shop.ItemLimitLabel, null);

    /// <summary>Runs one read and returns fallback when it throws.</summary>
    private static T Read<T>(Func<T> read, T fallback)
    {
        try
        {
            return read();
        }
        catch
        {
            return fallback;
        }
    }
}
