using Unity_Common_Lib;

namespace Unity.Commands
{
    class Command_Help : Command
    {
        public Command_Help()
        {
            name = "Get Command Help";
            keyword = "help";
            description = keyword + " - Provides help for all loaded commands";
            tooltip = "Generating help files";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            result = "\n" + Program.Controller.CommandManager.GetCommandHelp();
            return LOG_TYPE.INFO;
        }
    }
}
