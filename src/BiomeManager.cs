/*
 * Holds a per-biome on/off switch and detection radius, both bound from config section 5, and
 * reduces any biome value, including combined flags, to one configured biome before looking it up.
 * Initialize has to run before the lookups mean anything; until then every biome reads as enabled
 * and every radius falls back to the global DetectionRadius. Boss relief and the threat checks all
 * pass through GetPrimaryBiome, so they agree on which biome a flag set counts as.
 */
using System.Collections.Generic;
using BepInEx.Configuration;

namespace TrollToll
{
    public static class BiomeManager
    {
        /// <summary>
        /// Keyed by single biome flags only; combined flags are reduced by GetPrimaryBiome before
        /// any lookup.
        /// </summary>
        private static readonly Dictionary<Heightmap.Biome, BiomeSetting> _biomeSettings = new Dictionary<Heightmap.Biome, BiomeSetting>();

        public class BiomeSetting
        {
            public ConfigEntry<bool> Enabled;
            public ConfigEntry<float> DetectionRadius;
        }

        public static void Initialize(ConfigFile config)
        {
            // Clearing first lets Initialize run again without leaving stale entries behind.
            _biomeSettings.Clear();

            RegisterBiome(config, Heightmap.Biome.Meadows, "Meadows", 30f);
            RegisterBiome(config, Heightmap.Biome.BlackForest, "BlackForest", 30f);
            RegisterBiome(config, Heightmap.Biome.Swamp, "Swamp", 30f);
            RegisterBiome(config, Heightmap.Biome.Mountain, "Mountain", 30f);
            RegisterBiome(config, Heightmap.Biome.Plains, "Plains", 30f);
            RegisterBiome(config, Heightmap.Biome.Mistlands, "Mistlands", 30f);
            RegisterBiome(config, Heightmap.Biome.Ashlands, "Ashlands", 30f);
            RegisterBiome(config, Heightmap.Biome.DeepNorth, "DeepNorth", 30f);
            RegisterBiome(config, Heightmap.Biome.Ocean, "Ocean", 30f);
        }

        private static void RegisterBiome(ConfigFile config, Heightmap.Biome biome, string displayName, float defaultRadius)
        {
            BiomeSetting setting = new BiomeSetting
            {
                Enabled = config.Bind("5 - Biome Controls", $"{displayName}_Enabled", true, $"Enable Troll-Toll stamina mechanics in the {displayName} biome."),
                DetectionRadius = config.Bind("5 - Biome Controls", $"{displayName}_DetectionRadius", defaultRadius, $"Threat detection radius in meters for the {displayName} biome. Set to -1 to use global DetectionRadius.")
            };

            // Indexer assignment, so registering a biome twice replaces its entry instead of
            // throwing.
            _biomeSettings[biome] = setting;
        }

        public static bool IsBiomeModEnabled(Heightmap.Biome biome)
        {
            biome = GetPrimaryBiome(biome);
            if (_biomeSettings.TryGetValue(biome, out var setting))
            {
                return setting.Enabled.Value;
            }
            return true; // Unknown biomes active by default
        }

        public static float GetBiomeDetectionRadius(Heightmap.Biome biome)
        {
            biome = GetPrimaryBiome(biome);
            if (_biomeSettings.TryGetValue(biome, out var setting))
            {
                float biomeRadius = setting.DetectionRadius.Value;
                // Any value of zero or below falls back to the global radius, not only the
                // documented -1.
                if (biomeRadius > 0f)
                {
                    return biomeRadius;
                }
            }
            return TrollTollPlugin.DetectionRadius.Value;
        }

        /// <summary>
        /// When the exact value is not a key, bits are tested in a fixed order from Ashlands down
        /// to Ocean and the first match wins. For example, Plains|Mountain returns Plains. A value
        /// with none of these bits returns None.
        /// </summary>
        public static Heightmap.Biome GetPrimaryBiome(Heightmap.Biome biome)
        {
            // Check for exact matches first
            if (_biomeSettings.ContainsKey(biome)) return biome;

            // Check for multi-biome flags containing predefined ones
            if ((biome & Heightmap.Biome.Ashlands) != 0) return Heightmap.Biome.Ashlands;
            if ((biome & Heightmap.Biome.Mistlands) != 0) return Heightmap.Biome.Mistlands;
            if ((biome & Heightmap.Biome.DeepNorth) != 0) return Heightmap.Biome.DeepNorth;
            if ((biome & Heightmap.Biome.Plains) != 0) return Heightmap.Biome.Plains;
            if ((biome & Heightmap.Biome.Mountain) != 0) return Heightmap.Biome.Mountain;
            if ((biome & Heightmap.Biome.Swamp) != 0) return Heightmap.Biome.Swamp;
            if ((biome & Heightmap.Biome.BlackForest) != 0) return Heightmap.Biome.BlackForest;
            if ((biome & Heightmap.Biome.Meadows) != 0) return Heightmap.Biome.Meadows;
            if ((biome & Heightmap.Biome.Ocean) != 0) return Heightmap.Biome.Ocean;

            // None has no settings entry, so callers treat it as enabled and give it the global
            // radius.
            return Heightmap.Biome.None;
        }
    }
}
