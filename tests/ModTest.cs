// Sets the mod up as the host does: its Harmony patches applied once over its assembly, then for
// every test a new StreetTiesMod initialised in a level-11 game, with the console captured.
using System;
using System.IO;
using HarmonyLib;
using Il2CppScheduleOne.Economy;
using Il2CppScheduleOne.Levelling;
using Il2CppScheduleOne.Messaging;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.UI.Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StreetTies.Tests;

public abstract class ModTest : IDisposable
{
    /// <summary>
    /// Kept so Dispose can restore the real console after each test has redirected it.
    /// </summary>
    private readonly TextWriter _console = Console.Out;

    static ModTest()
    {
        // A static constructor runs once for this type, so the patches are applied once however
        // many derived test classes run.
        new Harmony("StreetTies.Tests").PatchAll(typeof(StreetTiesMod).Assembly);
    }

    protected ModTest()
    {
        // Redirected before initialising so the mod's load message lands in Output, where tests
        // assert on it.
        Console.SetOut(Output);
        Mod.OnInitializeMelon();
        new LoadManager { IsInGameScene = true };
        new LevelManager { Rank = 2, Tier = 1 };
    }

    protected StreetTiesMod Mod { get; } = new();

    protected StringWriter Output { get; } = new();

    internal static ModSettings Settings => StreetTiesMod.Settings;

    protected static Supplier NewSupplier(string name, float trust, float requirement = 4f)
    {
        // The ID is the lower-cased name, and the requirement defaults to 4 unless a test passes
        // its own.
        var supplier = new Supplier { ID = name.ToLowerInvariant(), FullName = name, MinRelationToMeet = requirement };
        supplier.RelationData.SetRelationship(trust);
        return supplier;
    }

    /// <summary>The next frame after a full scan interval.</summary>
    protected void NextScan()
    {
        // Moving the clock forward by a whole interval makes the scan due, so this OnUpdate runs
        // it; a bare OnUpdate call, as some tests make, does not.
        UnityEngine.Time.time += SupplierRuntime.ScanInterval;
        Mod.OnUpdate();
    }

    protected static PhoneShopInterface OpenShop(string contact, float cashLimit = 5000f)
    {
        var shop = new PhoneShopInterface();
        shop.Listings.Add(new PhoneShopInterface.Listing { Name = "leaf", Price = 10f });
        shop.Listings.Add(new PhoneShopInterface.Listing { Name = "seed", Price = 20f });
        // The contact name is what the mod matches to a supplier, and cashLimit is the game's own
        // limit before the mod raises it.
        shop.Open(new MSGConversation { ContactName = contact }, cashLimit);
        return shop;
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        // Destroying every Unity object clears the suppliers and managers one test made, because
        // tests share static state and run one at a time.
        foreach (var obj in UnityEngine.Object.FindObjectsOfType<UnityEngine.Object>())
        {
            UnityEngine.Object.Destroy(obj);
        }
    }
}
