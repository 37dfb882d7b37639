using Unity_Common_Lib;
using Unity.Classes;

namespace Unity.Commands
{
    class Command_GetInfo : Command
    {
        public Command_GetInfo()
        {
            name = "Get Unit Info";
            keyword = "info";
            description = keyword + " - Returns the system's information";
            tooltip = "Getting unit info";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            Unit unit = Program.Controller.Unit;
            result = unit.getInfo() != null ? unit.getInfo() : "No information available";
            return LOG_TYPE.INFO;
        }
    }
}
