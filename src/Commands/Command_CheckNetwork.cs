using Unity_Common_Lib;
using Unity.Classes;

namespace Unity.Commands {
    class Command_CheckNetwork : Command   {
        public Command_CheckNetwork() {
            name = "Check Network Connection";
            keyword = "chk_network";
            description = keyword + " - Checks network connectivity";
            tooltip = "Checking network connection";
        }
        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext) {
            bool connected = WebUtils.CheckInternetConnection();

            if (connected)
            {
                result = "Network Connection OK!";
                Program.Controller.NetworkConnectionStateChange(connected);
                return LOG_TYPE.SUCCESS;
            }
            else
            {
                result = "Network Connection Lost!";
                Program.Controller.NetworkConnectionStateChange(connected);
                return LOG_TYPE.ERROR;
            }
        }
    }
}
