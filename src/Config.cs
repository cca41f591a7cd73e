/*
 * Holds the mod's tunable settings in one shared instance, Config.current, plus three read-only
 * presets. Load fills a fresh Config from config.json in the mod folder and copies its properties
 * into current. If levelOfRealism names a preset, Load then overwrites them with that preset.
 * Equality and CopyFrom work by reflection over public properties only, so the public fields
 * levelOfRealism and loggingEnabled are left out of both; the settings menu relies on this to tell
 * whether current matches a preset.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

namespace HostileArchitecture
{
    public class Config : IEquatable<Config>
    {
        public static string LogPrefix => "<color=#00ffff>[Hostile Architecture]</color>";

        /// <summary>
        /// Set only after a successful load; until then, or when forced, Load reads the file again.
        /// </summary>
        private static bool loaded = false;
        public static bool Load(bool forced = false)
        {
            if (loaded && !forced)
                return true;
            string path = HostileArchitecture.mod.Path + "/config.json";
            Config obj = new Config();
            // A missing file leaves current as it is and reports failure.
            if (!File.Exists(path))
            {
                Debug.Log($"{LogPrefix} Config file not found.");
                return false;
            }
            try
            {
                // PopulateObject fills a fresh instance, so keys missing from the file take the
                // defaults declared below, not the values current held before.
                JsonConvert.PopulateObject(File.ReadAllText(path), obj);
                current.CopyFrom(obj);

                // A matching preset name, in any letter case, replaces every property read from
                // the file. Any other name, such as Custom, keeps the file's own numbers.
                switch (obj.levelOfRealism.ToLowerInvariant())
                {
                    case "newtonian": current.CopyFrom(presetNewtonian); break;
                    case "hollywood": current.CopyFrom(presetHollywood); break;
                    case "anime": current.CopyFrom(presetAnime); break;
                }

                // CopyFrom skips fields, so the logging flag is copied by hand.
                current.loggingEnabled = obj.loggingEnabled;
                loaded = true;
                Debug.Log($"{LogPrefix} Config loaded.");
            }
            catch (Exception e)
            {
                // Errors are logged with their exception and reported as failure, and loaded stays
                // unset.
                Debug.Log($"{LogPrefix} Could not load config file.");
                Debug.Log(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The one live instance; presets, file loads and menu edits copy values into it.
        /// </summary>
        public static Config current = new Config();

        public static readonly Config presetNewtonian = new Config
        {
            // Realistic damage returning with fixed damage
            levelOfRealism = "Newtonian",
            ReturnDamage = true,
            BlockDamageFactor = false,
            MinDamageDealt = 0,
            MaxReturnedDamage = 1,
            HardnessThresholdCurveStart = 250,
            HardnessThresholdCurveMid = 500,
            HardnessThresholdCurveEnd = 5001,
            BlockDamageCurveStartMult = 2,
            BlockDamageCurveMidMult = 50,
            BlockDamageCurveEndMult = 100
        };

        public static readonly Config presetHollywood = new Config
        {
            // Realistic damage returning with variable damage
            levelOfRealism = "Hollywood",
            ReturnDamage = true,
            BlockDamageFactor = true,
            MinDamageDealt = 0,
            MaxReturnedDamage = 0.1f,
            HardnessThresholdCurveStart = 250,
            HardnessThresholdCurveMid = 500,
            HardnessThresholdCurveEnd = 5001,
            BlockDamageCurveStartMult = 2,
            BlockDamageCurveMidMult = 50,
            BlockDamageCurveEndMult = 100
        };

        public static readonly Config presetAnime = new Config
        {
            // Unrealistic but fun, not returning damage
            levelOfRealism = "Anime",
            ReturnDamage = false,
            BlockDamageFactor = true,
            MinDamageDealt = 0.01f,
            MaxReturnedDamage = 0.1f,
            HardnessThresholdCurveStart = 250,
            HardnessThresholdCurveMid = 500,
            HardnessThresholdCurveEnd = 5001,
            BlockDamageCurveStartMult = 2,
            BlockDamageCurveMidMult = 50,
            BlockDamageCurveEndMult = 100
        };

        /// <summary>
        /// A field, not a property, so CopyFrom, Equals and the console listing all skip it.
        /// </summary>
        public string levelOfRealism = "Hollywood";
        public bool ReturnDamage { get; set; } = true;
        public bool BlockDamageFactor { get; set; } = true;
        /// <summary>
        /// Also a field, so a preset never changes it and it does not count when matching a preset.
        /// </summary>
        public bool loggingEnabled;
        /// <summary>
        /// Lowest fraction of melee damage a block still takes; the menu shows it as 0 to 100
        /// percent.
        /// </summary>
        public float MinDamageDealt { get; set; } = 0;
        /// <summary>
        /// Upper cap on the fraction of the original hit that is returned to the attacker.
        /// </summary>
        public float MaxReturnedDamage { get; set; } = 0.1f;
        /// <summary>
        /// Density thresholds for hardness 0, 0.5 and 1; the menu keeps start &lt; mid &lt; end.
        /// </summary>
        public int HardnessThresholdCurveStart { get; set; } = 250;
        public int HardnessThresholdCurveMid { get; set; } = 500;
        public int HardnessThresholdCurveEnd { get; set; } = 5001;
        /// <summary>
        /// Multiplied by the hit's damage to raise each threshold when BlockDamageFactor is on.
        /// </summary>
        public int BlockDamageCurveStartMult { get; set; } = 2;
        public int BlockDamageCurveMidMult { get; set; } = 50;
        public int BlockDamageCurveEndMult { get; set; } = 100;

        public bool Equals(Config other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Without binding flags this also returns the static LogPrefix, which always compares
            // equal. Floats count as equal within 0.001 rather than needing an exact match.
            var properties = typeof(Config).GetProperties();
            foreach (var prop in properties)
            {
                var value1 = prop.GetValue(this);
                var value2 = prop.GetValue(other);

                if (prop.PropertyType == typeof(float))
                {
                    float floatValue1 = (float)value1;
                    float floatValue2 = (float)value2;
                    if (Math.Abs(floatValue1 - floatValue2) > 0.001f)
                        return false;
                }
                else if (!Equals(value1, value2))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Config);
        }

        public void CopyFrom(Config other)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));

            // The instance-only flags leave out the static LogPrefix, and read-only properties are
            // skipped.
            var properties = typeof(Config).GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (var prop in properties)
            {
                if (!prop.CanWrite) continue;

                var value = prop.GetValue(other);
                prop.SetValue(this, value);
            }
        }

        // override object.GetHashCode
        public override int GetHashCode()
        {
            // Folds each property in turn into one hash by multiply and add; like Equals, it leaves
            // out the loggingEnabled field.
            int hashCode = -120736447;
            hashCode = hashCode * -1521134295 + ReturnDamage.GetHashCode();
            hashCode = hashCode * -1521134295 + BlockDamageFactor.GetHashCode();
            hashCode = hashCode * -1521134295 + MinDamageDealt.GetHashCode();
            hashCode = hashCode * -1521134295 + MaxReturnedDamage.GetHashCode();
            hashCode = hashCode * -1521134295 + HardnessThresholdCurveStart.GetHashCode();
            hashCode = hashCode * -1521134295 + HardnessThresholdCurveMid.GetHashCode();
            hashCode = hashCode * -1521134295 + HardnessThresholdCurveEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + BlockDamageCurveStartMult.GetHashCode();
            hashCode = hashCode * -1521134295 + BlockDamageCurveMidMult.GetHashCode();
            hashCode = hashCode * -1521134295 + BlockDamageCurveEndMult.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(Config left, Config right)
        {
            // Null-aware, so Cfg == preset compares values through Equals rather than references.
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(Config left, Config right)
        {
            return !(left == right);
        }
    }
}
