/*
 * Checks the mod's block-damage patch end to end: each test hits a stub Block through Host.Hit and
 * reads back the damage the block took and the attacker's Health. Config.current is static and
 * shared, so the constructor calls Host.Reset and every test starts from the Hollywood preset with
 * logging off. Each test then changes single Config fields to show one rule at a time.
 */
using HarmonyLib;
using Xunit;

namespace HostileArchitecture.Tests
{
    public class BlockTests
    {
        public BlockTests() => Host.Reset();

        [Fact]
        public void InitMod_KeepsTheModAndAppliesEveryPatch()
        {
            // InitMod ran once, in Host's static constructor; Assert.Single on each patch list
            // would fail if the patches had been applied a second time.
            Assert.Equal(Host.ModFolder, global::HostileArchitecture.HostileArchitecture.mod.Path);
            Patches damageBlock = Harmony.GetPatchInfo(typeof(Block).GetMethod(nameof(Block.DamageBlock)));
            Assert.Single(damageBlock.Prefixes);
            Assert.Single(damageBlock.Postfixes);
            Assert.Single(Harmony.GetPatchInfo(typeof(GameManager).GetMethod(nameof(GameManager.PlayerSpawnedInWorld))).Finalizers);
        }

        [Fact]
        public void ZombieMeleeHit_IsScaledByHardness_AndLogged()
        {
            Config.current.loggingEnabled = true;
            int taken = 0;
            // Host.Output captures the console, where the stub Debug.Log writes; under Hollywood,
            // 20 points on a 5000-point block come to 1.
            string log = Host.Output(() => taken = Host.Hit(new Entity { LocalizedEntityName = "zombie" }, new Block { MaxDamage = 5000 }, 20));
            Assert.Equal(1, taken);
            Assert.Contains("zombie hit block for 1/20", log);
        }

        [Fact]
        public void ZombieMeleeHit_ReturnsCappedShareToTheAttacker()
        {
            var zombie = new Entity();
            Host.Hit(zombie, new Block { MaxDamage = 5000 }, 20);
            // The stub Entity starts at 100 Health and DamageEntity subtracts its strength, so 98
            // means 2 points came back to the attacker.
            Assert.Equal(98, zombie.Health);
        }

        [Fact]
        public void PlayerNonMeleeAndUntaggedHits_AreUntouched()
        {
            var player = new EntityPlayer();
            var zombie = new Entity();
            Assert.Equal(20, Host.Hit(player, new Block { MaxDamage = 5000 }, 20));
            Assert.Equal(20, Host.Hit(zombie, new Block { MaxDamage = 5000 }, 20, "ranged"));
            // A null AttackHitInfo goes straight to the patched method and still leaves the 20
            // points whole.
            Assert.Equal(20, new Block { MaxDamage = 5000 }.DamageBlock(Host.World, 20, 7, null));
            Assert.Equal(100, player.Health);
            Assert.Equal(100, zombie.Health);
        }

        [Fact]
        public void MinDamageDealt_FloorsTheScaledDamage()
        {
            Config.current.MinDamageDealt = 0.5f;
            // With a floor of half the hit, 20 points can't drop below 10.
            Assert.Equal(10, Host.Hit(new Entity(), new Block { MaxDamage = 5000 }, 20));
        }

        [Fact]
        public void BlockDamageFactor_RaisesTheThresholdsByTheHit()
        {
            // On: mid rises to 20 * 50 = 1000, so a 1000 block is half hard; off: a little harder.
            Assert.Equal(10, Host.Hit(new Entity(), new Block { MaxDamage = 1000 }, 20));
            Config.current.BlockDamageFactor = false;
            Assert.Equal(9, Host.Hit(new Entity(), new Block { MaxDamage = 1000 }, 20));
        }

        [Fact]
        public void MultiBlock_IsMeasuredPerCell()
        {
            // 2000 points over a 2 x 1 x 1 footprint are 1000 per cell, so this hit matches the
            // 1000-point block of the previous test (10), while a plain 2000-point block takes 8.
            var multiBlock = new Block { MaxDamage = 2000, isMultiBlock = true, multiBlockPos = new MultiBlockArray { dim = new Vector3i(2, 1, 1) } };
            Assert.Equal(10, Host.Hit(new Entity(), multiBlock, 20));
            Assert.Equal(8, Host.Hit(new Entity(), new Block { MaxDamage = 2000 }, 20));
        }

        [Fact]
        public void Curve_ClampsOutsideItsEnds_AndSplitsAtTheMidpoint()
        {
            // With start 250, mid 500 and end 5001: 375 is halfway from start to mid and gives
            // 0.25, and 2750.5 is halfway from mid to end and gives 0.75, so each half of the
            // range fills half of 0 to 1; values past the ends give 0 and 1.
            Assert.Equal(0f, Block_Patches.NormalizeWithMidpoint(100, 250, 500, 5001));
            Assert.Equal(0.25f, Block_Patches.NormalizeWithMidpoint(375, 250, 500, 5001));
            Assert.Equal(0.75f, Block_Patches.NormalizeWithMidpoint(2750.5f, 250, 500, 5001));
            Assert.Equal(1f, Block_Patches.NormalizeWithMidpoint(9999, 250, 500, 5001));
        }

        [Fact]
        public void ReturnedDamage_IsNoneWhenOff_AndCappedByMaxReturnedDamage()
        {
            var zombie = new Entity();
            // With ReturnDamage off the zombie keeps its 100 Health; the same zombie is reused
            // below, so 80 there is a 20-point loss.
            Config.current.ReturnDamage = false;
            Host.Hit(zombie, new Block { MaxDamage = 5000 }, 20);
            Assert.Equal(100, zombie.Health);

            // Newtonian's cap of 1 returns nearly the whole hit from a block this hard.
            Config.current.CopyFrom(Config.presetNewtonian);
            Host.Hit(zombie, new Block { MaxDamage = 5000 }, 20);
            Assert.Equal(80, zombie.Health);
        }
    }
}
