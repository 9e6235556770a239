/*
 * Supplier relationships. Matches a phone conversation to its supplier and prepares that
 * supplier's dead-drop order: the meeting rule, then the item limit handed to PhoneShopRuntime.
 * A scan every few seconds of game time unsticks suppliers whose trust is past neutral but below
 * their own meetup requirement, and a patch on the dead-drop collection adds trust per order.
 */
using System;
using HarmonyLib;
using Il2CppScheduleOne.Economy;
using Il2CppScheduleOne.Messaging;
using StreetTies.Core;
using UnityEngine;

namespace StreetTies;

internal static class SupplierRuntime
{
    /// <summary>Seconds of game time between two supplier scans.</summary>
    internal const float ScanInterval = 5f;

    private static float _nextScan;

    private static bool Verbose => StreetTiesMod.Settings.DebugLogging.Value;

    private static bool FixMeetings => StreetTiesMod.IsEnabled && StreetTiesMod.Settings.FixSupplierMeetings.Value;

    /// <summary>The supplier whose name is the conversation's contact name; null when none is.</summary>
    internal static Supplier FindForConversation(MSGConversation conversation)
    {
        var contact = GameBridge.ContactName(conversation);
        if (string.IsNullOrEmpty(contact))
        {
            return null;
        }

        foreach (var supplier in GameBridge.Suppliers())
        {
            if (GameBridge.SupplierName(supplier) == contact)
            {
                return supplier;
            }
        }

        return null;
    }

    /// <summary>Unsticks the supplier, then hands its item limit to the phone screen that is opening.</summary>
    internal static void PrepareOrder(Supplier supplier)
    {
        if (FixMeetings)
        {
            Unstick(supplier);
        }

        var limit = StreetTiesMod.Settings.ScaleOrderLimits.Value
            ? StreetTiesMod.OrderRules.LimitFor(GameBridge.PlayerLevel(), GameBridge.Relationship01(supplier))
            : OrderLimitRules.VanillaLimit;
        PhoneShopRuntime.SetActive(supplier, limit);
        if (Verbose)
        {
            StreetTiesMod.Log("Order limit for " + GameBridge.SupplierName(supplier)
                + " (" + GameBridge.SupplierId(supplier) + "): " + limit + " items.");
        }
    }

    /// <summary>Called every frame; scans the suppliers once every ScanInterval while in game.</summary>
    internal static void OnUpdate()
    {
        if (!FixMeetings || !GameBridge.InGame() || Time.time < _nextScan)
        {
            return;
        }

        _nextScan = Time.time + ScanInterval;
        try
        {
            var suppliers = GameBridge.Suppliers();
            var lifted = 0;
            foreach (var supplier in suppliers)
            {
                if (Unstick(supplier))
                {
                    lifted++;
                }
            }

            if (Verbose)
            {
                StreetTiesMod.Log("Supplier scan: " + suppliers.Length + " suppliers, " + lifted + " unstuck.");
            }
        }
        catch (Exception ex)
        {
            StreetTiesMod.WarnOnce("supplier scan", ex);
        }
    }

    /// <summary>Adds the trust of one completed dead drop while the mod is on and the amount is above 0.</summary>
    internal static void OnDeadDropCollected(Supplier supplier)
    {
        var perOrder = StreetTiesMod.IsEnabled ? StreetTiesMod.Settings.TrustPerCompletedOrder.Value : 0f;
        if (!(perOrder > 0f))
        {
            return;
        }

        var trust = GameBridge.RawTrust(supplier);
        var raised = RelationshipRules.AfterCompletedOrder(trust, perOrder);
        if (GameBridge.SetTrust(supplier, raised) && Verbose)
        {
            StreetTiesMod.Log("Dead drop completed for " + GameBridge.SupplierName(supplier)
                + "; trust " + trust.ToString("0.00") + " -> " + raised.ToString("0.00") + ".");
        }
    }

    private static bool Unstick(Supplier supplier)
    {
        var settings = StreetTiesMod.Settings;
        var trust = GameBridge.RawTrust(supplier);
        var requirement = GameBridge.MeetupRequirement(supplier);
        var lifted = RelationshipRules.MeetingTrust(
            trust, requirement, settings.NeutralTrustFloor.Value, settings.MeetingTrustMargin.Value);
        if (lifted <= trust || !GameBridge.SetTrust(supplier, lifted))
        {
            return false;
        }

        StreetTiesMod.Log(GameBridge.SupplierName(supplier) + " was stuck at trust " + trust.ToString("0.00")
            + " below the meetup requirement " + requirement.ToString("0.00")
            + "; lifted to " + lifted.ToString("0.00") + ".");
        return true;
    }
}

/// <summary>Adds trust when the player collects a supplier's dead drop.</summary>
[HarmonyPatch(typeof(Supplier), nameof(Supplier.DeaddropCollected))]
internal static class SupplierDeaddropCollectedPatch
{
    [HarmonyPostfix]
    public static void Postfix(Supplier __instance)
    {
        try
        {
            SupplierRuntime.OnDeadDropCollected(__instance);
        }
        catch (Exception ex)
        {
            StreetTiesMod.WarnOnce("dead drop trust", ex);
        }
    }
}
