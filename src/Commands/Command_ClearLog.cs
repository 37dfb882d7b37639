using Unity;
using Unity.Data;
using Unity_Common_Lib;

namespace Unity.Commands
{
    class Command_ClearLog : Command
    {
        public Command_ClearLog()
        {
            name = "Clear Log";
            keyword = "clear_log";
            description = keyword + " - Clears all entries in the log";
            tooltip = "Clearing log";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            Program.Controller.MainForm.ClearLog();

            result = null;
            return LOG_TYPE.SUCCESS;
        }
    }
}
