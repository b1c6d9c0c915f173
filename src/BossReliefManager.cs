/*
 * Works out the fraction, from 0 to 1, by which stamina costs are cut in a biome once its boss's
 * world key is set. A fixed table links seven biomes to a boss name, a global key and a tier. A
 * lookup built once from that table finds a biome's boss after GetPrimaryBiome has reduced the
 * flags. Relief starts at the base percent, grows by the per-boss percent for each other
 * qualifying defeated boss, is clamped to the cap and is divided by 100. Ocean has its own rule
 * based on the world-wide defeat count, and every defeat check reports false while ZoneSystem is
 * absent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TrollToll
{
    public class BossInfo
    {
        public Heightmap.Biome Biome { get; }
        public string BossName { get; }
        public string GlobalKey { get; }
        /// <summary>
        /// Ordering used by ProgressionTier mode: only bosses with a strictly higher tier add
        /// relief.
        /// </summary>
        public int Tier { get; }

        public BossInfo(Heightmap.Biome biome, string bossName, string globalKey, int tier)
        {
            Biome = biome;
            BossName = bossName;
            GlobalKey = globalKey;
            Tier = tier;
        }
    }

    public static class BossReliefManager
    {
        public static readonly List<BossInfo> Bosses = new List<BossInfo>
        {
            new BossInfo(Heightmap.Biome.Meadows, "Eikthyr", "defeated_eikthyr", 1),
            new BossInfo(Heightmap.Biome.BlackForest, "The Elder", "defeated_gdking", 2),
            new BossInfo(Heightmap.Biome.Swamp, "Bonemass", "defeated_bonemass", 3),
            new BossInfo(Heightmap.Biome.Mountain, "Moder", "defeated_dragon", 4),
            new BossInfo(Heightmap.Biome.Plains, "Yagluth", "defeated_goblinking", 5),
            new BossInfo(Heightmap.Biome.Mistlands, "The Queen", "defeated_queen", 6),
            new BossInfo(Heightmap.Biome.Ashlands, "Fader", "defeated_fader", 7)
        };

        /// <summary>
        /// Built once in the static constructor, so entries added to Bosses later are counted by
        /// the loops but never returned by GetBossForBiome.
        /// </summary>
        private static readonly Dictionary<Heightmap.Biome, BossInfo> _biomeBossLookup;

        static BossReliefManager()
        {
            _biomeBossLookup = new Dictionary<Heightmap.Biome, BossInfo>();
            foreach (var boss in Bosses)
            {
                _biomeBossLookup[boss.Biome] = boss;
            }
        }

        public static BossInfo GetBossForBiome(Heightmap.Biome biome)
        {
            biome = BiomeManager.GetPrimaryBiome(biome);
            if (_biomeBossLookup.TryGetValue(biome, out var bossInfo))
            {
                return bossInfo;
            }
            return null;
        }

        public static bool IsBossDefeated(string globalKey)
        {
            // A missing ZoneSystem counts every boss as not defeated, so all relief reads 0.
            if (string.IsNullOrEmpty(globalKey) || ZoneSystem.instance == null) return false;
            return ZoneSystem.instance.GetGlobalKey(globalKey);
        }

        public static int GetTotalDefeatedBossCount()
        {
            int count = 0;
            for (int i = 0; i < Bosses.Count; i++)
            {
                if (IsBossDefeated(Bosses[i].GlobalKey))
                {
                    count++;
                }
            }
            return count;
        }

        public static float GetReliefFraction(Heightmap.Biome biome)
        {
            if (!TrollTollPlugin.BossReliefEnabled.Value) return 0f;

            biome = BiomeManager.GetPrimaryBiome(biome);

            // Special rule for Ocean
            if (biome == Heightmap.Biome.Ocean)
            {
                if (!TrollTollPlugin.OceanBossRelief.Value) return 0f;

                int totalDefeatedGlobal = GetTotalDefeatedBossCount();
                // Ocean needs at least one defeat anywhere. With 3 defeats and 25/25/100 settings
                // it gets 25 + 2*25 = 75%, returned as 0.75.
                if (totalDefeatedGlobal <= 0) return 0f;

                float basePct = TrollTollPlugin.BossReliefBasePercent.Value;
                float addPct = TrollTollPlugin.BossReliefPerAdditionalBossPercent.Value;
                float capPct = TrollTollPlugin.BossReliefCapPercent.Value;

                float oceanRelief = basePct + ((totalDefeatedGlobal - 1) * addPct);
                return Mathf.Clamp(oceanRelief, 0f, capPct) / 100f;
            }

            BossInfo boss = GetBossForBiome(biome);
            if (boss == null)
            {
                return 0f; // Biome has no defined boss
            }

            // Check if the boss for this biome is defeated
            if (!IsBossDefeated(boss.GlobalKey))
            {
                return 0f;
            }

            // Calculate relief
            float basePercent = TrollTollPlugin.BossReliefBasePercent.Value;
            float perAdditional = TrollTollPlugin.BossReliefPerAdditionalBossPercent.Value;
            float cap = TrollTollPlugin.BossReliefCapPercent.Value;
            string mode = TrollTollPlugin.BossReliefCalculationMode.Value;

            int additionalBossesDefeated = 0;

            // Exact, case-sensitive match; any other string, including a mistyped one, uses the
            // tier rule.
            if (mode == "AllDefeatedBosses")
            {
                // Count bosses defeated anywhere in the world except this biome's boss
                for (int i = 0; i < Bosses.Count; i++)
                {
                    if (Bosses[i] != boss && IsBossDefeated(Bosses[i].GlobalKey))
                    {
                        additionalBossesDefeated++;
                    }
                }
            }
            else
            {
                // Default: ProgressionTier (higher tier bosses grant extra relief)
                for (int i = 0; i < Bosses.Count; i++)
                {
                    if (Bosses[i].Tier > boss.Tier && IsBossDefeated(Bosses[i].GlobalKey))
                    {
                        additionalBossesDefeated++;
                    }
                }
            }

            // Example with a base of 25, 25 per boss and a cap of 100: Meadows with Eikthyr, The
            // Elder and Bonemass defeated counts 2 higher-tier bosses in ProgressionTier mode.
            // That gives 25 + 2*25 = 75%, returned as 0.75.
            float totalRelief = basePercent + (additionalBossesDefeated * perAdditional);
            float clampedRelief = Mathf.Clamp(totalRelief, 0f, cap);
            return clampedRelief / 100f;
        }

        /// <summary>
        /// Builds the one-line text shown when the player enters a biome. Relief is printed rounded
        /// to a whole percent, and the boss part is left out for biomes without a boss, such as
        /// Ocean or DeepNorth.
        /// </summary>
        public static string GetStatusSummary(Heightmap.Biome biome)
        {
            biome = BiomeManager.GetPrimaryBiome(biome);
            BossInfo boss = GetBossForBiome(biome);
            float reliefPct = GetReliefFraction(biome) * 100f;

            int totalBosses = GetTotalDefeatedBossCount();

            if (boss == null)
            {
                return $"Biome: {biome} | Relief: {reliefPct:0}% | World Bosses Defeated: {totalBosses}";
            }

            bool isBossDefeated = IsBossDefeated(boss.GlobalKey);
            return $"Biome: {biome} | Boss: {boss.BossName} (Defeated: {isBossDefeated}) | Relief: {reliefPct:0}% | World Bosses Defeated: {totalBosses}";
        }
    }
}
