/*
 * Entry point loaded by BepInEx. On Awake it binds the general, detection, restriction,
 * performance and boss-relief settings into static ConfigEntry fields, and lets BiomeManager and
 * CreatureManager bind their own sections. It then applies the Harmony patches in this assembly.
 * The rest of the mod reads these static fields directly, so they stay null until Awake has run,
 * and OnDestroy removes the patches again.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;

namespace TrollToll
{
    /// <summary>
    /// The identifier, name and version given to BepInEx come from the constants below.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class TrollTollPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Also used as the Harmony instance id, so UnpatchSelf removes only the patches made under
        /// it.
        /// </summary>
        public const string PluginGUID = "com.brivitro.trolltoll";
        public const string PluginName = "Troll-Toll";
        public const string PluginVersion = "0.20.4";
        public const string PluginAuthor = "BriviTro";

        // Core configuration properties
        public static ConfigEntry<bool> ModEnabled;
        /// <summary>
        /// Fallback radius in meters, used by BiomeManager when a biome's own radius is zero or
        /// below.
        /// </summary>
        public static ConfigEntry<float> DetectionRadius;
        public static ConfigEntry<bool> IncludePassiveCreatures;
        public static ConfigEntry<bool> RequireAlertedOnly;
        public static ConfigEntry<bool> EnforceDuringRaids;
        public static ConfigEntry<bool> EnableInPVP;
        public static ConfigEntry<bool> AllowSwimmingStaminaDiscount;
        public static ConfigEntry<bool> AllowEncumberedStaminaDiscount;
        /// <summary>
        /// Seconds a threat scan result is reused, as long as the player has moved less than 3
        /// meters since the last scan.
        /// </summary>
        public static ConfigEntry<float> UpdateInterval;

        // Boss Relief Controls
        public static ConfigEntry<bool> BossReliefEnabled;
        public static ConfigEntry<float> BossReliefBasePercent;
        public static ConfigEntry<float> BossReliefPerAdditionalBossPercent;
        public static ConfigEntry<float> BossReliefCapPercent;
        /// <summary>
        /// Free text; only the exact value AllDefeatedBosses changes the rule, and anything else
        /// behaves as ProgressionTier.
        /// </summary>
        public static ConfigEntry<string> BossReliefCalculationMode;
        public static ConfigEntry<bool> OceanBossRelief;
        public static ConfigEntry<bool> ShowBiomeEntryMessage;

        /// <summary>
        /// Kept so OnDestroy can undo the patches made in Awake.
        /// </summary>
        private Harmony _harmony;

        /// <summary>
        /// Every static entry must be bound here before any patched method reads it, which is why
        /// patching is left to the end.
        /// </summary>
        private void Awake()
        {
            // General Settings
            ModEnabled = Config.Bind(
                "1 - General",
                "Enabled",
                true,
                "Master switch to enable or disable Troll-Toll.");

            // Defaults to 30, the same as each biome's default radius, so the per-biome and global
            // values agree out of the box.
            DetectionRadius = Config.Bind(
                "1 - General",
                "DetectionRadius",
                30f,
                "Default distance in meters to search for nearby threats. Inside this radius, stamina costs apply normally unless reduced by Boss Relief.");

            // Detection Criteria
            IncludePassiveCreatures = Config.Bind(
                "2 - Detection",
                "IncludePassiveCreatures",
                false,
                "If true, peaceful wildlife (like deer and birds) also triggers normal stamina usage.");

            // Only consulted for characters that BaseAI.IsEnemy reports as hostile; alerted,
            // untamed non-hostile creatures count as threats regardless.
            RequireAlertedOnly = Config.Bind(
                "2 - Detection",
                "RequireAlertedOnly",
                false,
                "If true, nearby enemies only trigger stamina consumption once they are actively alerted (spotted you) or targeting someone.");

            // Checked before any creature scan, so an active random event counts as a threat
            // everywhere.
            EnforceDuringRaids = Config.Bind(
                "2 - Detection",
                "EnforceDuringRaids",
                true,
                "If true, stamina is always consumed normally whenever a base raid / random event is in progress.");

            // Both players must have PvP on, and the other player must be within the biome radius
            // rather than a creature's custom radius.
            EnableInPVP = Config.Bind(
                "2 - Detection",
                "EnableInPVP",
                true,
                "If true, other players with PvP enabled in range will trigger normal stamina costs.");

            // Restrictions & Balance
            AllowSwimmingStaminaDiscount = Config.Bind(
                "3 - Restrictions",
                "AllowSwimmingStaminaDiscount",
                false,
                "If true, swimming out of combat will consume zero stamina. Keep false for vanilla ocean balance.");

            // When false, an encumbered local player gets no discount at all: neither the free
            // out-of-combat stamina nor boss relief.
            AllowEncumberedStaminaDiscount = Config.Bind(
                "3 - Restrictions",
                "AllowEncumberedStaminaDiscount",
                false,
                "If true, walking while encumbered out of combat will consume zero stamina.");

            // Performance
            UpdateInterval = Config.Bind(
                "4 - Performance",
                "UpdateInterval",
                0.2f,
                "How often (in seconds) the mod scans for nearby creatures. Caching scans prevents frame rate drops.");

            // Initialize biome controls
            BiomeManager.Initialize(Config);

            // Initialize creature controls
            CreatureManager.Initialize(Config);

            // Boss Relief Controls
            BossReliefEnabled = Config.Bind(
                "7 - Boss Relief System",
                "BossReliefEnabled",
                true,
                "Defeating the boss of a biome grants permanent stamina cost relief in that biome, scaling stronger as additional bosses are defeated.");

            // The range attributes make BepInEx keep the three percentages within 0 to 100; they
            // are divided by 100 only in the final relief step.
            BossReliefBasePercent = Config.Bind(
                "7 - Boss Relief System",
                "BossReliefBasePercent",
                25f,
                new ConfigDescription(
                    "Base stamina relief percentage (stamina cost discount) granted in a biome immediately upon defeating its boss. (Recommended: 25% - 75%).",
                    new AcceptableValueRange<float>(0f, 100f)));

            BossReliefPerAdditionalBossPercent = Config.Bind(
                "7 - Boss Relief System",
                "BossReliefPerAdditionalBossPercent",
                25f,
                new ConfigDescription(
                    "Additional stamina relief percentage granted in a conquered biome for each additional boss defeated beyond that biome. E.g. at 25% base + 25% per additional, 4 bosses total grants 100% relief in Meadows.",
                    new AcceptableValueRange<float>(0f, 100f)));

            // Applies to both the biome and the Ocean formulas; a cap below the base percent cuts
            // relief down to the cap.
            BossReliefCapPercent = Config.Bind(
                "7 - Boss Relief System",
                "BossReliefCapPercent",
                100f,
                new ConfigDescription(
                    "Maximum stamina relief percentage attainable in any biome (100% = zero stamina consumed even during combat).",
                    new AcceptableValueRange<float>(0f, 100f)));

            BossReliefCalculationMode = Config.Bind(
                "7 - Boss Relief System",
                "BossReliefCalculationMode",
                "ProgressionTier",
                "ProgressionTier: Only bosses defeated in higher-tier biomes grant additional relief (e.g. Elder/Bonemass/Moder increase Meadows relief). AllDefeatedBosses: Any other defeated boss in the world grants additional relief.");

            // When true, Ocean relief depends on the count of all defeated bosses, because no boss
            // is tied to Ocean.
            OceanBossRelief = Config.Bind(
                "7 - Boss Relief System",
                "OceanBossRelief",
                true,
                "If true, Ocean biome receives stamina relief scaling with total world bosses defeated.");

            ShowBiomeEntryMessage = Config.Bind(
                "7 - Boss Relief System",
                "ShowBiomeEntryMessage",
                false,
                "If true, displays a brief top-left notification showing your current biome's Boss Relief stamina discount upon entering a new biome.");

            // Apply Harmony patches
            _harmony = new Harmony(PluginGUID);
            // Runs last so every config entry above exists before a patched Player method can read
            // one.
            _harmony.PatchAll();

            Logger.LogInfo($"Troll-Toll v{PluginVersion} by BriviTro loaded successfully.");
        }

        private void OnDestroy()
        {
            // Null-conditional in case Awake did not reach the point where the Harmony instance is
            // created.
            _harmony?.UnpatchSelf();
        }
    }
}
