/*
 * Stand-in for the game's pawn shop screen, where Mick buys the player's items. Mick opens with the
 * items' total value; a counter at or below his last offer is accepted, one up to a fifth above it
 * is met halfway, and a higher one is refused, which keeps his last offer and angers him.
 */
using System.Collections.Generic;
using System.Linq;
using Il2CppScheduleOne.NPCs;

namespace Il2CppScheduleOne.UI;

public class PawnShopInterface
{
    public enum EShopResponse
    {
        Accept,
        CounterOffer,
        RejectCounterOffer,
    }

    public enum EPlayerResponse
    {
        Accept,
        CounterOffer,
        CancelDeal,
        DoubleOrNothing,
    }

    public class AmountSelectorUI
    {
        public float SelectedAmount { get; private set; }

        public void SetAmount(float amount)
        {
            SelectedAmount = amount;
        }
    }

    public AmountSelectorUI AmountSelector = new();
    public NPC PawnShopNPC;
    public List<float> ItemValues = new();
    public float InitialShopOffer;
    public float LastShopOffer;
    public float Anger;
    public float PaidAmount;

    /// <summary>Mick looks at the items on the counter and names his opening offer.</summary>
    public void MakeInitialOffer()
    {
        InitialShopOffer = LastShopOffer = GetTotalValue();
        AmountSelector.SetAmount(LastShopOffer);
    }

    public float GetTotalValue() => ItemValues.Sum();

    public void SetPlayerResponse(EPlayerResponse response)
    {
        if (response == EPlayerResponse.Accept)
        {
            FinalizeDeal(LastShopOffer);
        }
        else if (response == EPlayerResponse.CounterOffer)
        {
            var ask = AmountSelector.SelectedAmount;
            if (ask <= LastShopOffer)
            {
                PlayShopResponse(EShopResponse.Accept, ask);
            }
            else if (ask <= LastShopOffer * 1.2f)
            {
                PlayShopResponse(EShopResponse.CounterOffer, (ask + LastShopOffer) / 2f);
            }
            else
            {
                PlayShopResponse(EShopResponse.RejectCounterOffer, LastShopOffer);
            }
        }
    }

    public void PlayShopResponse(EShopResponse response, float counter)
    {
        if (response == EShopResponse.Accept)
        {
            FinalizeDeal(counter);
        }
        else if (response == EShopResponse.CounterOffer)
        {
            LastShopOffer = counter;
            AmountSelector.SetAmount(counter);
        }
        else
        {
            AmountSelector.SetAmount(LastShopOffer);
            ChangeAnger(0.2f);
        }
    }

    public void ChangeAnger(float change)
    {
        Anger += change;
    }

    public void FinalizeDeal(float amount)
    {
        PaidAmount = amount;
    }
}
