using Unity_Common_Lib;
using Unity.Classes;

namespace Unity.Commands
{
    class Command_GetSysInfo : Command
    {
        public Command_GetSysInfo()
        {
            name = "Get System Info";
            keyword = "sys_info";
            description = keyword + " - Retrieves the machine information from the registry";
            tooltip = "Getting system info";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            Unit unit = Program.Controller.Unit;
            result = unit.getLocalMachineInfo() != null ? unit.getLocalMachineInfo() : "No information available";
            return LOG_TYPE.INFO;
        }
    }
}
