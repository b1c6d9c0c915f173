using HarmonyLib;

namespace TrollToll.Patches
{
    /// <summary>
    /// Returning false skips the original, so a full discount consumes no stamina. A partial one
    /// scales v: 10 at 0.75 relief becomes 2.5.
    /// </summary>
    [HarmonyPatch(typeof(Player), nameof(Player.UseStamina))]
    public static class Player_UseStamina_Patch
    {
        [HarmonyPrefix]
        public static bool Prefix(Player __instance, ref float v)
        {
            // Zero or negative amounts pass through untouched and skip the threat lookup.
            if (v <= 0f) return true;
            if (__instance != Player.m_localPlayer) return true;

            float discount = EnemyDetector.GetStaminaDiscount(__instance);
            if (discount >= 1f)
            {
                // Skip stamina deduction completely
                return false;
            }
            else if (discount > 0f)
            {
                // Partial discount from boss relief
                v = v * (1f - discount);
                return true;
            }

            // No discount, run vanilla method
            return true;
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.HaveStamina))]
    public static class Player_HaveStamina_Patch
    {
        [HarmonyPrefix]
        public static bool Prefix(Player __instance, ref bool __result, float amount)
        {
            if (__instance != Player.m_localPlayer) return true;

            float discount = EnemyDetector.GetStaminaDiscount(__instance);
            if (discount >= 1f)
            {
                // Always allow when the discount is full
                __result = true;
                return false;
            }
            else if (discount > 0f)
            {
                // For partial discounts, ensure player has at least the reduced stamina amount
                float reducedAmount = amount * (1f - discount);
                // Example: an amount of 20 at 0.5 relief needs 10. If stamina is short even of
                // that, the original runs with the full amount.
                if (__instance.GetStamina() >= reducedAmount)
                {
                    __result = true;
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Shows the biome's Boss Relief summary top-left once each time the local player enters
    /// another biome.
    /// </summary>
    [HarmonyPatch(typeof(Player), "Update")]
    public static class Player_Update_Patch
    {
        private static Heightmap.Biome _lastBiome = Heightmap.Biome.None;

        [HarmonyPostfix]
        public static void Postfix(Player __instance)
        {
            if (__instance != Player.m_localPlayer || !TrollTollPlugin.ShowBiomeEntryMessage.Value) return;

            Heightmap.Biome biome = BiomeManager.GetPrimaryBiome(__instance.GetCurrentBiome());
            if (biome == _lastBiome) return;

            _lastBiome = biome;
            __instance.Message(MessageHud.MessageType.TopLeft, BossReliefManager.GetStatusSummary(biome));
        }
    }
}
