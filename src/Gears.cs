/*
 * Binds the mod's in-game settings menu to Config.current. When global settings load, the code
 * looks up each menu control, enables or disables the dependent sliders, and pushes the saved menu
 * values into the config. It then subscribes handlers that write each later change straight into
 * Config.current. After every change the preset selector is re-synced by comparing the config with
 * each preset, so an edit that matches no preset shows Custom.
 */
using System.Collections.Generic;
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using GearsAPI.Settings.World;
using UnityEngine;

namespace HostileArchitecture
{
    public class Gears : IGearsModApi
    {
        /// <summary>
        /// Shortcut to the shared Config.current, used by every handler below.
        /// </summary>
        private static Config Cfg { get => Config.current; set => Config.current = value; }


        public void InitMod(IGearsMod modInstance)
        {
        }

        public void OnGlobalSettingsLoaded(IModGlobalSettings modSettings)
        {
            // Dedicated servers skip the file here. Elsewhere the first call loads config.json,
            // and a later non-forced Load returns at once.
            if (!GameManager.IsDedicatedServer)
                Config.Load();

            IGlobalModSettingsTab mainTab = modSettings.GetTab("Main");

            // Presets
            IGlobalModSettingsCategory presets = mainTab.GetCategory("Presets");
            // Each lookup uses an as-cast, so a missing or differently typed setting gives null
            // here.
            var selLevelOfRealism = presets.GetSetting("LevelOfRealism") as ISelectorGlobalSetting;

            // Features
            IGlobalModSettingsCategory features = mainTab.GetCategory("Features");
            var swiReturnDamage = features.GetSetting("ReturnDamage") as ISwitchGlobalSetting;
            var swiBlockDamageFactor = features.GetSetting("BlockDamageFactor") as ISwitchGlobalSetting;
            var swiLogging = features.GetSetting("Logging") as ISwitchGlobalSetting;

            IGlobalModSettingsTab advancedTab = modSettings.GetTab("Advanced");

            // Limits
            IGlobalModSettingsCategory limits = advancedTab.GetCategory("Limits");
            // Slider values arrive as strings: the two percent sliders become fractions, and the
            // threshold sliders are parsed as whole numbers.
            var sliMinDamageDealt = limits.GetSetting("MinDamageDealt") as ISliderGlobalSetting;
            var sliMaxReturnedDamage = limits.GetSetting("MaxReturnedDamage") as ISliderGlobalSetting;

            // HardnessThreshold
            IGlobalModSettingsCategory hardness = advancedTab.GetCategory("HardnessThreshold");
            var sliHardnessThresholdCurveStart = hardness.GetSetting("HardnessThresholdCurveStart") as ISliderGlobalSetting;
            var sliHardnessThresholdCurveMid = hardness.GetSetting("HardnessThresholdCurveMid") as ISliderGlobalSetting;
            var sliHardnessThresholdCurveEnd = hardness.GetSetting("HardnessThresholdCurveEnd") as ISliderGlobalSetting;

            // BlockDamageFactor
            IGlobalModSettingsCategory damageFactor = advancedTab.GetCategory("BlockDamageFactor");
            var sliBlockDamageCurveStartMult = damageFactor.GetSetting("BlockDamageCurveStartMult") as ISliderGlobalSetting;
            var sliBlockDamageCurveMidMult = damageFactor.GetSetting("BlockDamageCurveMidMult") as ISliderGlobalSetting;
            var sliBlockDamageCurveEndMult = damageFactor.GetSetting("BlockDamageCurveEndMult") as ISliderGlobalSetting;


            selLevelOfRealism.Wrap = true;

            // MaxReturnedDamage is editable only while ReturnDamage is on, and the curve
            // multipliers only while BlockDamageFactor is on.
            Toggle(swiReturnDamage, new List<IGlobalModSetting> { sliMaxReturnedDamage });
            Toggle(swiBlockDamageFactor, new List<IGlobalModSetting> { sliBlockDamageCurveStartMult, sliBlockDamageCurveMidMult, sliBlockDamageCurveEndMult });

            {
                // Copies config to menu, writing each value as a menu string. Fractions become
                // whole percents clamped to the slider range: MaxReturnedDamage 0.1 becomes "10",
                // and 0.005 becomes CeilToInt(0.5) = "1".
                void applyValues()
                {
                    swiReturnDamage.CurrentValue = Cfg.ReturnDamage ? "Enabled" : "Disabled";
                    swiBlockDamageFactor.CurrentValue = Cfg.BlockDamageFactor ? "Enabled" : "Disabled";
                    swiLogging.CurrentValue = Cfg.loggingEnabled ? "Enabled" : "Disabled";
                    sliMinDamageDealt.CurrentValue = Mathf.Clamp(Mathf.CeilToInt(Cfg.MinDamageDealt * 100), 0, 100).ToString();
                    sliMaxReturnedDamage.CurrentValue = Mathf.Clamp(Mathf.CeilToInt(Cfg.MaxReturnedDamage * 100), 1, 100).ToString();
                    sliHardnessThresholdCurveStart.CurrentValue = Cfg.HardnessThresholdCurveStart.ToString();
                    sliHardnessThresholdCurveMid.CurrentValue = Cfg.HardnessThresholdCurveMid.ToString();
                    sliHardnessThresholdCurveEnd.CurrentValue = Cfg.HardnessThresholdCurveEnd.ToString();
                    sliBlockDamageCurveStartMult.CurrentValue = Cfg.BlockDamageCurveStartMult.ToString();
                    sliBlockDamageCurveMidMult.CurrentValue = Cfg.BlockDamageCurveMidMult.ToString();
                    sliBlockDamageCurveEndMult.CurrentValue = Cfg.BlockDamageCurveEndMult.ToString();
                    updateSelector();
                }
                // Copies menu to config, the reverse of applyValues; percents are parsed back to
                // fractions, so "10" gives 0.1.
                void updateValues()
                {
                    // Switch states are the strings Enabled and Disabled; any other text reads as
                    // off.
                    Cfg.ReturnDamage = swiReturnDamage.CurrentValue == "Enabled";
                    Cfg.BlockDamageFactor = swiBlockDamageFactor.CurrentValue == "Enabled";
                    Cfg.loggingEnabled = swiLogging.CurrentValue == "Enabled";
                    Cfg.MinDamageDealt = float.Parse(sliMinDamageDealt.CurrentValue) / 100;
                    Cfg.MaxReturnedDamage = float.Parse(sliMaxReturnedDamage.CurrentValue) / 100;
                    Cfg.HardnessThresholdCurveStart = int.Parse(sliHardnessThresholdCurveStart.CurrentValue);
                    Cfg.HardnessThresholdCurveMid = int.Parse(sliHardnessThresholdCurveMid.CurrentValue);
                    Cfg.HardnessThresholdCurveEnd = int.Parse(sliHardnessThresholdCurveEnd.CurrentValue);
                    Cfg.BlockDamageCurveStartMult = int.Parse(sliBlockDamageCurveStartMult.CurrentValue);
                    Cfg.BlockDamageCurveMidMult = int.Parse(sliBlockDamageCurveMidMult.CurrentValue);
                    Cfg.BlockDamageCurveEndMult = int.Parse(sliBlockDamageCurveEndMult.CurrentValue);
                    updateSelector();
                }
                // Equality ignores levelOfRealism and loggingEnabled, so toggling logging never
                // breaks a preset match. The selector is written only when its text differs.
                void updateSelector()
                {
                    if (Cfg == Config.presetNewtonian)
                    {
                        if (selLevelOfRealism.CurrentValue != "Newtonian")
                            selLevelOfRealism.CurrentValue = "Newtonian";
                        Cfg.levelOfRealism = "Newtonian";
                    }
                    else if (Cfg == Config.presetHollywood)
                    {
                        if (selLevelOfRealism.CurrentValue != "Hollywood")
                            selLevelOfRealism.CurrentValue = "Hollywood";
                        Cfg.levelOfRealism = "Hollywood";
                    }
                    else if (Cfg == Config.presetAnime)
                    {
                        if (selLevelOfRealism.CurrentValue != "Anime")
                            selLevelOfRealism.CurrentValue = "Anime";
                        Cfg.levelOfRealism = "Anime";
                    }
                    else
                    {
                        if (selLevelOfRealism.CurrentValue != "Custom")
                            selLevelOfRealism.CurrentValue = "Custom";
                        Cfg.levelOfRealism = "Custom";
                    }
                }

                // Runs once at startup, so the values saved in the menu replace whatever Load just
                // read from config.json.
                updateValues();

                // Choosing a preset copies it into the config and pushes every value back to the
                // menu. Any other choice, such as Custom, only records the name and keeps the
                // current numbers.
                selLevelOfRealism.OnSettingChanged += (s, p) =>
                {
                    switch (p)
                    {
                        case "Newtonian": Cfg.CopyFrom(Config.presetNewtonian); applyValues(); break;
                        case "Hollywood": Cfg.CopyFrom(Config.presetHollywood); applyValues(); break;
                        case "Anime": Cfg.CopyFrom(Config.presetAnime); applyValues(); break;
                        default: Cfg.levelOfRealism = p; break;
                    }
                };

                // Each switch and slider writes its own value, then re-syncs the selector so it
                // falls to Custom or snaps to a matching preset.
                swiReturnDamage.OnSettingChanged += (s, p) => { Cfg.ReturnDamage = p == "Enabled"; updateSelector(); };
                swiBlockDamageFactor.OnSettingChanged += (s, p) => { Cfg.BlockDamageFactor = p == "Enabled"; updateSelector(); };
                // Logging does not count in preset matching, so this re-sync leaves the selector
                // as it was.
                swiLogging.OnSettingChanged += (s, p) => { Cfg.loggingEnabled = p == "Enabled"; updateSelector(); };

                // Slider strings are percents, so 25 stores 0.25.
                sliMinDamageDealt.OnSettingChanged += (s, p) =>
                {
                    Cfg.MinDamageDealt = float.Parse(p) / 100;
                    updateSelector();
                };
                sliMaxReturnedDamage.OnSettingChanged += (s, p) =>
                {
                    Cfg.MaxReturnedDamage = float.Parse(p) / 100;
                    updateSelector();
                };

                {
                    // Keeps start below mid: with mid at 500, a start of 600 is pulled to 499,
                    // stored, and written back to the slider.
                    sliHardnessThresholdCurveStart.OnSettingChanged += (s, p) =>
                    {
                        var i = int.Parse(p);
                        // The neighbour is read from the slider's text, not from the config, so
                        // both must agree; applyValues and these write-backs keep them in step.
                        var midCurve = int.Parse(sliHardnessThresholdCurveMid.CurrentValue);
                        if (i >= midCurve) i = midCurve - 1;
                        Cfg.HardnessThresholdCurveStart = i;
                        sliHardnessThresholdCurveStart.CurrentValue = i.ToString();
                        updateSelector();
                    };
                    // Mid stays strictly between start and end: with start 250 and end 5001, a mid
                    // of 100 becomes 251.
                    sliHardnessThresholdCurveMid.OnSettingChanged += (s, p) =>
                    {
                        var i = int.Parse(p);
                        var startCurve = int.Parse(sliHardnessThresholdCurveStart.CurrentValue);
                        var endCurve = int.Parse(sliHardnessThresholdCurveEnd.CurrentValue);
                        if (i <= startCurve) i = startCurve + 1;
                        else if (i >= endCurve) i = endCurve - 1;
                        Cfg.HardnessThresholdCurveMid = i;
                        sliHardnessThresholdCurveMid.CurrentValue = i.ToString();
                        updateSelector();
                    };
                    // End stays above mid, so 400 with mid at 500 becomes 501. This spacing keeps
                    // NormalizeWithMidpoint from dividing by zero.
                    sliHardnessThresholdCurveEnd.OnSettingChanged += (s, p) =>
                    {
                        var i = int.Parse(p);
                        var midCurve = int.Parse(sliHardnessThresholdCurveMid.CurrentValue);
                        if (i <= midCurve) i = midCurve + 1;
                        Cfg.HardnessThresholdCurveEnd = i;
                        sliHardnessThresholdCurveEnd.CurrentValue = i.ToString();
                        updateSelector();
                    };
                }

                {
                    // The damage multipliers follow the same strict start < mid < end rule as the
                    // thresholds. Thresholds raised by a positive hit therefore keep their order
                    // too.
                    sliBlockDamageCurveStartMult.OnSettingChanged += (s, p) =>
                    {
                        var i = int.Parse(p);
                        var midCurve = int.Parse(sliBlockDamageCurveMidMult.CurrentValue);
                        if (i >= midCurve) i = midCurve - 1;
                        Cfg.BlockDamageCurveStartMult = i;
                        sliBlockDamageCurveStartMult.CurrentValue = i.ToString();
                        updateSelector();
                    };
                    sliBlockDamageCurveMidMult.OnSettingChanged += (s, p) =>
                    {
                        var i = int.Parse(p);
                        var startCurve = int.Parse(sliBlockDamageCurveStartMult.CurrentValue);
                        var endCurve = int.Parse(sliBlockDamageCurveEndMult.CurrentValue);
                        if (i <= startCurve) i = startCurve + 1;
                        else if (i >= endCurve) i = endCurve - 1;
                        Cfg.BlockDamageCurveMidMult = i;
                        sliBlockDamageCurveMidMult.CurrentValue = i.ToString();
                        updateSelector();
                    };
                    sliBlockDamageCurveEndMult.OnSettingChanged += (s, p) =>
                    {
                        var i = int.Parse(p);
                        var midCurve = int.Parse(sliBlockDamageCurveMidMult.CurrentValue);
                        if (i <= midCurve) i = midCurve + 1;
                        Cfg.BlockDamageCurveEndMult = i;
                        sliBlockDamageCurveEndMult.CurrentValue = i.ToString();
                        updateSelector();
                    };
                }
            }
        }

        public void OnWorldSettingsLoaded(IModWorldSettings worldSettings)
        { }

        /// <summary>
        /// Sets each dependent setting's Enabled from the switch. The first call also subscribes to
        /// the switch, and the handler reruns this method with addHandler false, so no further
        /// handlers are added.
        /// </summary>
        internal static void Toggle(ISwitchGlobalSetting master, List<IGlobalModSetting> slaves, bool addHandler = true)
        {
            if (addHandler)
                master.OnSettingChanged += (settings, newValue) => Toggle(master, slaves, false);

            bool enable = master.CurrentValue == "Enabled";
            foreach (var slave in slaves)
                slave.Enabled = enable;
        }
    }
}
