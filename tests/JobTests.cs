using System.IO;
using System.Text.RegularExpressions;
using HarmonyLib;
using Xunit;

namespace TrollToll.Tests
{
    /// <summary>One test for each job of the plug-in.</summary>
    public class JobTests : PluginTest
    {
        [Fact]
        public void Job1_LoadBindsAndWritesEveryEntry_UsesFileValues_AndUnloadRemovesOnlyItsPatches()
        {
            string config = File.ReadAllText(ConfigPath);
            for (int section = 1; section <= 7; section++)
            {
                Assert.Matches($@"(?m)^\[{section} - ", config);
            }
            Assert.Equal(43, Regex.Matches(config, @"(?m)^\w+ = ").Count);
            Assert.Contains("# Master switch to enable or disable Troll-Toll.\n# Default value: true\nEnabled = true\n", config);

            string log = CaptureConsole(() => Configure("DetectionRadius = 12.5", "BossReliefBasePercent = 150", "IgnoredCreatures = Troll"));
            Assert.Contains("Troll-Toll v0.20.4 by BriviTro loaded successfully.", log);
            Assert.Equal(12.5f, TrollTollPlugin.DetectionRadius.Value);
            Assert.Equal(100f, TrollTollPlugin.BossReliefBasePercent.Value);
            Assert.Equal("Troll", CreatureManager.IgnoredCreatures.Value);

            var useStamina = AccessTools.Method(typeof(Player), nameof(Player.UseStamina));
            var haveStamina = AccessTools.Method(typeof(Player), nameof(Player.HaveStamina));
            var update = AccessTools.Method(typeof(Player), "Update");
            foreach (var method in new[] { useStamina, haveStamina, update })
            {
                Assert.Contains(TrollTollPlugin.PluginGUID, Harmony.GetPatchInfo(method).Owners);
            }

            var other = new Harmony("other.plugin");
            other.Patch(useStamina, postfix: new HarmonyMethod(typeof(JobTests), nameof(OtherPostfix)));
            try
            {
                UnityEngine.Object.Destroy(Plugin);
                Assert.Equal(new[] { "other.plugin" }, Harmony.GetPatchInfo(useStamina).Owners);
                Assert.Empty(Harmony.GetPatchInfo(haveStamina).Owners);
                Assert.Equal(10f, Pay());
            }
            finally
            {
                other.UnpatchAll("other.plugin");
            }
        }

        private static void OtherPostfix() { }

        [Fact]
        public void Job2_UseStaminaIsFreeOutOfCombatForTheLocalPlayerOnly()
        {
            Assert.Equal(0f, Pay());

            Assert.Equal(-5f, Pay(-5f));

            Player other = new UnityEngine.GameObject("Other").AddComponent<Player>();
            other.m_stamina = 100f;
            other.UseStamina(10f);
            Assert.Equal(90f, other.GetStamina());

            TrollTollPlugin.ModEnabled.Value = false;
            Assert.Equal(10f, Pay());
        }

        [Fact]
        public void Job3_HaveStaminaWithFullDiscountAndPartialRelief()
        {
            LocalPlayer.m_stamina = 0f;
            Assert.True(LocalPlayer.HaveStamina(20f));

            Creature("Greyling", 10f);
            Defeat("defeated_eikthyr");
            LocalPlayer.m_stamina = 15f;
            Assert.True(LocalPlayer.HaveStamina(20f));
            LocalPlayer.m_stamina = 14f;
            Assert.False(LocalPlayer.HaveStamina(20f));
            Assert.False(EnemyDetector.IsStaminaDiscountActive(LocalPlayer));
        }

        [Fact]
        public void Job4_AHostileInRangeCostsStamina()
        {
            Character greyling = Creature("Greyling", 20f);
            Assert.Equal(10f, Pay());
            Assert.False(EnemyDetector.IsStaminaDiscountActive(LocalPlayer));

            greyling.transform.position = new UnityEngine.Vector3(31f, 0f, 0f);
            Assert.Equal(0f, Pay());
            Assert.True(EnemyDetector.IsStaminaDiscountActive(LocalPlayer));
        }

        [Fact]
        public void Job5_PerBiomeSwitchAndRadius()
        {
            Configure("Swamp_Enabled = false", "Meadows_DetectionRadius = 10");
            Character greyling = Creature("Greyling", 20f);
            Assert.Equal(0f, Pay());

            LocalPlayer.m_currentBiome = Heightmap.Biome.BlackForest;
            Assert.Equal(10f, Pay());

            UnityEngine.Object.Destroy(greyling);
            LocalPlayer.m_currentBiome = Heightmap.Biome.Swamp;
            Assert.Equal(10f, Pay());
        }

        [Fact]
        public void Job6_CreatureListsAndQuickToggles()
        {
            Creature("Greyling", 10f);
            CreatureManager.IgnoredCreatures.Value = "Greyling";
            Assert.Equal(0f, Pay());

            CreatureManager.IgnoredCreatures.Value = "";
            Assert.Equal(10f, Pay());

            CreatureManager.IgnoreGreylings.Value = true;
            Assert.Equal(0f, Pay());
        }

        [Fact]
        public void Job7_BossReliefScalesTheCostInCombat()
        {
            Creature("Greyling", 10f);
            Defeat("defeated_eikthyr", "defeated_gdking", "defeated_bonemass");
            Assert.Equal(2.5f, Pay());
            Assert.Equal(
                "Biome: Meadows | Boss: Eikthyr (Defeated: True) | Relief: 75% | World Bosses Defeated: 3",
                BossReliefManager.GetStatusSummary(Heightmap.Biome.Meadows));

            TrollTollPlugin.BossReliefEnabled.Value = false;
            Assert.Equal(10f, Pay());
        }

        [Fact]
        public void Job8_BiomeEntryMessageShowsOncePerEntry()
        {
            TrollTollPlugin.ShowBiomeEntryMessage.Value = true;
            Defeat("defeated_eikthyr");
            LocalPlayer.Update();

            LocalPlayer.m_currentBiome = Heightmap.Biome.Swamp;
            string swamp = CaptureConsole(() => { LocalPlayer.Update(); LocalPlayer.Update(); });
            Assert.Equal(
                "[TopLeft] Biome: Swamp | Boss: Bonemass (Defeated: False) | Relief: 0% | World Bosses Defeated: 1\n",
                swamp.Replace("\r", ""));

            LocalPlayer.m_currentBiome = Heightmap.Biome.Meadows;
            Assert.Contains("[TopLeft] Biome: Meadows | Boss: Eikthyr (Defeated: True) | Relief: 25%", CaptureConsole(LocalPlayer.Update));

            TrollTollPlugin.ShowBiomeEntryMessage.Value = false;
            LocalPlayer.m_currentBiome = Heightmap.Biome.Swamp;
            Assert.Equal("", CaptureConsole(LocalPlayer.Update));
        }
    }
}
