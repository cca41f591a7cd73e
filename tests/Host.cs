// Does the host game's part for the tests, as the example does: one mod folder, InitMod once.
using System;
using System.IO;
using System.Reflection;
using HostileArchitecture;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace HostileArchitecture.Tests
{
    public static class Host
    {
        /// <summary>
        /// All tests share this one folder and World; the assembly attribute above runs tests one
        /// at a time, so this static state is never used by two at once.
        /// </summary>
        public static readonly string ModFolder = Path.Combine(AppContext.BaseDirectory, "Mods", "HostileArchitecture");
        public static readonly WorldBase World = new WorldBase();
        /// <summary>
        /// The config.json copied next to the test assembly; Reset writes it back before each test.
        /// </summary>
        private static readonly string shippedConfig = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "config.json"));

        static Host()
        {
            Directory.CreateDirectory(ModFolder);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "GearsSettings.xml"), Path.Combine(ModFolder, "GearsSettings.xml"), true);
            // A static constructor runs once per test run, so the Harmony patches are applied
            // once; BlockTests asserts a single prefix, postfix and finalizer.
            new global::HostileArchitecture.HostileArchitecture().InitMod(new Mod { Path = ModFolder });
        }

        /// <summary>Shipped config.json and the Hollywood preset, a host with admin tools, nothing loaded yet.</summary>
        public static void Reset()
        {
            WriteConfig(shippedConfig);
            // Clears the private static flag that blocks a second load, so PlayerSpawnedInWorld
            // can read the file again in each test.
            typeof(Config).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Config.current.CopyFrom(Config.presetHollywood);
            Config.current.levelOfRealism = "Hollywood";
            Config.current.loggingEnabled = false;
            GameManager.Instance = new GameManager { adminTools = new AdminTools() };
            // With both false, a player spawn won't load config.json until a test sets one of
            // them.
            Utils.IsHost = Utils.IsOfflineSingleplayer = false;
        }

        public static void WriteConfig(string json) => File.WriteAllText(Path.Combine(ModFolder, "config.json"), json);

        /// <summary>The attacker hits a block; returns the damage that the block took.</summary>
        public static int Hit(Entity attacker, Block block, int damage, string weaponTag = ItemActionAttack.MeleeTag)
        {
            // Id 7 is overwritten on each hit, so the id passed to DamageBlock names this attacker
            // in World.
            World.Entities[7] = attacker;
            return block.DamageBlock(World, damage, 7, new ItemActionAttack.AttackHitInfo { WeaponTypeTag = weaponTag });
        }

        public static string Output(Action action)
        {
            TextWriter console = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try { action(); }
            finally { Console.SetOut(console); }
            return writer.ToString();
        }
    }
}
