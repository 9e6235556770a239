/*
 * The class MelonLoader creates. OnInitializeMelon registers the preferences and builds the rule
 * objects from them; OnUpdate hands each frame to the supplier scan. The static members are the
 * shared state and logging that every patch uses.
 */
using System;
using System.Collections.Generic;
using MelonLoader;
using StreetTies;
using StreetTies.Core;

[assembly: MelonInfo(typeof(StreetTiesMod), "Street Ties", "1.0.0", "Street Ties")]

namespace StreetTies;

public sealed class StreetTiesMod : MelonMod
{
    private static readonly HashSet<string> Warned = new();
    private static readonly HashSet<string> MickLogged = new();

    internal static ModSettings Settings { get; private set; }
    internal static MickRules MickPolicy { get; private set; }
    internal static OrderLimitRules OrderRules { get; private set; }

    /// <summary>The master switch; false until OnInitializeMelon has created the settings.</summary>
    internal static bool IsEnabled => Settings != null && Settings.Enabled.Value;

    public override void OnInitializeMelon()
    {
        Settings = ModSettings.Create();
        MickPolicy = Settings.BuildMickRules();
        OrderRules = Settings.BuildOrderRules();
        Log("Loaded (enabled: " + IsEnabled + "); item limit " + OrderRules.BaseLimit
            + " +" + OrderRules.PerLevel + " per level, at most " + OrderRules.MaxLimit + ".");
    }

    public override void OnUpdate()
    {
        SupplierRuntime.OnUpdate();
    }

    internal static void Log(string message)
    {
        MelonLogger.Msg(message);
    }

    /// <summary>One warning per context, naming the exception.</summary>
    internal static void WarnOnce(string context, Exception ex)
    {
        if (Warned.Add(context))
        {
            MelonLogger.Warning(context + " failed: " + ex.GetType().Name + ": " + ex.Message);
        }
    }

    /// <summary>One line per key for the whole session.</summary>
    internal static void LogMickOnce(string key, string message)
    {
        if (MickLogged.Add(key))
        {
            Log(message);
        }
    }
}
