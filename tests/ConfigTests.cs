/*
 * Checks how Config.Load and the console command read config.json from the folder Host set up.
 * Each test starts from Host.Reset: the shipped file, the Hollywood preset, the loaded flag
 * cleared, and neither the host nor the offline flag set. Host.WriteConfig replaces the file
 * before the call under test.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace HostileArchitecture.Tests
{
    public class ConfigTests
    {
        public ConfigTests() => Host.Reset();

        [Fact]
        public void PlayerSpawn_LoadsConfigOnce_OnHostOrOfflineOnly()
        {
            Host.WriteConfig("{ \"levelOfRealism\": \"Custom\", \"HardnessThresholdCurveStart\": 300 }");
            // Neither Utils.IsHost nor IsOfflineSingleplayer is set yet, so spawning leaves the
            // Hollywood start of 250.
            GameManager.Instance.PlayerSpawnedInWorld();
            Assert.Equal(250, Config.current.HardnessThresholdCurveStart);

            Utils.IsOfflineSingleplayer = true;
            // Offline, the file is read: start becomes 300, and mid, absent from the file, stays
            // 500.
            GameManager.Instance.PlayerSpawnedInWorld();
            Assert.Equal(300, Config.current.HardnessThresholdCurveStart);
            Assert.Equal(500, Config.current.HardnessThresholdCurveMid);

            Host.WriteConfig("{ \"levelOfRealism\": \"Custom\", \"HardnessThresholdCurveStart\": 400 }");
            // A second spawn doesn't reread the file, so 400 never arrives.
            GameManager.Instance.PlayerSpawnedInWorld();
            Assert.Equal(300, Config.current.HardnessThresholdCurveStart);
        }

        [Fact]
        public void PresetName_InAnyCase_ReplacesTheFilesNumbers()
        {
            Host.WriteConfig("{ \"levelOfRealism\": \"aNiMe\", \"MinDamageDealt\": 0.5, \"loggingEnabled\": true }");
            // The preset name, matched in any case, wins over MinDamageDealt 0.5 from the file,
            // yet loggingEnabled is still taken from it.
            Assert.True(Config.Load(true));
            Assert.True(Config.current == Config.presetAnime);
            Assert.True(Config.current.loggingEnabled);
        }

        [Fact]
        public void MissingOrBrokenFile_LeavesTheConfig_AndLogsWhy()
        {
            Config.current.MinDamageDealt = 0.3f;
            Host.WriteConfig("{ \"MinDamageDealt\": ");
            // A truncated JSON file and then a missing one each make Load return false with its
            // own log line, and the 0.3 set beforehand survives both.
            string log = Host.Output(() => Assert.False(Config.Load(true)));
            Assert.Contains("Could not load config file.", log);

            File.Delete(Path.Combine(Host.ModFolder, "config.json"));
            log = Host.Output(() => Assert.False(Config.Load(true)));
            Assert.Contains("Config file not found.", log);
            Assert.Equal(0.3f, Config.current.MinDamageDealt);
        }

        [Fact]
        public void ConsoleReload_RereadsTheFileAndPrintsTheConfig()
        {
            Host.WriteConfig("{ \"levelOfRealism\": \"Custom\", \"HardnessThresholdCurveEnd\": 6000 }");
            string output = Host.Output(() => new ConsoleCmdHostileArchitecture().Execute(new List<string> { "reload" }, new CommandSenderInfo()));
            Assert.Contains("HostileArchitecture configuration reloaded.", output);
            Assert.Contains("  HardnessThresholdCurveEnd: 6000", output);
        }

        [Fact]
        public void ConsoleCommand_PrintsUsageForOtherArguments_AndNothingWithoutAdminTools()
        {
            var command = new ConsoleCmdHostileArchitecture();
            string output = Host.Output(() => command.Execute(new List<string> { "reload", "now" }, new CommandSenderInfo()));
            // Two arguments are not a reload, so only the usage line is printed.
            Assert.Equal("Usage: hostilearchitecture reload", output.Trim());

            GameManager.Instance.adminTools = null;
            // Without adminTools on the GameManager the command prints nothing, not even usage.
            Assert.Empty(Host.Output(() => command.Execute(new List<string> { "reload" }, new CommandSenderInfo())));
        }

        [Fact]
        public void ConsoleReload_OfABrokenFile_PrintsTheFailureLine()
        {
            Host.WriteConfig("[");
            string output = Host.Output(() => new ConsoleCmdHostileArchitecture().Execute(new List<string> { "reload" }, new CommandSenderInfo()));
            Assert.Contains("Failed to reload HostileArchitecture configuration.", output);
        }
    }
}
