using GearsStandIn;
using Xunit;

namespace HostileArchitecture.Tests
{
    public class MenuTests
    {
        private readonly GearsMenu menu;

        public MenuTests()
        {
            Host.Reset();
            // Newtonian is copied in first, so the Hollywood check below shows that loading the
            // menu pushed its own values into the config.
            Config.current.CopyFrom(Config.presetNewtonian);
            menu = GearsMenu.Load(Host.ModFolder, typeof(Config).Assembly);
        }

        private string Value(string name) => menu.GetSetting(name).CurrentValue;

        [Fact]
        public void Menu_PushesItsValues_CopiesPresets_AndFallsToCustom()
        {
            Assert.True(Config.current == Config.presetHollywood);

            // Choosing a preset copies it into the config and shows its numbers on the other
            // controls.
            menu.GetSetting("LevelOfRealism").Change("Anime");
            Assert.True(Config.current == Config.presetAnime);
            Assert.Equal("Disabled", Value("ReturnDamage"));
            Assert.Equal("1", Value("MinDamageDealt"));

            // 600 is past the mid of 500, so the start is held at 499 on the menu and in the
            // config, and the level falls to Custom.
            menu.GetSetting("HardnessThresholdCurveStart").Change("600");
            Assert.Equal("499", Value("HardnessThresholdCurveStart"));
            Assert.Equal(499, Config.current.HardnessThresholdCurveStart);
            Assert.Equal("Custom", Value("LevelOfRealism"));
        }

        [Fact]
        public void ThresholdAndMultiplierSliders_KeepStartBelowMidBelowEnd()
        {
            // Each threshold is kept one point from its neighbours: with start 250 and end 5001,
            // mid stops at 251 and at 5000, and the end can't drop below 5001.
            menu.GetSetting("HardnessThresholdCurveMid").Change("100");
            Assert.Equal(251, Config.current.HardnessThresholdCurveMid);
            menu.GetSetting("HardnessThresholdCurveMid").Change("9000");
            Assert.Equal(5000, Config.current.HardnessThresholdCurveMid);
            menu.GetSetting("HardnessThresholdCurveEnd").Change("400");
            Assert.Equal("5001", Value("HardnessThresholdCurveEnd"));

            // Start 60 stops at 49, one below the mid of 50; mid 1 stops at 50, one above that
            // start; end 10 stops at 51.
            menu.GetSetting("BlockDamageCurveStartMult").Change("60");
            Assert.Equal("49", Value("BlockDamageCurveStartMult"));
            menu.GetSetting("BlockDamageCurveMidMult").Change("1");
            Assert.Equal(50, Config.current.BlockDamageCurveMidMult);
            menu.GetSetting("BlockDamageCurveEndMult").Change("10");
            Assert.Equal(51, Config.current.BlockDamageCurveEndMult);
        }

        [Fact]
        public void Switches_EnableAndDisableTheirDependentSliders()
        {
            Assert.True(menu.GetSetting("MaxReturnedDamage").Enabled);
            // Turning ReturnDamage off disables MaxReturnedDamage and turning it on enables it
            // again; BlockDamageFactor does the same for its three multipliers.
            menu.GetSetting("ReturnDamage").Change("Disabled");
            Assert.False(Config.current.ReturnDamage);
            Assert.False(menu.GetSetting("MaxReturnedDamage").Enabled);
            menu.GetSetting("ReturnDamage").Change("Enabled");
            Assert.True(menu.GetSetting("MaxReturnedDamage").Enabled);

            menu.GetSetting("BlockDamageFactor").Change("Disabled");
            Assert.False(Config.current.BlockDamageFactor);
            Assert.False(menu.GetSetting("BlockDamageCurveStartMult").Enabled);
            Assert.False(menu.GetSetting("BlockDamageCurveMidMult").Enabled);
            Assert.False(menu.GetSetting("BlockDamageCurveEndMult").Enabled);
        }

        [Fact]
        public void Logging_KeepsThePreset()
        {
            // Logging is not part of a preset, so switching it leaves the level at Hollywood.
            menu.GetSetting("Logging").Change("Enabled");
            Assert.True(Config.current.loggingEnabled);
            Assert.Equal("Hollywood", Value("LevelOfRealism"));
        }
    }
}
