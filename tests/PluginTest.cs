using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx;
using TrollToll;
using UnityEngine;
using Xunit;

// Harmony's patches and the detector's cache are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrollToll.Tests
{
    /// <summary>
    /// Loads the plug-in as the host does, its config in a temporary folder, with the local player
    /// standing in Meadows at 100 stamina. UpdateInterval is 0 so that every call scans afresh.
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        protected readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "trolltoll-" + Guid.NewGuid().ToString("N"));
        protected TrollTollPlugin Plugin;
        protected readonly Player LocalPlayer;

        protected string ConfigPath => Path.Combine(ConfigDir, TrollTollPlugin.PluginGUID + ".cfg");

        protected PluginTest()
        {
            Paths.ConfigPath = ConfigDir;
            ZoneSystem.instance = new ZoneSystem();
            RandEventSystem.m_activeEvent = null;
            LocalPlayer = new GameObject("Player").AddComponent<Player>();
            LocalPlayer.m_stamina = 100f;
            LocalPlayer.m_currentBiome = Heightmap.Biome.Meadows;
            Player.m_localPlayer = LocalPlayer;
            Load();
        }

        protected void Load()
        {
            Plugin = new GameObject("BepInEx_Manager").AddComponent<TrollTollPlugin>();
            TrollTollPlugin.UpdateInterval.Value = 0f;
        }

        /// <summary>Edits the config file as a user would ("Key = value" lines) and loads the plug-in again.</summary>
        protected void Configure(params string[] settings)
        {
            UnityEngine.Object.Destroy(Plugin);
            string text = File.ReadAllText(ConfigPath);
            foreach (string setting in settings)
            {
                string key = setting.Split(" = ")[0];
                text = Regex.Replace(text, "^" + key + " = .*$", setting, RegexOptions.Multiline);
            }
            File.WriteAllText(ConfigPath, text);
            Load();
        }

        /// <summary>A hostile, untamed creature with an AI, that many metres from the player.</summary>
        protected static Character Creature(string name, float distance, Character.Faction faction = Character.Faction.Monsters)
        {
            Character creature = new GameObject(name).AddComponent<Character>();
            creature.m_name = name;
            creature.m_faction = faction;
            creature.m_baseAI = new BaseAI();
            creature.transform.position = new Vector3(distance, 0f, 0f);
            return creature;
        }

        protected static void Defeat(params string[] globalKeys)
        {
            foreach (string key in globalKeys) ZoneSystem.instance.SetGlobalKey(key);
        }

        /// <summary>What the local player pays for UseStamina(v).</summary>
        protected float Pay(float v = 10f)
        {
            float before = LocalPlayer.GetStamina();
            LocalPlayer.UseStamina(v);
            return before - LocalPlayer.GetStamina();
        }

        protected static string CaptureConsole(Action action)
        {
            TextWriter original = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try { action(); }
            finally { Console.SetOut(original); }
            return writer.ToString();
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(Plugin);
            foreach (Character character in Character.GetAllCharacters().ToList())
            {
                UnityEngine.Object.Destroy(character);
            }
            Player.m_localPlayer = null;
            Directory.Delete(ConfigDir, true);
        }
    }
}
