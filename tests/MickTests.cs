/*
 * Drives the pawn shop screen through one haggle with Mick at a fixed relationship. It checks the
 * opening offer, payout, counter and anger the mod produces. It also checks that a zero payout
 * falls back to his last offer, and that the vanilla path returns when his setting is off or his
 * trust is zero.
 */
using Il2CppScheduleOne.NPCs;
using Il2CppScheduleOne.UI;
using Xunit;

namespace StreetTies.Tests;

public class MickTests : ModTest
{
    private readonly NPC _mick = new() { FullName = "Mick" };

    /// <summary>Trust 3 of 5 is a 60% relationship.</summary>
    public MickTests()
    {
        _mick.RelationData.SetRelationship(3f);
    }

    /// <summary>Items worth $400; Mick opens, then the player asks ask times his opening.</summary>
    private PawnShopInterface Haggle(float ask)
    {
        // The two items sum to $400, which the vanilla case keeps as the opening; the expected 460
        // is 15% above it.
        var shop = new PawnShopInterface { PawnShopNPC = _mick, ItemValues = { 300f, 100f } };
        shop.MakeInitialOffer();
        // The ask scales Mick's opening, so 1.13 asks 460 × 1.13 = 519.8, which the first case
        // expects to be paid in full.
        shop.AmountSelector.SetAmount(shop.LastShopOffer * ask);
        shop.SetPlayerResponse(PawnShopInterface.EPlayerResponse.CounterOffer);
        return shop;
    }

    [Theory]
    [InlineData(1.13f, 519.8f, 519.8f, 0f)] // within the accept bonus: accepted at the ask
    [InlineData(1.16f, 0f, 501.4f, 0f)] // the game's counter of 496.80 raised
    [InlineData(1.22f, 0f, 501.4f, 0f)] // the game's refusal turned into a counter
    [InlineData(1.5f, 0f, 460f, 0.14f)] // refused, and anger rises 30% less
    public void MickOpensHigherAndAnswersACounterBetter(float ask, float paid, float offer, float anger)
    {
        var shop = Haggle(ask);
        Assert.Equal(460f, shop.InitialShopOffer, 2);
        Assert.Equal(paid, shop.PaidAmount, 2);
        Assert.Equal(offer, shop.LastShopOffer, 2);
        Assert.Equal(anger, shop.Anger, 3);
    }

    [Fact]
    public void AZeroPayoutIsReplacedByMicksLastOffer()
    {
        // Asking zero leaves an accepted amount of zero, which the mod replaces with the 460
        // opening and logs.
        var shop = Haggle(0f);
        Assert.Equal(460f, shop.PaidAmount, 2);
        Assert.Contains("Mick's accepted amount was zero", Output.ToString());

        shop = Haggle(1.5f);
        shop.FinalizeDeal(0f);
        Assert.Equal(460f, shop.PaidAmount, 2);
    }

    [Fact]
    public void MickStaysVanillaWithHisSwitchOffOrNoRelationship()
    {
        Settings.MickBetterDeals.Value = false;
        var shop = Haggle(1.5f);
        Assert.Equal(400f, shop.InitialShopOffer);
        Assert.Equal(0.2f, shop.Anger, 3);

        Settings.MickBetterDeals.Value = true;
        _mick.RelationData.SetRelationship(0f);
        // With no relationship the opening stays at 400, so 1.13 asks 452; the game counters at
        // 426 and nothing is paid.
        shop = Haggle(1.13f);
        Assert.Equal(400f, shop.InitialShopOffer);
        Assert.Equal(426f, shop.LastShopOffer, 2);
        Assert.Equal(0f, shop.PaidAmount);
    }
}
