using System.Collections.Generic;
using UnityEngine;

namespace TrollToll
{
    /// <summary>
    /// Threat scan for the local player. The cached result is shared static state, so it serves one
    /// player only; GetStaminaDiscount passes only the local one through.
    /// </summary>
    public static class EnemyDetector
    {
        /// <summary>
        /// Starting at -10 forces a scan on the first call. At Time.time 0 the gap is 10 s, above
        /// the default 0.2 s interval.
        /// </summary>
        private static float _lastScanTime = -10f;
        private static bool _cachedHasThreat = false;
        private static Vector3 _lastPlayerPosition = Vector3.zero;

        /// <summary>
        /// Returns 1 for a full discount, a boss-relief fraction between 0 and 1 otherwise, and 0
        /// for any other player. The swimming and encumbered blocks also suppress boss relief.
        /// </summary>
        public static float GetStaminaDiscount(Player player)
        {
            if (player == null || player != Player.m_localPlayer) return 0f;

            // Master toggle check
            if (!TrollTollPlugin.ModEnabled.Value) return 0f;

            // Check system restrictions
            if (!TrollTollPlugin.AllowSwimmingStaminaDiscount.Value && player.IsSwimming())
            {
                return 0f;
            }

            if (!TrollTollPlugin.AllowEncumberedStaminaDiscount.Value && player.IsEncumbered())
            {
                return 0f;
            }

            Heightmap.Biome playerBiome = player.GetCurrentBiome();
            bool isThreatDetected = HasThreatNearby(player);

            if (!isThreatDetected)
            {
                // Safe from threats (peaceful) -> Full Troll-Toll discount (if biome mod is on)
                if (BiomeManager.IsBiomeModEnabled(playerBiome))
                {
                    return 1f;
                }
                else
                {
                    // Biome mod disabled in category 5 -> Fallback to boss relief only
                    return BossReliefManager.GetReliefFraction(playerBiome);
                }
            }
            else
            {
                // Threatened in combat -> Return combat discount from boss relief only
                return BossReliefManager.GetReliefFraction(playerBiome);
            }
        }

        /// <summary>
        /// True only for the full discount; partial boss relief reads as inactive.
        /// </summary>
        public static bool IsStaminaDiscountActive(Player player)
        {
            return GetStaminaDiscount(player) >= 1f;
        }

        public static bool HasThreatNearby(Player player)
        {
            if (player == null) return false;

            float currentTime = Time.time;
            Vector3 currentPos = player.transform.position;

            // Return cached result if within cache interval and player hasn't moved significantly (> 3m)
            if ((currentTime - _lastScanTime) < TrollTollPlugin.UpdateInterval.Value &&
                (currentPos - _lastPlayerPosition).sqrMagnitude < 9f)
            {
                return _cachedHasThreat;
            }

            // Rescans once the interval has elapsed or the player has moved 3 m or more (9 is 3
            // squared). Time and position are stored before the scan runs.
            _lastScanTime = currentTime;
            _lastPlayerPosition = currentPos;

            // Perform actual threat scanning
            _cachedHasThreat = ScanForThreats(player, currentPos);
            return _cachedHasThreat;
        }

        /// <summary>
        /// Returns true on the first qualifying character, so the check order below decides
        /// precedence. An active event counts regardless of distance.
        /// </summary>
        private static bool ScanForThreats(Player player, Vector3 playerPosition)
        {
            // Check for random events / base raids (if enabled)
            if (TrollTollPlugin.EnforceDuringRaids.Value && RandEventSystem.HaveActiveEvent())
            {
                return true;
            }

            // A disabled biome counts as a threat, so GetStaminaDiscount gives only boss relief
            // there.
            Heightmap.Biome playerBiome = player.GetCurrentBiome();
            // If biome mod disabled, always act in combat
            if (!BiomeManager.IsBiomeModEnabled(playerBiome))
            {
                return true;
            }

            // Get candidate characters using the efficient static list
            List<Character> allCharacters = Character.GetAllCharacters();
            if (allCharacters == null) return false;

            float biomeRadius = BiomeManager.GetBiomeDetectionRadius(playerBiome);
            // The broad pass uses the larger of the biome radius and the largest custom radius, so
            // long-range creatures are not culled early. Example: biome 30 and Troll:50 give 50 m;
            // a Greyling at 40 m passes here, then fails its own 30 m check.
            float maxScanRadius = Mathf.Max(biomeRadius, CreatureManager.MaxCustomRadius);
            float maxScanRadiusSq = maxScanRadius * maxScanRadius;

            for (int i = 0; i < allCharacters.Count; i++)
            {
                Character potentialCharacter = allCharacters[i];
                if (potentialCharacter == null || potentialCharacter == player || potentialCharacter.IsDead())
                    continue;

                float distanceSq = (potentialCharacter.transform.position - playerPosition).sqrMagnitude;
                if (distanceSq > maxScanRadiusSq)
                    continue;

                // 1. Player vs Player (PvP) check
                if (potentialCharacter.IsPlayer())
                {
                    if (TrollTollPlugin.EnableInPVP.Value)
                    {
                        Player otherPlayer = potentialCharacter as Player;
                        if (otherPlayer != null && player.IsPVPEnabled() && otherPlayer.IsPVPEnabled())
                        {
                            // PvP uses the biome radius only; custom radii never apply to players.
                            if (distanceSq <= (biomeRadius * biomeRadius))
                            {
                                return true;
                            }
                        }
                    }
                    continue;
                }

                // 2. Ignored Creatures are fully skipped
                if (CreatureManager.IsCreatureIgnored(potentialCharacter))
                    continue;

                // 3. Determine Custom Radius for this creature
                float customRadius = CreatureManager.GetCustomRadius(potentialCharacter, biomeRadius);
                // Ignored creatures are already skipped above, so a name on both the ignored and
                // enforced lists never triggers.
                if (distanceSq > (customRadius * customRadius))
                    continue;

                // 4. Enforced active threat creatures trigger immediately
                if (CreatureManager.IsCreatureEnforcedThreat(potentialCharacter))
                {
                    return true;
                }

                // 5. Passive wild creatures check
                if (TrollTollPlugin.IncludePassiveCreatures.Value)
                {
                    // With passive creatures included, every non-ignored creature within its
                    // radius counts, tamed ones too, because the tamed check below is never
                    // reached.
                    return true;
                }

                // 6. Standard Enemy and Active Alert AI
                if (BaseAI.IsEnemy(player, potentialCharacter))
                {
                    // If we only count attacking/alerted enemies
                    if (TrollTollPlugin.RequireAlertedOnly.Value)
                    {
                        BaseAI ai = potentialCharacter.GetBaseAI();
                        if (ai != null && (ai.IsAlerted() || ai.HaveTarget()))
                        {
                            return true;
                        }
                        // Under RequireAlertedOnly, an unalerted enemy is skipped outright and
                        // never reaches the alerted-wildlife check below.
                        continue;
                    }
                    return true;
                }

                // 7. Passive/alerted AI check outside configured enemy factions (e.g. alerted wild boar/deer)
                BaseAI passiveCheck = potentialCharacter.GetBaseAI();
                if (passiveCheck != null && (passiveCheck.IsAlerted() || passiveCheck.HaveTarget()))
                {
                    if (!potentialCharacter.IsTamed()) // Do not count your own alerted tamed animals
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
