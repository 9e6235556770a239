/*
 * Reads the stack-size curve of the Hellish Stacks mod from MelonLoader's preferences file, so
 * that the order-limit defaults follow it.
 */
using System.IO;
using Tomlet;

namespace StreetTies.Core;

public static class StackCurveConfig
{
    /// <summary>The curve's table in the preferences file, and its vanilla numbers.</summary>
    public const string TableName = "HellishStacks";
    public const int DefaultBase = 10;
    public const int DefaultPerLevel = 2;

    /// <summary>UserData/MelonPreferences.cfg under the game's folder, the working folder.</summary>
    public static string FindDefaultPath()
    {
        return Path.Combine(Directory.GetCurrentDirectory(), "UserData", "MelonPreferences.cfg");
    }

    /// <summary>
    /// True with BaseStackLimit and StackLimitPerLevel when the file, the table and both keys are
    /// there and readable; otherwise false with 10 and 2. Never throws.
    /// </summary>
    public static bool TryRead(string path, out int baseLimit, out int perLevel)
    {
        baseLimit = DefaultBase;
        perLevel = DefaultPerLevel;
        if (!File.Exists(path))
        {
            return false;
        }

        try
        {
            var table = TomlParser.ParseFile(path).GetSubTable(TableName);
            var readBase = table.GetInteger("BaseStackLimit");
            var readPerLevel = table.GetInteger("StackLimitPerLevel");
            baseLimit = readBase;
            perLevel = readPerLevel;
            return true;
        }
        catch
        {
            return false;
        }
    }
}
