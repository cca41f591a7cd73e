/*
 * Scales the melee damage that non-player entities deal to blocks by the block's hardness, and
 * hits the attacker back. The Harmony prefix on Block.DamageBlock lowers the damage and keeps the
 * unscaled amount in __state. The postfix reads that amount and deals a capped share of it to the
 * attacker's arms. Hardness is the block's damage capacity per cell, placed on a three-point curve
 * whose thresholds come from Config.current.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace HostileArchitecture
{
    [HarmonyPatch]
    public abstract class Block_Patches
    {
        private static Config Cfg { get => Config.current; set => Config.current = value; }

        public static string LogPrefix => Config.LogPrefix;

        // Make sure this is treated as a melee attack.
        [HarmonyPrefix]
        [HarmonyPatch(typeof(Block), nameof(Block.DamageBlock))]
        public static void Prefix_DamageBlock(WorldBase _world, ref int _damagePoints, int _entityIdThatDamaged, ItemActionAttack.AttackHitInfo _attackHitInfo, ref Block __instance, out int __state)
        {
            // Set before any early return, so the postfix always sees the unscaled damage.
            __state = _damagePoints;
            if (_attackHitInfo == null)
                return;
            
            Entity entity = _world.GetEntity(_entityIdThatDamaged);
            if (entity is EntityPlayer || !_attackHitInfo.WeaponTypeTag.Equals(ItemActionAttack.MeleeTag))
                return;
            
            float hardness = GetRelativeHardness(__instance, _damagePoints);
            // Harder blocks take less damage. For example, hardness 0.25 leaves strength 0.75, so
            // 20 damage becomes CeilToInt(15) = 15. MinDamageDealt is the floor: with 0.01, a
            // fully hard block still takes CeilToInt(0.2) = 1.
            float strength = 1 - hardness;
            if (strength < Cfg.MinDamageDealt)
                strength = Cfg.MinDamageDealt;
            _damagePoints = Mathf.CeilToInt(_damagePoints * strength);
            if (Cfg.loggingEnabled)
                Debug.Log($"{LogPrefix} {entity.LocalizedEntityName} hit {__instance.localizedBlockName} for {_damagePoints}/{__state} ({hardness} hardness)");
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(Block), nameof(Block.DamageBlock))]
        public static void Postfix_DamageBlock(WorldBase _world, int _entityIdThatDamaged, ItemActionAttack.AttackHitInfo _attackHitInfo, ref Block __instance, int __state)
        {
            // The postfix runs even when the prefix returned early, so it repeats the player and
            // melee checks. A hit that carried no damage returns nothing.
            if (!Cfg.ReturnDamage || _attackHitInfo == null || __state < 1)
                return;

            Entity entity = _world.GetEntity(_entityIdThatDamaged);
            if (entity is EntityPlayer || !_attackHitInfo.WeaponTypeTag.Equals(ItemActionAttack.MeleeTag))
                return;

            var source = new DamageSource(EnumDamageSource.External, EnumDamageTypes.Crushing)
            {
                bodyParts = EnumBodyPartHit.LeftArm | EnumBodyPartHit.RightArm
            };
            float hardness = GetRelativeHardness(__instance, __state);
            // The returned fraction equals the hardness, capped by MaxReturnedDamage. For example,
            // hardness 0.25 on an original 20 gives CeilToInt(5) = 5 with a cap of 1, and 2 with
            // the cap of 0.1.
            float strength = 1 - (1 - hardness);
            if (strength > Cfg.MaxReturnedDamage)
                strength = Cfg.MaxReturnedDamage;
            int damagePoints = Mathf.CeilToInt(__state * strength);
            entity.DamageEntity(source, damagePoints, _attackHitInfo.isCriticalHit, 1f);
            if (Cfg.loggingEnabled)
                Debug.Log($"{LogPrefix} {entity.LocalizedEntityName} took {damagePoints}/{__state} ({hardness} hardness)");
        }

        /// <summary>
        /// Gets the size of a block in blocks.
        /// </summary>
        /// <param name="block">Block to get size for.</param>
        /// <returns>Block size in blocks.</returns>
        public static int GetSize(Block block)
        {
            // Multi-block dimensions are multiplied, so 1x2x1 gives 2, and Math.Max keeps the
            // divisor in GetDensity at least 1.
            int size = 1;
            if (block.isMultiBlock)
            {
                Vector3i dims = block.multiBlockPos.dim;
                size = dims.x * dims.y * dims.z;
            }
            return Math.Max(1, size);
        }

        public static int GetDensity(Block block)
        {
            // Capacity is divided by the number of cells, so a large multi-block does not read as
            // harder just for its size.
            return Mathf.CeilToInt((float)block.MaxDamage / GetSize(block));
        }

        public static float GetRelativeHardness(Block block, int damage)
        {
            // With BlockDamageFactor off, the configured thresholds are used as they are. With it
            // on, a strong hit raises them: 20 damage lifts mid to max(500, 20*50) = 1000, so the
            // same block reads as softer.
            damage = Cfg.BlockDamageFactor ? damage : 0;
            int curveStart = Mathf.Max(Cfg.HardnessThresholdCurveStart, damage * Cfg.BlockDamageCurveStartMult);
            int curveMid = Mathf.Max(Cfg.HardnessThresholdCurveMid, damage * Cfg.BlockDamageCurveMidMult);
            int curveEnd = Mathf.Max(Cfg.HardnessThresholdCurveEnd, damage * Cfg.BlockDamageCurveEndMult);
            int density = GetDensity(block);
            return NormalizeWithMidpoint(density, curveStart, curveMid, curveEnd);
        }

        public static float NormalizeWithMidpoint(float value, float s, float m, float e)
        {
            // Values outside s..e clamp to 0 or 1. The range s..m maps onto 0..0.5 and m..e onto
            // 0.5..1, so with 250/500/5001 a density of 375 gives 0.25.
            value = Mathf.Clamp(value, s, e);
            if (value <= m)
                return 0.5f * ((value - s) / (m - s));
            return 0.5f + 0.5f * ((value - m) / (e - m));
        }

    }
}
