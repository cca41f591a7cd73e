/*
 * Adds the console command "hostilearchitecture reload". It forces Config.Load to reread
 * config.json, then prints every writable public property of Config.current, or a failure note.
 */
using System.Collections.Generic;
using System.Reflection;

namespace HostileArchitecture
{
    public class ConsoleCmdHostileArchitecture : ConsoleCmdAbstract
    {
        public override string[] getCommands()
        {
            return new string[] { "hostilearchitecture" };
        }

        public override string getDescription()
        {
            return "Reloads the HostileArchitecture mod configuration.";
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            // Does nothing, with no message, while GameManager has no adminTools instance.
            if (GameManager.Instance.adminTools == null) return;
            // Exactly one argument, reload, is accepted; anything else prints the usage line.
            if (_params.Count != 1 || _params[0] != "reload")
            {
                SdtdConsole.Instance.Output("Usage: hostilearchitecture reload");
                return;
            }
            if (Config.Load(true))
            {
                SdtdConsole.Instance.Output("HostileArchitecture configuration reloaded.");
                SdtdConsole.Instance.Output("Current configuration:");
                // Fields such as levelOfRealism and loggingEnabled are not listed, since only
                // properties are read.
                foreach (PropertyInfo prop in typeof(Config).GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (prop.CanWrite)
                    {
                        string valueString = prop.GetValue(Config.current)?.ToString() ?? "null";
                        SdtdConsole.Instance.Output($"  {prop.Name}: {valueString}");
                    }
                }
                return;
            }
            SdtdConsole.Instance.Output("Failed to reload HostileArchitecture configuration. Check log for details.");
        }
    }
}
