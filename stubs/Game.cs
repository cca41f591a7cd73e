/*
 * Stand-in for the host game's API (the game itself can't be had here): only the members that the
 * mod and the example host call, doing the plainest work that lets the mod run.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public interface IModApi
{
    void InitMod(Mod _modInstance);
}

/// <summary>A loaded mod; Path is its folder.</summary>
public class Mod
{
    public string Path;
}

public struct Vector3i
{
    public int x, y, z;

    public Vector3i(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}

public class MultiBlockArray
{
    public Vector3i dim;
}

public class Block
{
    public string localizedBlockName = "block";
    public bool isMultiBlock;
    public MultiBlockArray multiBlockPos;
    public int MaxDamage;

    /// <summary>Returns the damage that the block takes: the given one, after the mod's prefix.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int DamageBlock(WorldBase _world, int _damagePoints, int _entityIdThatDamaged, ItemActionAttack.AttackHitInfo _attackHitInfo)
    {
        return _damagePoints;
    }
}

public class WorldBase
{
    public readonly Dictionary<int, Entity> Entities = new Dictionary<int, Entity>();

    public Entity GetEntity(int _id)
    {
        return Entities.TryGetValue(_id, out Entity entity) ? entity : null;
    }
}

public class Entity
{
    public string LocalizedEntityName = "entity";
    public int Health = 100;

    public int DamageEntity(DamageSource _damageSource, int _strength, bool _criticalHit, float _impulseScale)
    {
        Health -= _strength;
        return _strength;
    }
}

public class EntityPlayer : Entity
{
}

public enum EnumDamageSource { External }

public enum EnumDamageTypes { Crushing }

[Flags]
public enum EnumBodyPartHit { None = 0, LeftArm = 1, RightArm = 2 }

public class DamageSource
{
    public EnumDamageSource damageSource;
    public EnumDamageTypes damageType;
    public EnumBodyPartHit bodyParts;

    public DamageSource(EnumDamageSource _damageSource, EnumDamageTypes _damageType)
    {
        damageSource = _damageSource;
        damageType = _damageType;
    }
}

public class ItemActionAttack
{
    public const string MeleeTag = "melee";

    public class AttackHitInfo
    {
        public string WeaponTypeTag = MeleeTag;
        public bool isCriticalHit;
    }
}

public class AdminTools
{
}

public class GameManager
{
    public static GameManager Instance;
    public static bool IsDedicatedServer;
    public AdminTools adminTools;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlayerSpawnedInWorld()
    {
    }
}

/// <summary>The host's own state, which the host sets.</summary>
public static class Utils
{
    public static bool IsHost;
    public static bool IsOfflineSingleplayer;
}

public class CommandSenderInfo
{
}

public abstract class ConsoleCmdAbstract
{
    public abstract string[] getCommands();

    public abstract string getDescription();

    public abstract void Execute(List<string> _params, CommandSenderInfo _senderInfo);
}

public class SdtdConsole
{
    public static readonly SdtdConsole Instance = new SdtdConsole();

    public void Output(string _line)
    {
        Console.WriteLine(_line);
    }
}
