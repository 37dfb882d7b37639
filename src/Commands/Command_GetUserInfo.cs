using Unity_Common_Lib;
using Unity.Classes;

namespace Unity.Commands
{
    class Command_GetUserInfo : Command
    {
        public Command_GetUserInfo()
        {
            name = "Get User Info";
            keyword = "usr_info";
            description = keyword + " - Retrieves the current user information from the registry";
            tooltip = "Getting user info";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            Unit unit = Program.Controller.Unit;
            result = unit.getCurrentUserInfo() != null ? unit.getCurrentUserInfo() : "No information available";
            return LOG_TYPE.INFO;
        }
    }
}
