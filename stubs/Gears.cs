/*
 * Stand-in for the Gears settings mod (it can't be had here): the API that the mod's Gears.cs
 * calls, and a small working menu behind it. GearsMenu.Load reads a mod's GearsSettings.xml,
 * builds its tabs, categories and settings, and calls the mod's IGearsModApi class as the Gears
 * mod does when global settings load. A value that code writes to CurrentValue is only stored;
 * Change, the user's own edit, stores the value and then raises OnSettingChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using GearsAPI.Settings.World;

namespace GearsAPI.Settings
{
    public interface IGearsModApi
    {
        void InitMod(IGearsMod modInstance);
        void OnGlobalSettingsLoaded(IModGlobalSettings modSettings);
        void OnWorldSettingsLoaded(IModWorldSettings worldSettings);
    }

    public interface IGearsMod
    {
    }
}

namespace GearsAPI.Settings.Global
{
    public interface IModGlobalSettings
    {
        IGlobalModSettingsTab GetTab(string name);
    }

    public interface IGlobalModSettingsTab
    {
        IGlobalModSettingsCategory GetCategory(string name);
    }

    public interface IGlobalModSettingsCategory
    {
        IGlobalModSetting GetSetting(string name);
    }

    public interface IGlobalModSetting
    {
        bool Enabled { get; set; }
        string CurrentValue { get; set; }
        event Action<IGlobalModSetting, string> OnSettingChanged;
    }

    public interface ISelectorGlobalSetting : IGlobalModSetting
    {
        bool Wrap { get; set; }
    }

    public interface ISwitchGlobalSetting : IGlobalModSetting
    {
    }

    public interface ISliderGlobalSetting : IGlobalModSetting
    {
    }
}

namespace GearsAPI.Settings.World
{
    public interface IModWorldSettings
    {
    }
}

namespace GearsStandIn
{
    public class GearsMenu : IGearsMod, IModGlobalSettings, IModWorldSettings
    {
        public readonly List<MenuTab> Tabs = new List<MenuTab>();

        public IEnumerable<MenuSetting> Settings => Tabs.SelectMany(t => t.Categories).SelectMany(c => c.Settings);

        /// <summary>Builds the menu from GearsSettings.xml in the mod's folder and hands it to the mod.</summary>
        public static GearsMenu Load(string modFolder, Assembly modAssembly)
        {
            var menu = new GearsMenu();
            foreach (XElement tab in XDocument.Load(System.IO.Path.Combine(modFolder, "GearsSettings.xml")).Root.Elements("Tab"))
                menu.Tabs.Add(new MenuTab((string)tab.Attribute("name"), tab.Elements("Category").Select(category =>
                    new MenuCategory((string)category.Attribute("name"), category.Elements().Select(MenuSetting.Read).ToList())).ToList()));

            Type apiType = modAssembly.GetTypes().First(t => typeof(IGearsModApi).IsAssignableFrom(t) && !t.IsAbstract);
            var api = (IGearsModApi)Activator.CreateInstance(apiType);
            api.InitMod(menu);
            api.OnGlobalSettingsLoaded(menu);
            api.OnWorldSettingsLoaded(menu);
            return menu;
        }

        public IGlobalModSettingsTab GetTab(string name) => Tabs.FirstOrDefault(t => t.Name == name);

        public MenuSetting GetSetting(string name) => Settings.FirstOrDefault(s => s.Name == name)
            ?? throw new ArgumentException($"No setting {name}.");
    }

    public class MenuTab : IGlobalModSettingsTab
    {
        public readonly string Name;
        public readonly List<MenuCategory> Categories;

        public MenuTab(string name, List<MenuCategory> categories)
        {
            Name = name;
            Categories = categories;
        }

        public IGlobalModSettingsCategory GetCategory(string name) => Categories.FirstOrDefault(c => c.Name == name);
    }

    public class MenuCategory : IGlobalModSettingsCategory
    {
        public readonly string Name;
        public readonly List<MenuSetting> Settings;

        public MenuCategory(string name, List<MenuSetting> settings)
        {
            Name = name;
            Settings = settings;
        }

        public IGlobalModSetting GetSetting(string name) => Settings.FirstOrDefault(s => s.Name == name);
    }

    public abstract class MenuSetting : IGlobalModSetting
    {
        public string Name;
        public bool Enabled { get; set; } = true;
        public string CurrentValue { get; set; }
        public event Action<IGlobalModSetting, string> OnSettingChanged;

        internal static MenuSetting Read(XElement element)
        {
            MenuSetting setting;
            switch (element.Name.LocalName)
            {
                case "Selector": setting = new MenuSelector(((string)element.Attribute("values")).Split(',')); break;
                case "Switch": setting = new MenuSwitch(); break;
                case "Slider": setting = new MenuSlider((int)element.Attribute("min"), (int)element.Attribute("max")); break;
                default: throw new FormatException($"Unknown setting type {element.Name}.");
            }
            setting.Name = (string)element.Attribute("name");
            setting.CurrentValue = (string)element.Attribute("default");
            return setting;
        }

        /// <summary>A user's edit: only a value that the control offers, only while it is enabled.</summary>
        public void Change(string value)
        {
            if (!Enabled)
                throw new InvalidOperationException($"{Name} is disabled.");
            CurrentValue = Accept(value);
            OnSettingChanged?.Invoke(this, CurrentValue);
        }

        protected abstract string Accept(string value);
    }

    public class MenuSelector : MenuSetting, ISelectorGlobalSetting
    {
        public readonly string[] Values;
        public bool Wrap { get; set; }

        public MenuSelector(string[] values)
        {
            Values = values;
        }

        protected override string Accept(string value) => Values.Contains(value) ? value
            : throw new ArgumentException($"{Name} takes one of {string.Join(", ", Values)}.");
    }

    public class MenuSwitch : MenuSelector, ISwitchGlobalSetting
    {
        public MenuSwitch() : base(new[] { "Enabled", "Disabled" })
        {
        }
    }

    /// <summary>Whole numbers; a value past either end stops at that end.</summary>
    public class MenuSlider : MenuSetting, ISliderGlobalSetting
    {
        public readonly int Min, Max;

        public MenuSlider(int min, int max)
        {
            Min = min;
            Max = max;
        }

        protected override string Accept(string value) =>
            Math.Min(Max, Math.Max(Min, int.Parse(value, CultureInfo.InvariantCulture))).ToString(CultureInfo.InvariantCulture);
    }
}
