// Stand-in for the game's own classes that the plug-in reads: biomes, characters, the player with
// its stamina, creature AI, world keys, random events and the HUD message. It keeps plain state
// that the host sets in fields; there is no simulation, combat or rendering.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Heightmap
{
    [Flags]
    public enum Biome
    {
        None = 0,
        Meadows = 1 << 0,
        BlackForest = 1 << 1,
        Swamp = 1 << 2,
        Mountain = 1 << 3,
        Plains = 1 << 4,
        Mistlands = 1 << 5,
        Ashlands = 1 << 6,
        DeepNorth = 1 << 7,
        Ocean = 1 << 8
    }
}

public class Character : MonoBehaviour
{
    public enum Faction
    {
        Players,
        PeacefulWildlife,
        Monsters
    }

    private static readonly List<Character> s_characters = new List<Character>();

    public string m_name = "";
    public Faction m_faction = Faction.Monsters;
    public bool m_boss;
    public bool m_dead;
    public bool m_tamed;
    public BaseAI m_baseAI;

    /// <summary>Every character made and not yet destroyed.</summary>
    public static List<Character> GetAllCharacters() => s_characters;

    protected virtual void Awake() => s_characters.Add(this);

    protected virtual void OnDestroy() => s_characters.Remove(this);

    public bool IsDead() => m_dead;

    public bool IsPlayer() => this is Player;

    public bool IsBoss() => m_boss;

    public bool IsTamed() => m_tamed;

    /// <summary>The stand-in has no localisation, so the hover name is the internal name.</summary>
    public string GetHoverName() => m_name;

    public BaseAI GetBaseAI() => m_baseAI;
}

public class Player : Character
{
    public static Player m_localPlayer;

    public float m_stamina;
    public bool m_swimming;
    public bool m_encumbered;
    public bool m_pvp;
    public Heightmap.Biome m_currentBiome;

    public Player()
    {
        m_faction = Faction.Players;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UseStamina(float v)
    {
        m_stamina = Mathf.Max(0f, m_stamina - v);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool HaveStamina(float amount = 0f)
    {
        return m_stamina >= amount;
    }

    /// <summary>Called by the host once a frame.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
    }

    public float GetStamina() => m_stamina;

    public bool IsSwimming() => m_swimming;

    public bool IsEncumbered() => m_encumbered;

    public Heightmap.Biome GetCurrentBiome() => m_currentBiome;

    public bool IsPVPEnabled() => m_pvp;

    /// <summary>Writes the message to the console as the HUD would show it.</summary>
    public void Message(MessageHud.MessageType type, string msg)
    {
        Console.WriteLine($"[{type}] {msg}");
    }
}

public class MessageHud
{
    public enum MessageType
    {
        TopLeft
    }
}

public class BaseAI
{
    public bool m_alerted;
    public bool m_haveTarget;

    public bool IsAlerted() => m_alerted;

    public bool HaveTarget() => m_haveTarget;

    /// <summary>Hostile when the factions differ, neither is peaceful wildlife and neither is tamed.</summary>
    public static bool IsEnemy(Character a, Character b)
    {
        return a.m_faction != b.m_faction
            && a.m_faction != Character.Faction.PeacefulWildlife
            && b.m_faction != Character.Faction.PeacefulWildlife
            && !a.IsTamed() && !b.IsTamed();
    }
}

public class ZoneSystem
{
    public static ZoneSystem instance;

    private readonly HashSet<string> _globalKeys = new HashSet<string>();

    public bool GetGlobalKey(string name) => _globalKeys.Contains(name);

    /// <summary>Set when a boss falls.</summary>
    public void SetGlobalKey(string name) => _globalKeys.Add(name);
}

public static class RandEventSystem
{
    /// <summary>The running event's name, or null when none runs.</summary>
    public static string m_activeEvent;

    public static bool HaveActiveEvent() => m_activeEvent != null;
}

public static class Utils
{
    public static string GetPrefabName(GameObject gameObject) => gameObject.name.Replace("(Clone)", "");
}
