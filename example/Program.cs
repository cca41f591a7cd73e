/*
 * Example host: does the host game's part, and no more, so the mod can be started and used. It
 * loads the mod from its folder (the first argument, by default the built one) and calls InitMod,
 * spawns the player, hands the mod to the Gears stand-in, then reads lines from standard input:
 *   hostilearchitecture reload          any console command that the mod adds
 *   hit ATTACKER MAXDAMAGE DAMAGE [TAG] ATTACKER zombie or player hits a block; TAG by default melee
 *   set SETTING VALUE                   changes a menu setting as a user would
 */
using System.Reflection;
using GearsStandIn;

string modFolder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "../../../../Mods/HostileArchitecture"));
Assembly assembly = Assembly.LoadFrom(Path.Combine(modFolder, "HostileArchitecture.dll"));
Type[] types = assembly.GetTypes();
var modApi = (IModApi)Activator.CreateInstance(types.First(t => typeof(IModApi).IsAssignableFrom(t)));
modApi.InitMod(new Mod { Path = modFolder });

Utils.IsOfflineSingleplayer = true;
GameManager.Instance = new GameManager { adminTools = new AdminTools() };
GameManager.Instance.PlayerSpawnedInWorld();
GearsMenu menu = GearsMenu.Load(modFolder, assembly);

List<ConsoleCmdAbstract> commands = types.Where(t => t.IsSubclassOf(typeof(ConsoleCmdAbstract)) && !t.IsAbstract)
    .Select(t => (ConsoleCmdAbstract)Activator.CreateInstance(t)).ToList();
var world = new WorldBase();

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    try
    {
        ConsoleCmdAbstract command = commands.FirstOrDefault(c => c.getCommands().Contains(words[0]));
        if (command != null)
            command.Execute(words.Skip(1).ToList(), new CommandSenderInfo());
        else if (words[0] == "hit" && words.Length is 4 or 5 && words[1] is "zombie" or "player")
            Hit(words[1], int.Parse(words[2]), int.Parse(words[3]), words.Length == 5 ? words[4] : ItemActionAttack.MeleeTag);
        else if (words[0] == "set" && words.Length == 3)
        {
            menu.GetSetting(words[1]).Change(words[2]);
            foreach (MenuSetting setting in menu.Settings)
                Console.WriteLine($"  {setting.Name}: {setting.CurrentValue}{(setting.Enabled ? "" : " (disabled)")}");
        }
        else
            Console.WriteLine("Commands: " + string.Join(", ", commands.SelectMany(c => c.getCommands())) + ", hit zombie|player MAXDAMAGE DAMAGE [WEAPONTAG], set SETTING VALUE");
    }
    catch (Exception e) when (e is FormatException or ArgumentException or InvalidOperationException)
    {
        Console.WriteLine(e.Message);
    }
}

void Hit(string attackerName, int maxDamage, int damage, string weaponTag)
{
    Entity attacker = attackerName == "player" ? new EntityPlayer() : new Entity();
    attacker.LocalizedEntityName = attackerName;
    world.Entities[1] = attacker;
    var block = new Block { MaxDamage = maxDamage };
    int taken = block.DamageBlock(world, damage, 1, new ItemActionAttack.AttackHitInfo { WeaponTypeTag = weaponTag });
    Console.WriteLine($"The block took {taken} of {damage}; the {attackerName}'s health is {attacker.Health}.");
}
