/*
 * Lets the config name creatures to ignore, creatures that always count as threats, and
 * per-creature detection radii, and answers those questions for a live Character. Three config
 * strings are split on commas or semicolons, normalized by CleanName to lowercase letters and
 * digits, and cached in case-insensitive collections. RefreshCache rebuilds these caches whenever
 * one of the strings changes. Each query builds a list of normalized candidate names for the
 * character and succeeds if any candidate is in the relevant collection. The quick boolean toggles
 * are read on every call and need no cache, and MaxCustomRadius lets the threat scan widen its
 * search so creatures with a larger custom radius are still reached.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using UnityEngine;

namespace TrollToll
{
    public static class CreatureManager
    {
        public static ConfigEntry<string> IgnoredCreatures;
        public static ConfigEntry<string> EnforcedThreatCreatures;
        public static ConfigEntry<string> CustomCreatureRadii;
        public static ConfigEntry<bool> BossesAlwaysThreat;

        // Quick Toggles
        public static ConfigEntry<bool> IgnoreBoars;
        public static ConfigEntry<bool> IgnoreNecks;
        public static ConfigEntry<bool> IgnoreGreylings;
        public static ConfigEntry<bool> IgnoreBats;
        public static ConfigEntry<bool> IgnoreSkeletons;

        // Cached parsed collections for performance
        private static readonly HashSet<string> _parsedIgnored = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> _parsedEnforced = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Holds the last radius parsed for each name; a later duplicate entry overwrites an
        /// earlier one.
        /// </summary>
        private static readonly Dictionary<string, float> _parsedCustomRadii = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Never below 30, because RefreshCache resets it to 30 and only raises it. The threat scan
        /// uses the larger of this value and the biome radius as its outer bound.
        /// </summary>
        public static float MaxCustomRadius { get; private set; } = 30f;

        public static void Initialize(ConfigFile config)
        {
            IgnoredCreatures = config.Bind(
                "6 - Creature Controls",
                "IgnoredCreatures",
                "Deer, Seagull, Crow",
                "Comma-separated list of creature names or prefabs that NEVER trigger threat or consume combat stamina (e.g. 'Greyling, Neck, Boar, Skeleton'). Matches display name or prefab name.");

            EnforcedThreatCreatures = config.Bind(
                "6 - Creature Controls",
                "EnforcedThreatCreatures",
                "Troll, Abomination, StoneGolem, Gjall, SeekerSoldier",
                "Comma-separated list of creature names or prefabs that ALWAYS trigger threat when within range, regardless of alert status (e.g. 'Troll, Abomination, Gjall').");

            CustomCreatureRadii = config.Bind(
                "6 - Creature Controls",
                "CustomCreatureRadii",
                "Troll:50, Abomination:40, Gjall:50",
                "Creature-specific threat detection radius in 'CreatureName:Distance' format (e.g. 'Troll:50, Greyling:10'). Overrides biome and global detection radius.");

            BossesAlwaysThreat = config.Bind(
                "6 - Creature Controls",
                "BossesAlwaysThreat",
                true,
                "If true, any active boss in detection range is always treated as an active threat.");

            IgnoreBoars = config.Bind("6 - Creature Controls", "IgnoreBoars", false, "Quick toggle: If true, wild Boars never trigger threat or interrupt free stamina.");
            IgnoreNecks = config.Bind("6 - Creature Controls", "IgnoreNecks", false, "Quick toggle: If true, Necks never trigger threat or interrupt free stamina.");
            IgnoreGreylings = config.Bind("6 - Creature Controls", "IgnoreGreylings", false, "Quick toggle: If true, Greylings never trigger threat or interrupt free stamina.");
            IgnoreBats = config.Bind("6 - Creature Controls", "IgnoreBats", false, "Quick toggle: If true, Bats never trigger threat or interrupt free stamina.");
            IgnoreSkeletons = config.Bind("6 - Creature Controls", "IgnoreSkeletons", false, "Quick toggle: If true, Skeletons never trigger threat or interrupt free stamina.");

            // Recalculate caches whenever configuration changes
            IgnoredCreatures.SettingChanged += (s, e) => RefreshCache();
            EnforcedThreatCreatures.SettingChanged += (s, e) => RefreshCache();
            CustomCreatureRadii.SettingChanged += (s, e) => RefreshCache();

            // Fills the caches once right after binding; the SettingChanged handlers above only
            // fire on later edits.
            RefreshCache();
        }

        /// <summary>
        /// Rebuilds all three caches from scratch. It reads the bound entries directly, so
        /// Initialize must have run first.
        /// </summary>
        public static void RefreshCache()
        {
            // Parse Ignored Creatures
            _parsedIgnored.Clear();
            if (!string.IsNullOrWhiteSpace(IgnoredCreatures.Value))
            {
                // Empty pieces between separators are dropped, and a piece that cleans to nothing,
                // such as ' - ', is skipped below.
                string[] parts = IgnoredCreatures.Value.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string p in parts)
                {
                    string cleaned = CleanName(p);
                    if (!string.IsNullOrEmpty(cleaned))
                    {
                        _parsedIgnored.Add(cleaned);
                    }
                }
            }

            // Parse Enforced Creatures
            _parsedEnforced.Clear();
            if (!string.IsNullOrWhiteSpace(EnforcedThreatCreatures.Value))
            {
                string[] parts = EnforcedThreatCreatures.Value.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string p in parts)
                {
                    string cleaned = CleanName(p);
                    if (!string.IsNullOrEmpty(cleaned))
                    {
                        _parsedEnforced.Add(cleaned);
                    }
                }
            }

            // Parse Custom Creature Radii
            _parsedCustomRadii.Clear();
            // Reset before parsing, so removing a large radius from the config lowers the scan
            // bound again.
            MaxCustomRadius = 30f;
            if (!string.IsNullOrWhiteSpace(CustomCreatureRadii.Value))
            {
                string[] parts = CustomCreatureRadii.Value.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string p in parts)
                {
                    // An entry must contain exactly one colon: 'Troll:50' yields the name troll
                    // with radius 50, while 'Troll' or 'Troll:5:0' is skipped.
                    string[] kv = p.Split(':');
                    if (kv.Length == 2)
                    {
                        string namePart = CleanName(kv[0]);
                        // Parsed with the invariant culture, so '12.5' reads as twelve and a half
                        // whatever the system locale; a non-numeric value skips the entry.
                        if (float.TryParse(kv[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float rad))
                        {
                            if (!string.IsNullOrEmpty(namePart))
                            {
                                _parsedCustomRadii[namePart] = rad;
                                if (rad > MaxCustomRadius)
                                {
                                    MaxCustomRadius = rad;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only letters and digits, lowercased, so 'Stone Golem' and 'stone_golem' both
        /// become stonegolem; null or empty input returns an empty string.
        /// </summary>
        public static string CleanName(string input)
        {
            if (string.IsNullOrEmpty(input)) return string.Empty;
            
            System.Text.StringBuilder sb = new System.Text.StringBuilder(input.Length);
            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];
                if (char.IsLetterOrDigit(c))
                {
                    sb.Append(char.ToLowerInvariant(c));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns normalized names in a fixed order: prefab, hover name, internal name, internal
        /// name without a leading enemy, then object name. The list can hold duplicates, and a null
        /// character gives an empty list.
        /// </summary>
        public static List<string> GetCandidateNames(Character character)
        {
            List<string> candidates = new List<string>(4);
            if (character == null) return candidates;

            // 1. Prefab Name
            if (character.gameObject != null)
            {
                string prefabName = Utils.GetPrefabName(character.gameObject);
                if (!string.IsNullOrEmpty(prefabName))
                {
                    candidates.Add(CleanName(prefabName));
                }
            }

            // 2. Localized / Hover Name
            try
            {
                // Errors from the hover-name lookup are swallowed so one failing creature does not
                // abort the scan; that name is simply left out.
                string hoverName = character.GetHoverName();
                if (!string.IsNullOrEmpty(hoverName))
                {
                    candidates.Add(CleanName(hoverName));
                }
            }
            catch { }

            // 3. Internal m_name
            if (!string.IsNullOrEmpty(character.m_name))
            {
                string cleanInternal = CleanName(character.m_name);
                candidates.Add(cleanInternal);
                // Also add without common prefixes
                if (cleanInternal.StartsWith("enemy"))
                {
                    // Strips the five letters of enemy, so an internal name such as $enemy_troll,
                    // cleaned to enemytroll, also yields troll.
                    candidates.Add(cleanInternal.Substring(5));
                }
            }

            // 4. GameObject Name
            if (character.gameObject != null)
            {
                // Spawned instances carry a (Clone) suffix in their object name, which is removed
                // before cleaning.
                string goName = character.gameObject.name.Replace("(Clone)", "");
                candidates.Add(CleanName(goName));
            }

            return candidates;
        }

        /// <summary>
        /// The quick toggles need a candidate equal to the exact word, such as boar, so a name that
        /// merely contains it does not match. The configured ignore list is checked after them.
        /// </summary>
        public static bool IsCreatureIgnored(Character character)
        {
            if (character == null) return false;

            List<string> candidates = GetCandidateNames(character);

            // Check Quick Toggles
            if (IgnoreBoars.Value && candidates.Contains("boar")) return true;
            if (IgnoreNecks.Value && candidates.Contains("neck")) return true;
            if (IgnoreGreylings.Value && candidates.Contains("greyling")) return true;
            if (IgnoreBats.Value && candidates.Contains("bat")) return true;
            if (IgnoreSkeletons.Value && candidates.Contains("skeleton")) return true;

            // Check Cached Ignored List
            for (int i = 0; i < candidates.Count; i++)
            {
                if (_parsedIgnored.Contains(candidates[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsCreatureEnforcedThreat(Character character)
        {
            if (character == null) return false;

            // With this toggle on, any character reporting IsBoss counts as a threat without
            // needing its name in the enforced list.
            if (BossesAlwaysThreat.Value && character.IsBoss())
            {
                return true;
            }

            List<string> candidates = GetCandidateNames(character);
            for (int i = 0; i < candidates.Count; i++)
            {
                if (_parsedEnforced.Contains(candidates[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the radius for the first candidate name found in the parsed radii, in
        /// GetCandidateNames order. Otherwise it returns the given default, which the threat scan
        /// passes as the biome radius.
        /// </summary>
        public static float GetCustomRadius(Character character, float defaultRadius)
        {
            if (character == null) return defaultRadius;

            List<string> candidates = GetCandidateNames(character);
            for (int i = 0; i < candidates.Count; i++)
            {
                if (_parsedCustomRadii.TryGetValue(candidates[i], out float customRadius))
                {
                    return customRadius;
                }
            }

            return defaultRadius;
        }
    }
}
