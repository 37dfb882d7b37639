/*
 * Queues a SYS_RESTART service request with the command manager rather than rebooting here. The
 * result text tells the user the reboot waits for running commands. A false return from
 * QueueServiceRequest is reported as an error.
 */
namespace Unity.Commands
{
    class ServiceRequest_Reboot : Command
    {
        public ServiceRequest_Reboot()
        {
            name = "Reboot PC";
            keyword = "sys_reboot";
            description = keyword + " - Reboots the PC";
            tooltip = "Rebooting PC";
        }
  
        override public Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            if (Program.Controller.CommandManager.QueueServiceRequest(Classes.ServiceRequest.SYS_RESTART))
            {
                result = "System restarting once all commands have finished running";
                return Unity_Common_Lib.LOG_TYPE.MESSAGE;
            } else
            {
                result = "There was an error attempting to queue up a reboot";
                return Unity_Common_Lib.LOG_TYPE.ERROR;
            }
        }
    }
}
