/*
 * Patches the phone order screen. The Open prefix matches the conversation to a supplier, prepares
 * that supplier's order through SupplierRuntime, and raises the cash order limit to the configured
 * dealer limit. When no supplier matches, it clears PhoneShopRuntime's active state instead. The
 * other patches run only while PhoneShopRuntime.Enabled is true and hand quantity changes, confirm
 * checks, cart refreshes, label colour and open/close events to PhoneShopRuntime.
 */
using System;
using HarmonyLib;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Economy;
using Il2CppScheduleOne.Messaging;
using Il2CppScheduleOne.Money;
using Il2CppScheduleOne.NPCs;
using Il2CppScheduleOne.UI.Phone;
using StreetTies.Core;
using UnityEngine;

namespace StreetTies;

/// <summary>
/// The supplier order that the phone screen has open: its item limit takes the place of the
/// game's 10 while the extension is on.
/// </summary>
internal static class PhoneShopRuntime
{
    private static Supplier _supplier;
    private static int _limit;

    /// <summary>The label's own colour, kept before the game first recolours it.</summary>
    private static Color? _labelColor;

    internal static bool Enabled =>
        StreetTiesMod.IsEnabled && StreetTiesMod.Settings.ExtendPhoneShopUi.Value && _supplier != null;

    internal static void SetActive(Supplier supplier, int limit)
    {
        _supplier = supplier;
        _limit = limit;
    }

    internal static void ClearActive()
    {
        _supplier = null;
        _limit = 0;
    }

    /// <summary>
    /// Keeps the quantity within 0..limit. Within the game's own 10 it narrows change and lets the
    /// game's method run; past 10 it sets the quantity itself and skips the game's method.
    /// </summary>
    internal static bool ClampChange(PhoneShopInterface shop, PhoneShopInterface.Listing listing, ref int change)
    {
        try
        {
            var quantity = GameBridge.Quantity(listing);
            var target = Math.Clamp(quantity + change, 0, _limit);
            if (target <= OrderLimitRules.VanillaLimit)
            {
                change = target - quantity;
                return true;
            }

            listing.Quantity = target;
            shop.CartChanged();
            return false;
        }
        catch (Exception ex)
        {
            StreetTiesMod.WarnOnce("phone shop quantity", ex);
            return true;
        }
    }

    /// <summary>The game's check with the active limit in place of 10.</summary>
    internal static void OnCanConfirm(PhoneShopInterface shop, ref bool result)
    {
        var items = GameBridge.CartItemCount(shop);
        result = items >= 1 && items <= _limit && GameBridge.CartCost(shop) <= GameBridge.CashOrderLimit(shop);
    }

    internal static void CaptureLabelColor(PhoneShopInterface shop)
    {
        var label = GameBridge.ItemLimitLabel(shop);
        if (_labelColor == null && label != null)
        {
            _labelColor = label.color;
        }
    }

    /// <summary>Writes the item count against the active limit, red above it.</summary>
    internal static void OnCartChanged(PhoneShopInterface shop)
    {
        var label = GameBridge.ItemLimitLabel(shop);
        if (label == null)
        {
            return;
        }

        try
        {
            var items = GameBridge.CartItemCount(shop);
            label.text = items + "/" + _limit;
            label.color = items > _limit ? Color.red : _labelColor ?? label.color;
        }
        catch (Exception ex)
        {
            StreetTiesMod.WarnOnce("phone shop label", ex);
        }
    }

    internal static void OnOpen(PhoneShopInterface shop)
    {
        OnCartChanged(shop);
    }

    internal static void OnClose()
    {
        ClearActive();
        _labelColor = null;
    }
}

/// <summary>
/// Per-item ceiling, applied only while the phone shop extension is active.
/// </summary>
[HarmonyPatch(typeof(PhoneShopInterface), nameof(PhoneShopInterface.ChangeListingQuantity))]
internal static class PhoneShopChangeQuantityPatch
{
    /// <summary>
    /// Returning false skips the game's own quantity change. ClampChange's result decides whether
    /// the game's method runs, and change is passed by ref so it can be altered before it is
    /// applied.
    /// </summary>
    [HarmonyPrefix]
    public static bool Prefix(
        PhoneShopInterface __instance,
        PhoneShopInterface.Listing listing,
        ref int change)
    {
        if (PhoneShopRuntime.Enabled == false)
        {
            return true;
        }

        return PhoneShopRuntime.ClampChange(__instance, listing, ref change);
    }
}

