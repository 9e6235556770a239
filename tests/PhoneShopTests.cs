/*
 * Checks the phone order screen for a supplier found by contact name. A listing's quantity may
 * pass the vanilla cap of 10 up to the scaled item limit, and the label turns red once the total
 * is over it. The cash limit is raised to the setting but never lowered, and an unknown contact or
 * the extension switch keeps the vanilla screen.
 */
using Xunit;
using UnityEngine;

namespace StreetTies.Tests;

public class PhoneShopTests : ModTest
{
    /// <summary>Level 11 and 50% relationship: an item limit of 20.</summary>
    public PhoneShopTests()
    {
        NewSupplier("Albert", 2.5f, requirement: 2f);
    }

    [Fact]
    public void ASupplierOrderGoesPast10UpToItsLimit()
    {
        var shop = OpenShop("Albert");
        var leaf = shop.Listings[0];
        shop.ChangeListingQuantity(leaf, 15);
        Assert.Equal(15, leaf.Quantity);
        Assert.Equal("15/20", shop.ItemLimitLabel.text);
        Assert.Equal(Color.white, shop.ItemLimitLabel.color);
        Assert.True(shop.CanConfirmOrder());

        shop.ChangeListingQuantity(leaf, 100);
        // Each listing is clamped to 20 on its own, so one seed on top of it makes a total of 21,
        // which blocks confirming.
        shop.ChangeListingQuantity(shop.Listings[1], 1);
        Assert.Equal(20, leaf.Quantity);
        Assert.Equal("21/20", shop.ItemLimitLabel.text);
        Assert.Equal(Color.red, shop.ItemLimitLabel.color);
        Assert.False(shop.CanConfirmOrder());

        // Taking 15 from the clamped 20 leaves 5, and the seed brings the total to 6.
        shop.ChangeListingQuantity(leaf, -15);
        Assert.Equal(5, leaf.Quantity);
        Assert.Equal("6/20", shop.ItemLimitLabel.text);
        Assert.Equal(Color.white, shop.ItemLimitLabel.color);
    }

    [Fact]
    public void TheScreenStaysVanillaForAnUnknownContactOrWithTheExtensionOff()
    {
        // Benji has no registered supplier, so the vanilla cap of 10 applies.
        var unknown = OpenShop("Benji");
        unknown.ChangeListingQuantity(unknown.Listings[0], 15);
        Assert.Equal(10, unknown.Listings[0].Quantity);
        Assert.Equal("10/10", unknown.ItemLimitLabel.text);

        Settings.ExtendPhoneShopUi.Value = false;
        var off = OpenShop("Albert");
        off.ChangeListingQuantity(off.Listings[0], 15);
        Assert.Equal(10, off.Listings[0].Quantity);
        Assert.Equal("10/10", off.ItemLimitLabel.text);
    }

    [Fact]
    public void TheCashLimitIsRaisedToTheSettingAndNeverLowered()
    {
        // The default setting of 10000 lifts a 5000 limit, while a larger 20000 limit is kept as
        // it is.
        Assert.Equal(10000f, OpenShop("Albert", 5000f).OrderLimit);
        Assert.Equal(20000f, OpenShop("Albert", 20000f).OrderLimit);

        Settings.TextOrderCashLimit.Value = 0f;
        var shop = OpenShop("Albert", 100f);
        // Fifteen leaves at $10 cost $150, which is over the unraised limit of 100, so the order
        // cannot be confirmed.
        shop.ChangeListingQuantity(shop.Listings[0], 15);
        Assert.Equal(100f, shop.OrderLimit);
        Assert.False(shop.CanConfirmOrder());
    }
}
