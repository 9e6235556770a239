/*
 * Registers the mod's MelonLoader preferences under one category and turns their values into the
 * rule objects the patches use. Create must run before any entry is read. It first asks
 * StackCurveConfig for a curve at its default path and uses the base and per-level numbers it
 * returns as defaults for two order-limit entries. The entry fields are public so patches can read
 * Value directly. DealerCashLimit, BuildOrderRules and BuildMickRules clamp or sanitize the stored
 * values before they are used.
 */
using MelonLoader;
using StreetTies.Core;

namespace StreetTies;

internal sealed class ModSettings
{
    /// <summary>
    /// Created in Create. Every entry below belongs to this category.
    /// </summary>
    private MelonPreferences_Category _category;

    public MelonPreferences_Entry<bool> Enabled;
    public MelonPreferences_Entry<bool> FixSupplierMeetings;
    public MelonPreferences_Entry<float> NeutralTrustFloor;
    public MelonPreferences_Entry<float> MeetingTrustMargin;
    public MelonPreferences_Entry<float> TrustPerCompletedOrder;
    public MelonPreferences_Entry<bool> ScaleOrderLimits;
    public MelonPreferences_Entry<float> TextOrderCashLimit;
    public MelonPreferences_Entry<int> BaseOrderLimit;
    public MelonPreferences_Entry<int> OrderLimitPerLevel;
    public MelonPreferences_Entry<int> MaxOrderLimit;
    public MelonPreferences_Entry<bool> ExtendPhoneShopUi;
    public MelonPreferences_Entry<bool> MickBetterDeals;
    public MelonPreferences_Entry<float> MickMaxOfferBonus;
    public MelonPreferences_Entry<float> MickMaxAcceptBonus;
    public MelonPreferences_Entry<float> MickMaxCounterBonus;
    public MelonPreferences_Entry<float> MickMaxAngerReduction;
    public MelonPreferences_Entry<bool> DebugLogging;

