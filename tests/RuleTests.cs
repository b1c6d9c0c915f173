using System.Threading;
using UnityEngine;
using Xunit;

namespace TrollToll.Tests
{
    /// <summary>The rules that the jobs rest on, each case a different path.</summary>
    public class RuleTests : PluginTest
    {
        [Fact]
        public void ThreatScan_ARunningEventCountsOnlyUnderEnforceDuringRaids()
        {
            RandEventSystem.m_activeEvent = "army_eikthyr";
            Assert.Equal(10f, Pay());

            TrollTollPlugin.EnforceDuringRaids.Value = false;
            Assert.Equal(0f, Pay());
        }

        [Fact]
        public void ThreatScan_PvpPlayersCountInsideTheBiomeRadiusWhenBothHavePvpOn()
        {
            Player other = new GameObject("Other").AddComponent<Player>();
            other.transform.position = new Vector3(20f, 0f, 0f);
            other.m_pvp = true;
            Assert.Equal(0f, Pay());

            LocalPlayer.m_pvp = true;
            Assert.Equal(10f, Pay());

            other.transform.position = new Vector3(40f, 0f, 0f);
            Assert.Equal(0f, Pay());

            other.transform.position = new Vector3(20f, 0f, 0f);
            TrollTollPlugin.EnableInPVP.Value = false;
            Assert.Equal(0f, Pay());
        }

        [Fact]
        public void ThreatScan_IgnoredOutranksEnforced_AndCustomRadiiWidenOrNarrow()
        {
            Character troll = Creature("Troll", 45f, Character.Faction.PeacefulWildlife);
            Assert.Equal(10f, Pay());

            CreatureManager.IgnoredCreatures.Value = "Troll";
            Assert.Equal(0f, Pay());

            Object.Destroy(troll);
            Creature("Greyling", 20f);
            CreatureManager.CustomCreatureRadii.Value = "Greyling:10";
            Assert.Equal(0f, Pay());
        }

        [Fact]
        public void ThreatScan_BossesAlwaysThreat()
        {
            Character boss = Creature("Eikthyr", 20f, Character.Faction.PeacefulWildlife);
            boss.m_boss = true;
            Assert.Equal(10f, Pay());

            CreatureManager.BossesAlwaysThreat.Value = false;
            Assert.Equal(0f, Pay());
        }

        [Fact]
        public void ThreatScan_PassiveCreaturesCountOnlyUnderIncludePassiveCreatures_TamedToo()
        {
            Character deer = Creature("Stag", 10f, Character.Faction.PeacefulWildlife);
            deer.m_tamed = true;
            deer.m_baseAI.m_alerted = true;
            Assert.Equal(0f, Pay());

            TrollTollPlugin.IncludePassiveCreatures.Value = true;
            Assert.Equal(10f, Pay());
        }

        [Fact]
        public void ThreatScan_RequireAlertedOnlySkipsUnalertedEnemies()
        {
            Character greyling = Creature("Greyling", 10f);
            TrollTollPlugin.RequireAlertedOnly.Value = true;
            Assert.Equal(0f, Pay());

            greyling.m_baseAI.m_haveTarget = true;
            Assert.Equal(10f, Pay());

            greyling.m_baseAI.m_haveTarget = false;
            greyling.m_baseAI.m_alerted = true;
            Assert.Equal(10f, Pay());
        }

        [Fact]
        public void ThreatScan_AlertedUntamedWildlifeCounts_DeadCharactersNever()
        {
            Character boar = Creature("Boar", 10f, Character.Faction.PeacefulWildlife);
            Assert.Equal(0f, Pay());

            boar.m_baseAI.m_alerted = true;
            Assert.Equal(10f, Pay());

            boar.m_dead = true;
            Creature("Troll", 10f).m_dead = true;
            Assert.Equal(0f, Pay());
        }

        [Fact]
        public void ThreatScan_SwimmingAndEncumberedGetNoDiscountUnlessAllowed()
        {
            Defeat("defeated_eikthyr");
            LocalPlayer.m_swimming = true;
            Assert.Equal(10f, Pay());
            TrollTollPlugin.AllowSwimmingStaminaDiscount.Value = true;
            Assert.Equal(0f, Pay());

            LocalPlayer.m_encumbered = true;
            Creature("Greyling", 10f);
            Assert.Equal(10f, Pay());
            TrollTollPlugin.AllowEncumberedStaminaDiscount.Value = true;
            Assert.Equal(7.5f, Pay());
        }

