/*
 * Stand-in for MelonLoader, the host that loads the mod: the mod base class with the hooks the mod
 * overrides, the MelonInfo registration attribute, a console logger and preferences kept in memory.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace MelonLoader;

public abstract class MelonMod
{
    public virtual void OnInitializeMelon()
    {
    }

    public virtual void OnUpdate()
    {
    }
}

[AttributeUsage(AttributeTargets.Assembly)]
public sealed class MelonInfoAttribute : Attribute
{
    public MelonInfoAttribute(Type type, string name, string version, string author)
    {
        Name = name;
    }

    public string Name { get; }
}

/// <summary>Writes one console line, prefixed with the name of the calling mod.</summary>
public static class MelonLogger
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Msg(string text) => Write(Assembly.GetCallingAssembly(), text);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Warning(string text) => Write(Assembly.GetCallingAssembly(), "[Warning] " + text);

    private static void Write(Assembly caller, string text)
    {
        var name = caller.GetCustomAttribute<MelonInfoAttribute>()?.Name ?? caller.GetName().Name;
        Console.WriteLine("[" + name + "] " + text);
    }
}

public static class MelonPreferences
{
    public static MelonPreferences_Category CreateCategory(string identifier, string display_name)
    {
        return new MelonPreferences_Category();
    }
}

public sealed class MelonPreferences_Category
{
    public MelonPreferences_Entry<T> CreateEntry<T>(
        string identifier, T default_value, string display_name, string description)
    {
        return new MelonPreferences_Entry<T> { Value = default_value };
    }
}

public sealed class MelonPreferences_Entry<T>
{
    public T Value;
}
