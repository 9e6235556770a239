/*
 * Stand-in for the game's world as the mod reads it: singletons, the load manager, levels, NPCs
 * with their relationship, suppliers with their meetup requirement and dead drops, text
 * conversations and money formatting.
 */
using System;

namespace Il2CppScheduleOne.DevUtilities
{
    /// <summary>The latest instance created is the one that Instance returns.</summary>
    public abstract class Singleton<T> where T : Singleton<T>
    {
        protected Singleton()
        {
            Instance = (T)this;
        }

        public static T Instance { get; private set; }
    }

    public abstract class NetworkSingleton<T> : Singleton<T> where T : NetworkSingleton<T>
    {
    }
}

namespace Il2CppScheduleOne.Persistence
{
    public class LoadManager : DevUtilities.Singleton<LoadManager>
    {
        public bool IsInGameScene;
    }
}

namespace Il2CppScheduleOne.Levelling
{
    public struct FullRank
    {
        public int Rank;
        public int Tier;
    }

    /// <summary>Rank counts from 0 and tier from 1 within it.</summary>
    public class LevelManager : DevUtilities.NetworkSingleton<LevelManager>
    {
        public const int TIERS_PER_RANK = 5;

        public int Rank;
        public int Tier = 1;

        public FullRank GetFullRank() => new() { Rank = Rank, Tier = Tier };
    }
}

namespace Il2CppScheduleOne.NPCs.Relation
{
    public class NPCRelationData
    {
        /// <summary>Raw trust, 0 to 5; the game starts dealers at 2.</summary>
        public float RelationDelta = 2f;

        public void SetRelationship(float newDelta)
        {
            RelationDelta = Math.Clamp(newDelta, 0f, 5f);
        }
    }
}

namespace Il2CppScheduleOne.NPCs
{
    public class NPC : UnityEngine.Object
    {
        public string FullName;
        public Relation.NPCRelationData RelationData = new();
    }
}

namespace Il2CppScheduleOne.Economy
{
    public class Supplier : NPCs.NPC
    {
        public string ID;

        /// <summary>Raw trust the supplier wants before he texts about meeting in person.</summary>
        public float MinRelationToMeet = 3f;

        /// <summary>Called by the game when the player collects this supplier's dead drop.</summary>
        public void DeaddropCollected()
        {
        }
    }
}

namespace Il2CppScheduleOne.Messaging
{
    public class MSGConversation
    {
        public string ContactName;
    }
}

namespace Il2CppScheduleOne.Money
{
    public static class MoneyManager
    {
        public static string FormatAmount(float amount) => "$" + amount.ToString("N0");
    }
}