    public static ModSettings Create()
    {
        var settings = new ModSettings();

        // Whatever TryRead leaves in baseLimit and perLevel becomes the default of BaseOrderLimit
        // and OrderLimitPerLevel. Only the log line depends on the return value.
        if (StackCurveConfig.TryRead(StackCurveConfig.FindDefaultPath(), out var baseLimit, out var perLevel))
        {
            StreetTiesMod.Log(
                "Using Hellish Stacks curve: base " + baseLimit
                + ", +" + perLevel + " per level for new order-limit defaults.");
        }

        // The identifier "StreetTies" and each entry identifier below are the keys under which
        // saved values are found. Renaming them would leave earlier saved values unread.
        settings._category = MelonPreferences.CreateCategory("StreetTies", "Street Ties");

        settings.Enabled = settings._category.CreateEntry(
            "Enabled",
            true,
            "Enable Street Ties",
            "Turns all supplier relationship, dead-drop order-limit and Mick changes on or off.");

        settings.FixSupplierMeetings = settings._category.CreateEntry(
            "FixSupplierMeetings",
            true,
            "Unstick supplier meetings",
            "Suppliers at or above neutral trust who are still below their own meetup requirement are lifted to that requirement, so they can text you about meeting in person.");

        settings.NeutralTrustFloor = settings._category.CreateEntry(
            "NeutralTrustFloor",
            2.5f,
            "Neutral trust floor (0-5)",
            "Only suppliers with at least this much raw trust are unstuck. 2.5 is neutral. Values below 2.5 are treated as 2.5, because the game starts every dealer at 2.0 and a lower floor would make every dealer meet you at once.");

        settings.MeetingTrustMargin = settings._category.CreateEntry(
            "MeetingTrustMargin",
            0.25f,
            "Meeting trust cushion (0-2)",
            "Added above the supplier's meetup requirement when unsticking, so the gate is comfortably satisfied instead of sitting exactly on the line.");

        settings.TrustPerCompletedOrder = settings._category.CreateEntry(
            "TrustPerCompletedOrder",
            0.2f,
            "Trust per completed dead drop (0-5)",
            "Extra supplier trust added when a dead drop is completed. 0.20 is 4% of the relationship bar; set 0 to disable.");

        settings.ScaleOrderLimits = settings._category.CreateEntry(
            "ScaleOrderLimits",
            true,
            "Scale dead-drop item limits",
            "Raises the 10-item supplier order limit with player level and relationship.");

        settings.TextOrderCashLimit = settings._category.CreateEntry(
            "TextOrderCashLimit",
            10000f,
            "Dealer text order cash limit ($)",
            "The most money one dealer text order can total. This is the 'Order limit' value on the phone order screen. The item count has its own limit. 0 leaves the game's own value alone.");

        // The default comes from the curve lookup above rather than a literal, so a found curve
        // shapes the initial setting.
        settings.BaseOrderLimit = settings._category.CreateEntry(
            "BaseOrderLimit",
            baseLimit,
            "Base item limit",
            "The limit at level 1 or at zero relationship. Vanilla is 10; values below 10 are clamped.");

        // Takes the per-level default from the curve lookup in the same way.
        settings.OrderLimitPerLevel = settings._category.CreateEntry(
            "OrderLimitPerLevel",
            perLevel,
            "Added per player level",
            "The ceiling gains this many items for every player level. Defaults match Hellish Stacks' 10 base and +2 per level curve.");

        settings.MaxOrderLimit = settings._category.CreateEntry(
            "MaxOrderLimit",
            200,
            "Maximum item limit",
            "Hard ceiling for a dead-drop order. 10-999.");

        settings.ExtendPhoneShopUi = settings._category.CreateEntry(
            "ExtendPhoneShopUi",
            true,
            "Extend the phone order screen",
            "Lets the dead-drop order screen add more than 10 of an item and updates its item limit label. Disable this if another mod already replaces that screen.");

        settings.MickBetterDeals = settings._category.CreateEntry(
            "MickBetterDeals",
            true,
            "Mick likes you more",
            "Mick offers more for your items and accepts better counters as your relationship grows.");

        settings.MickMaxOfferBonus = settings._category.CreateEntry(
            "MickMaxOfferBonus",
            0.25f,
            "Mick: maximum offer bonus",
            "At 100% relationship Mick's opening offer is this much higher. 0.25 means +25%.");

        settings.MickMaxAcceptBonus = settings._category.CreateEntry(
            "MickMaxAcceptBonus",
            0.25f,
            "Mick: maximum counter accepted",
            "At 100% relationship Mick accepts a counter up to this much above his last offer. 0.25 means you can ask for 25% more.");

        settings.MickMaxCounterBonus = settings._category.CreateEntry(
            "MickMaxCounterBonus",
            0.15f,
            "Mick: better counter",
            "At 100% relationship Mick's own counter moves this much above his last offer.");

        settings.MickMaxAngerReduction = settings._category.CreateEntry(
            "MickMaxAngerReduction",
            0.5f,
            "Mick: anger reduction",
            "At 100% relationship positive anger changes are reduced by this fraction. 0.50 halves them.");

        settings.DebugLogging = settings._category.CreateEntry(
            "DebugLogging",
            false,
            "Verbose logging",
            "Log every supplier scan and every applied limit. Useful when checking a fresh install.");

        return settings;
    }

    public float DealerCashLimit()
    {
        // A missing entry counts as 0.
        var value = TextOrderCashLimit != null ? TextOrderCashLimit.Value : 0f;
        // NaN and negative values become 0. With 0, the phone-shop open patch never raises the
        // game's limit, so the game's own value stays in place.
        if (float.IsNaN(value) || value < 0f)
        {
            return 0f;
        }

        // Capped at one million. Example: 2,500,000 becomes 1,000,000, while 10,000 passes
        // unchanged.
        if (value > 1000000f)
        {
            return 1000000f;
        }

        return value;
    }

    /// <summary>
    /// Copies the three entry values into a new OrderLimitRules and returns the result of its
    /// Sanitize. The entries are read without null checks, so Create must have run first.
    /// </summary>
    public OrderLimitRules BuildOrderRules()
    {
        return new OrderLimitRules
        {
            BaseLimit = BaseOrderLimit.Value,
            PerLevel = OrderLimitPerLevel.Value,
            MaxLimit = MaxOrderLimit.Value,
        }.Sanitize();
    }

    /// <summary>
    /// Builds MickRules the same way, copying the four Mick entries and returning the result of
    /// Sanitize. Like BuildOrderRules, it relies on Create having run.
    /// </summary>
    public MickRules BuildMickRules()
    {
        return new MickRules
        {
            MaxOfferBonus = MickMaxOfferBonus.Value,
            MaxAcceptBonus = MickMaxAcceptBonus.Value,
            MaxCounterBonus = MickMaxCounterBonus.Value,
            MaxAngerReduction = MickMaxAngerReduction.Value,
        }.Sanitize();
    }

}
