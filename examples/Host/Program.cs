// Does MelonLoader's part for the mod and plays one short session in the stand-in game,
// printing what each of the mod's jobs changed.
using System;
using System.IO;
using HarmonyLib;
using Il2CppScheduleOne.Economy;
using Il2CppScheduleOne.Levelling;
using Il2CppScheduleOne.Messaging;
using Il2CppScheduleOne.NPCs;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.UI;
using Il2CppScheduleOne.UI.Phone;
using StreetTies;
using UnityEngine;

// The game's folder, where the Hellish Stacks mod has saved its stack curve.
var gameFolder = Directory.CreateTempSubdirectory("street-ties-game").FullName;
// StackCurveConfig looks for UserData/MelonPreferences.cfg, so the file is written there with a
// HellishStacks curve of 12 and 3 instead of the fallback 10 and 2.
Directory.CreateDirectory(Path.Combine(gameFolder, "UserData"));
File.WriteAllText(Path.Combine(gameFolder, "UserData", "MelonPreferences.cfg"),
    "[HellishStacks]\nBaseStackLimit = 12\nStackLimitPerLevel = 3\n");
// FindDefaultPath builds on Directory.GetCurrentDirectory, so this folder must be current before
// anything reads the curve.
Directory.SetCurrentDirectory(gameFolder);

// The loader: patch the mod's assembly, create the mod, call its hooks.
new Harmony("StreetTies").PatchAll(typeof(StreetTiesMod).Assembly);
var mod = new StreetTiesMod();
mod.OnInitializeMelon();
// Settings is null until OnInitializeMelon has run, so this line has to follow it.
StreetTiesMod.Settings.DebugLogging.Value = true;

Console.WriteLine("\n-- Supplier: level 11, trust 3.00, wants 3.50 to meet --");
new LoadManager { IsInGameScene = true };
// Each stub constructor makes itself the singleton's Instance. With five tiers per rank, rank 2
// tier 1 is level 2 * 5 + 1 = 11.
new LevelManager { Rank = 2, Tier = 1 };
var supplier = new Supplier { ID = "supplier_albert", FullName = "Albert Hoover", MinRelationToMeet = 3.5f };
supplier.RelationData.SetRelationship(3f);
// _nextScan starts at 0, so at time 1 the first OnUpdate scans, and no further scan runs before
// time 6.
Time.time = 1f;
mod.OnUpdate();
Console.WriteLine($"trust after the scan: {supplier.RelationData.RelationDelta:0.00}");
supplier.DeaddropCollected();
Console.WriteLine($"trust after a completed dead drop: {supplier.RelationData.RelationDelta:0.00}");

Console.WriteLine("\n-- Phone order screen, game cash limit $5,000 --");
var shop = new PhoneShopInterface();
var leaf = new PhoneShopInterface.Listing { Name = "Coca leaf", Price = 40f };
var seed = new PhoneShopInterface.Listing { Name = "Coca seed", Price = 60f };
shop.Listings.AddRange(new[] { leaf, seed });
string Screen() => $"label {shop.ItemLimitLabel.text} {(shop.ItemLimitLabel.color.Equals(Color.red) ? "red" : "white")}, "
    + $"can confirm {shop.CanConfirmOrder()}";
// Only Albert Hoover has a Supplier object. FindForConversation matches by contact name, so it
// finds none for Benji Coleman.
foreach (var contact in new[] { "Albert Hoover", "Benji Coleman" })
{
    // Open zeroes every listing's quantity, so each contact starts with an empty cart.
    shop.Open(new MSGConversation { ContactName = contact }, 5000f);
    shop.ChangeListingQuantity(leaf, 100);
    Console.WriteLine($"{contact}: cash limit ${shop.OrderLimit:N0}; +100 leaves gives {leaf.Quantity}, {Screen()}");
    shop.ChangeListingQuantity(seed, 1);
    Console.WriteLine($"  with one seed more: {Screen()}");
    shop.Close();
}

Console.WriteLine("\n-- Mick, trust 3.00 (60%), items worth $400; vanilla first --");
var mick = new NPC { FullName = "Mick Lubbin" };
// A trust of 3 out of the maximum 5 is a relationship of 0.6.
mick.RelationData.SetRelationship(3f);
foreach (var better in new[] { false, true })
{
    StreetTiesMod.Settings.MickBetterDeals.Value = better;
    foreach (var ask in new[] { 1.13f, 1.16f, 1.22f, 1.5f })
    {
        // A fresh screen for each ask keeps anger and offers from carrying over. The stub opens
        // with the items' total, 300 + 100 = 400.
        var pawn = new PawnShopInterface { PawnShopNPC = mick, ItemValues = { 300f, 100f } };
        pawn.MakeInitialOffer();
        var opening = pawn.LastShopOffer;
        // In the stub, an ask up to 1.2 times Mick's last offer is met halfway, and a higher one
        // is refused. So x1.13 of 400 is 452 and gets a counter of 426, while x1.22 is 488, above
        // 480, and is refused with anger 0.2.
        pawn.AmountSelector.SetAmount(opening * ask);
        pawn.SetPlayerResponse(PawnShopInterface.EPlayerResponse.CounterOffer);
        Console.WriteLine($"{(better ? "better deals" : "vanilla")}: opening ${opening:0.00}, ask x{ask}: "
            + (pawn.PaidAmount > 0f ? $"accepted, paid ${pawn.PaidAmount:0.00}" : $"Mick's offer ${pawn.LastShopOffer:0.00}")
            + $", anger {pawn.Anger:0.00}");
    }

    var broken = new PawnShopInterface { PawnShopNPC = mick, ItemValues = { 300f, 100f } };
    broken.MakeInitialOffer();
    // PaidAmount stays 0 until a deal is finalized, which is why the printout above reads a
    // positive amount as accepted.
    broken.FinalizeDeal(0f);
    Console.WriteLine($"a deal finalized at $0 pays ${broken.PaidAmount:0.00}");
}
