// Does the host's part: loads the plug-in as the mod loader does, builds a small world from the
// command line and spends stamina as the game would.
// Usage: <Biome> [Name:distance]... [defeated_key]...
using System;
using System.Collections.Generic;
using System.Globalization;
using TrollToll;
using UnityEngine;

const string Usage = "usage: example <Biome> [Name:distance]... [defeated_key]...";

if (args.Length == 0 || !Enum.TryParse(args[0], out Heightmap.Biome biome) || !Enum.IsDefined(biome))
{
    Console.Error.WriteLine(Usage);
    return 2;
}

var creatures = new List<(string Name, float Distance)>();
var defeatedKeys = new List<string>();
for (int i = 1; i < args.Length; i++)
{
    string[] parts = args[i].Split(':');
    if (parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float distance))
    {
        creatures.Add((parts[0], distance));
    }
    else if (parts.Length == 1 && args[i].StartsWith("defeated_"))
    {
        defeatedKeys.Add(args[i]);
    }
    else
    {
        Console.Error.WriteLine(Usage);
        return 2;
    }
}

// The mod loader makes the plug-in a component; its config is BepInEx/config/com.brivitro.trolltoll.cfg.
new GameObject("BepInEx_Manager").AddComponent<TrollTollPlugin>();

ZoneSystem.instance = new ZoneSystem();
foreach (string key in defeatedKeys)
{
    ZoneSystem.instance.SetGlobalKey(key);
}

Player player = new GameObject("Player").AddComponent<Player>();
player.m_stamina = 100f;
player.m_currentBiome = biome;
Player.m_localPlayer = player;

foreach (var (name, distance) in creatures)
{
    Character creature = new GameObject(name).AddComponent<Character>();
    creature.m_name = name;
    creature.m_baseAI = new BaseAI();
    creature.transform.position = new Vector3(distance, 0f, 0f);
}

player.Update();
Console.WriteLine($"HaveStamina(20): {player.HaveStamina(20f)}");
float before = player.GetStamina();
player.UseStamina(10f);
float after = player.GetStamina();
Console.WriteLine(FormattableString.Invariant($"Stamina: {before} -> {after} (paid {before - after} for UseStamina(10))"));
return 0;
