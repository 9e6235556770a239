/*
 * Tests the mod's startup and its supplier features against stub game objects. Startup covers
 * setting defaults, the order and Mick rules built from them, and defaults read from another mod's
 * section of the preferences file. Further tests cover the periodic scan that lifts suppliers
 * short of their meeting requirement, trust added when a dead drop is collected, finding a
 * supplier from a conversation, and the item limit applied while an order is prepared. Each
 * feature is also checked with its own switch or the master switch turned off.
 */
using System.IO;
using Il2CppScheduleOne.Messaging;
using Il2CppScheduleOne.NPCs;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.UI;
using Xunit;

namespace StreetTies.Tests;

public class SupplierTests : ModTest
{
    [Fact]
    public void LoadingRegistersTheSettingsBuildsTheRulesAndLogs()
    {
        Assert.True(StreetTiesMod.IsEnabled);
        Assert.Equal(10, Settings.BaseOrderLimit.Value);
        Assert.Equal(2, Settings.OrderLimitPerLevel.Value);
        Assert.Equal(200, StreetTiesMod.OrderRules.MaxLimit);
        Assert.Equal(0.25f, StreetTiesMod.MickPolicy.MaxOfferBonus);
        Assert.Contains("[Street Ties] Loaded", Output.ToString());
    }

    [Fact]
    public void OrderLimitDefaultsFollowTheStackCurveInTheGameFolder()
    {
        // A throwaway game folder whose UserData preferences file holds another mod's stack
        // settings.
        var game = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(game, "UserData"));
        File.WriteAllText(Path.Combine(game, "UserData", "MelonPreferences.cfg"),
            "[HellishStacks]\nBaseStackLimit = 12\nStackLimitPerLevel = 3\n");
        var previous = Directory.GetCurrentDirectory();
        // The mod finds the file relative to the working directory, which finally restores so
        // later tests do not read this folder.
        Directory.SetCurrentDirectory(game);
        try
        {
            // Initialising a second instance refreshes the static Settings and OrderRules that the
            // assertions below read.
            new StreetTiesMod().OnInitializeMelon();
        }
        finally
        {
            Directory.SetCurrentDirectory(previous);
        }

        Assert.Equal(12, Settings.BaseOrderLimit.Value);
        Assert.Equal(3, StreetTiesMod.OrderRules.PerLevel);
        Assert.Contains("Using Hellish Stacks curve: base 12, +3 per level", Output.ToString());
    }

    [Fact]
    public void TheScanLiftsOnlyStuckSuppliers()
    {
        // Albert is 0.5 short of his 3.5 requirement and ends 0.25 above it at 3.75. Benji, 1.8
        // short of the default 4, and Chloe, already past it, are left alone.
        var stuck = NewSupplier("Albert", 3f, requirement: 3.5f);
        var wary = NewSupplier("Benji", 2.2f);
        var trusted = NewSupplier("Chloe", 4.5f);
        NextScan();
        Assert.Equal(3.75f, stuck.RelationData.RelationDelta, 3);
        Assert.Equal(2.2f, wary.RelationData.RelationDelta, 3);
        Assert.Equal(4.5f, trusted.RelationData.RelationDelta, 3);
        Assert.Contains("Albert was stuck at trust 3.00", Output.ToString());
    }

    [Fact]
    public void TheScanRunsInGameOncePerIntervalWhileItsSwitchIsOn()
    {
        Settings.DebugLogging.Value = true;
        var supplier = NewSupplier("Albert", 3f);
        // Neither a scan outside the game scene nor one with the fix switch off may change trust.
        LoadManager.Instance.IsInGameScene = false;
        NextScan();
        LoadManager.Instance.IsInGameScene = true;
        Settings.FixSupplierMeetings.Value = false;
        NextScan();
        Assert.Equal(3f, supplier.RelationData.RelationDelta, 3);

        Settings.FixSupplierMeetings.Value = true;
        NextScan();
        // Resetting trust and updating again without moving the clock shows that no second scan
        // runs within the interval.
        supplier.RelationData.SetRelationship(3f);
        Mod.OnUpdate();
        Assert.Equal(3f, supplier.RelationData.RelationDelta, 3);
        Assert.Contains("Supplier scan: 1 suppliers, 1 unstuck.", Output.ToString());
    }

    [Fact]
    public void ACompletedDeadDropAddsTrustWhileTheModIsOnAndTheAmountAboveZero()
    {
        var supplier = NewSupplier("Albert", 3f);
        // The default of 0.2 trust per completed order takes Albert from 3 to 3.2.
        supplier.DeaddropCollected();
        Assert.Equal(3.2f, supplier.RelationData.RelationDelta, 3);

        // A zero amount and a disabled mod must each leave trust at 3.2.
        Settings.TrustPerCompletedOrder.Value = 0f;
        supplier.DeaddropCollected();
        Settings.TrustPerCompletedOrder.Value = 0.2f;
        Settings.Enabled.Value = false;
        supplier.DeaddropCollected();
        Assert.Equal(3.2f, supplier.RelationData.RelationDelta, 3);
    }

    [Fact]
    public void AConversationFindsTheSupplierNamedAsItsContact()
    {
        var albert = NewSupplier("Albert Hoover", 3f);
        // The lookup matches the full name; an unknown name or a null conversation yields null.
        Assert.Same(albert, SupplierRuntime.FindForConversation(new MSGConversation { ContactName = "Albert Hoover" }));
        Assert.Null(SupplierRuntime.FindForConversation(new MSGConversation { ContactName = "Benji" }));
        Assert.Null(SupplierRuntime.FindForConversation(null));
    }

    [Fact]
    public void PreparingAnOrderUnsticksTheSupplierThenScalesTheItemLimit()
    {
        Settings.DebugLogging.Value = true;
        var albert = NewSupplier("Albert", 3f, requirement: 3.5f);
        var shop = OpenShop("Albert");
        // Changing a quantity first lifts Albert to 3.75. The limit worked out from that trust is
        // 25, above the 20 the phone tests get at trust 2.5.
        shop.ChangeListingQuantity(shop.Listings[0], 100);
        Assert.Equal(3.75f, albert.RelationData.RelationDelta, 3);
        Assert.Equal(25, shop.Listings[0].Quantity);
        Assert.Contains("Order limit for Albert (albert): 25 items.", Output.ToString());

        // With scaling off the vanilla cap of 10 returns even though the supplier is known.
        Settings.ScaleOrderLimits.Value = false;
        shop = OpenShop("Albert");
        shop.ChangeListingQuantity(shop.Listings[0], 100);
        Assert.Equal(10, shop.Listings[0].Quantity);
    }

    [Fact]
    public void TheMasterSwitchLeavesTheGameVanilla()
    {
        Settings.Enabled.Value = false;
        var albert = NewSupplier("Albert", 3f);
        NextScan();
        Assert.Equal(3f, albert.RelationData.RelationDelta, 3);

        var shop = OpenShop("Albert");
        shop.ChangeListingQuantity(shop.Listings[0], 100);
        Assert.Equal(10, shop.Listings[0].Quantity);
        Assert.Equal(5000f, shop.OrderLimit);

        // With the master switch off, even a fully trusted Mick opens at the vanilla $400.
        var mick = new NPC { FullName = "Mick" };
        mick.RelationData.SetRelationship(5f);
        var pawn = new PawnShopInterface { PawnShopNPC = mick, ItemValues = { 400f } };
        pawn.MakeInitialOffer();
        Assert.Equal(400f, pawn.InitialShopOffer);
    }
}