[HarmonyPatch(typeof(PhoneShopInterface), nameof(PhoneShopInterface.CanConfirmOrder))]
internal static class PhoneShopCanConfirmPatch
{
    [HarmonyPostfix]
    public static void Postfix(PhoneShopInterface __instance, ref bool __result)
    {
        if (PhoneShopRuntime.Enabled == false)
        {
            return;
        }

        // __result is passed by ref, so OnCanConfirm can override the game's decision to allow
        // confirming.
        PhoneShopRuntime.OnCanConfirm(__instance, ref __result);
    }
}

[HarmonyPatch(typeof(PhoneShopInterface), nameof(PhoneShopInterface.CartChanged))]
internal static class PhoneShopCartChangedPatch
{
    [HarmonyPrefix]
    public static void Prefix(PhoneShopInterface __instance)
    {
        if (PhoneShopRuntime.Enabled == false)
        {
            return;
        }

        // Called before the game's CartChanged runs. OnCartChanged in the postfix runs after it.
        PhoneShopRuntime.CaptureLabelColor(__instance);
    }

    [HarmonyPostfix]
    public static void Postfix(PhoneShopInterface __instance)
    {
        if (PhoneShopRuntime.Enabled == false)
        {
            return;
        }

        PhoneShopRuntime.OnCartChanged(__instance);
    }
}

[HarmonyPatch(typeof(PhoneShopInterface), nameof(PhoneShopInterface.UpdateOrderTotal))]
internal static class PhoneShopUpdateTotalPatch
{
    /// <summary>
    /// CartChanged and UpdateOrderTotal both end with OnCartChanged, so the screen is refreshed
    /// whichever of them the game calls.
    /// </summary>
    [HarmonyPostfix]
    public static void Postfix(PhoneShopInterface __instance)
    {
        if (PhoneShopRuntime.Enabled == false)
        {
            return;
        }

        PhoneShopRuntime.OnCartChanged(__instance);
    }
}

/// <summary>Prepares the supplier order and raises the cash limit when the screen opens.</summary>
[HarmonyPatch(typeof(PhoneShopInterface), nameof(PhoneShopInterface.Open))]
internal static class PhoneShopOpenPatch
{
    [HarmonyPrefix]
    public static void Prefix(
        PhoneShopInterface __instance,
        MSGConversation _conversation,
        ref float _orderLimit)
    {
        // Checks the master switch rather than PhoneShopRuntime.Enabled, because supplier
        // preparation and the cash limit apply even when the screen extension is off.
        if (StreetTiesMod.IsEnabled == false || StreetTiesMod.Settings == null)
        {
            return;
        }

        try
        {
            var supplier = SupplierRuntime.FindForConversation(_conversation);
            if (supplier == null)
            {
                if (StreetTiesMod.Settings.DebugLogging != null
                    && StreetTiesMod.Settings.DebugLogging.Value)
                {
                    // The contact name is read only for the log line. A failed read leaves it
                    // empty and the open continues.
                    var contact = GameBridge.ContactName(_conversation);
                    StreetTiesMod.Log("Phone shop: no supplier matched conversation '" + contact + "'; using the vanilla item limit.");
                }

                // With no matching supplier, the screen keeps the vanilla item limit named in the
                // log line.
                PhoneShopRuntime.ClearActive();
                return;
            }

            SupplierRuntime.PrepareOrder(supplier);

            var cashLimit = StreetTiesMod.Settings.DealerCashLimit();
            // The limit is only raised. A game limit above the setting is kept, and a setting of 0
            // never lowers it. Example: a game limit of 5000 and a setting of 10000 give 10000.
            if (cashLimit > _orderLimit)
            {
                _orderLimit = cashLimit;
            }
        }
        catch (Exception ex)
        {
            StreetTiesMod.WarnOnce("phone shop open", ex);
        }
    }

    [HarmonyPostfix]
    public static void Postfix(PhoneShopInterface __instance)
    {
        if (PhoneShopRuntime.Enabled == false)
        {
            return;
        }

        // Runs after the game's Open, so OnOpen works on a screen the game has already set up.
        PhoneShopRuntime.OnOpen(__instance);
    }
}

[HarmonyPatch(typeof(PhoneShopInterface), nameof(PhoneShopInterface.Close))]
internal static class PhoneShopClosePatch
{
    [HarmonyPostfix]
    public static void Postfix()
    {
        // No Enabled check, so OnClose is called on every close, even when the extension is off.
        PhoneShopRuntime.OnClose();
    }
}
