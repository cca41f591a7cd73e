/*
 * The mod's entry point: the host game creates a Mod for the mod's folder and calls InitMod, which
 * keeps the Mod, so Config.Load can find config.json, and applies every Harmony patch in this
 * assembly.
 */
using System.Reflection;
using HarmonyLib;

namespace HostileArchitecture
{
    public class HostileArchitecture : IModApi
    {
        public static Mod mod;

        public void InitMod(Mod _modInstance)
        {
            mod = _modInstance;
            new Harmony("HostileArchitecture").PatchAll(Assembly.GetExecutingAssembly());
        }
    }
}
