/*
 * Loads the config after a player spawns, only on a host or in offline single player; a load that
 * already succeeded is not repeated.
 */
using HarmonyLib;

namespace HostileArchitecture
{
    [HarmonyPatch]
    public abstract class GameManager_Patches
    {
        [HarmonyPatch(typeof(GameManager), nameof(GameManager.PlayerSpawnedInWorld))]
        [HarmonyFinalizer]
        public static void Finalizer_PlayerSpawnedInWorld()
        {
            if (Utils.IsHost || Utils.IsOfflineSingleplayer)
                Config.Load();
        }
    }
}