        [Fact]
        public void ThreatScan_CachedForUpdateIntervalUnlessThePlayerMovesThreeMetres()
        {
            Assert.Equal(0f, Pay());
            TrollTollPlugin.UpdateInterval.Value = 1000f;
            Character greyling = Creature("Greyling", 10f);

            LocalPlayer.transform.position = new Vector3(2.9f, 0f, 0f);
            Assert.Equal(0f, Pay());

            LocalPlayer.transform.position = new Vector3(3f, 0f, 0f);
            Assert.Equal(10f, Pay());

            Object.Destroy(greyling);
            Assert.Equal(10f, Pay());
            TrollTollPlugin.UpdateInterval.Value = 0.05f;
            Thread.Sleep(100);
            Assert.Equal(0f, Pay());
        }

        [Fact]
        public void CreatureLists_MatchEveryCandidateNameThroughCleanName()
        {
            Character creature = Creature("Stone_Golem(Clone)", 10f);
            creature.m_name = "$enemy_stone golem";
            Assert.Equal(new[] { "stonegolem", "enemystonegolem", "enemystonegolem", "stonegolem", "stonegolem" },
                CreatureManager.GetCandidateNames(creature));

            CreatureManager.IgnoredCreatures.Value = "Deer; STONE GOLEM";
            Assert.Equal(0f, Pay());

            creature.gameObject.name = "Golem";
            Assert.Equal(0f, Pay());
        }

        [Fact]
        public void CreatureLists_MalformedRadiusEntriesAreDropped()
        {
            Creature("Greyling", 20f);
            CreatureManager.CustomCreatureRadii.Value = "Greyling, Greyling:10:5, Greyling:ten, :10";
            Assert.Equal(30f, CreatureManager.MaxCustomRadius);
            Assert.Equal(10f, Pay());

            CreatureManager.CustomCreatureRadii.Value = "Greyling: 12.5";
            Assert.Equal(0f, Pay());
        }

        [Fact]
        public void BossRelief_ProgressionTierAgainstAllDefeatedBosses()
        {
            Creature("Draugr", 10f);
            LocalPlayer.m_currentBiome = Heightmap.Biome.Swamp;
            Defeat("defeated_eikthyr", "defeated_bonemass");
            Assert.Equal(7.5f, Pay());

            TrollTollPlugin.BossReliefCalculationMode.Value = "AllDefeatedBosses";
            Assert.Equal(5f, Pay());

            LocalPlayer.m_currentBiome = Heightmap.Biome.BlackForest;
            Assert.Equal(10f, Pay());
        }

        [Fact]
        public void BossRelief_OceanScalesWithEveryDefeatedBoss_AndTheCapHolds()
        {
            Creature("Serpent", 10f);
            LocalPlayer.m_currentBiome = Heightmap.Biome.Ocean;
            Defeat("defeated_eikthyr", "defeated_gdking", "defeated_bonemass", "defeated_dragon");
            Assert.Equal(0f, Pay());

            TrollTollPlugin.BossReliefCapPercent.Value = 60f;
            Assert.Equal(4f, Pay());

            TrollTollPlugin.OceanBossRelief.Value = false;
            Assert.Equal(10f, Pay());
        }

        [Fact]
        public void Biomes_ACombinedValueResolvesToOneBiome_AndARadiusOfZeroFallsBack()
        {
            Configure("Plains_Enabled = false", "Mountain_DetectionRadius = 5", "Meadows_DetectionRadius = 0", "DetectionRadius = 15");
            LocalPlayer.m_currentBiome = Heightmap.Biome.Mountain | Heightmap.Biome.Plains;
            Assert.Equal(10f, Pay());

            Creature("Greyling", 10f);
            LocalPlayer.m_currentBiome = Heightmap.Biome.Meadows;
            Assert.Equal(10f, Pay());
            LocalPlayer.m_currentBiome = Heightmap.Biome.Mountain;
            Assert.Equal(0f, Pay());
        }
    }
}
