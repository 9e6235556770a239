/*
 * Stand-in for the game's phone order screen, where the player orders a supplier's items for a
 * dead drop: at most 10 of an item and 10 items in all, costing no more than the cash order limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Il2CppScheduleOne.Messaging;
using Il2CppScheduleOne.Money;
using UnityEngine;
using UnityEngine.UI;

namespace Il2CppScheduleOne.UI.Phone;

public class PhoneShopInterface
{
    public const int MaxItems = 10;

    public class Listing
    {
        public string Name;
        public float Price;
        public int Quantity;
    }

    public List<Listing> Listings = new();
    public MSGConversation Conversation;
    public float OrderLimit;
    public bool IsOpen;
    public Text ItemLimitLabel = new();
    public Text OrderTotalLabel = new();

    public int GetCartItemCount() => Listings.Sum(listing => listing.Quantity);

    public float GetOrderTotal() => Listings.Sum(listing => listing.Price * listing.Quantity);

    public void Open(MSGConversation _conversation, float _orderLimit)
    {
        Conversation = _conversation;
        OrderLimit = _orderLimit;
        foreach (var listing in Listings)
        {
            listing.Quantity = 0;
        }

        IsOpen = true;
        CartChanged();
    }

    public void ChangeListingQuantity(Listing listing, int change)
    {
        listing.Quantity = Math.Clamp(listing.Quantity + change, 0, MaxItems);
        CartChanged();
    }

    public bool CanConfirmOrder()
    {
        var items = GetCartItemCount();
        return items >= 1 && items <= MaxItems && GetOrderTotal() <= OrderLimit;
    }

    public void CartChanged()
    {
        var items = GetCartItemCount();
        ItemLimitLabel.text = items + "/" + MaxItems;
        ItemLimitLabel.color = items > MaxItems ? Color.red : Color.white;
        UpdateOrderTotal();
    }

    public void UpdateOrderTotal()
    {
        OrderTotalLabel.text = MoneyManager.FormatAmount(GetOrderTotal()) + " of " + MoneyManager.FormatAmount(OrderLimit);
    }

    public void Close()
    {
        IsOpen = false;
    }
}
