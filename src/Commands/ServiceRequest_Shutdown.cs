/*
 * Queues a SYS_SHUTDOWN service request with the command manager rather than shutting down here.
 * The result text tells the user the shutdown waits for running commands. A false return from
 * QueueServiceRequest is reported as an error.
 */
namespace Unity.Commands
{
    class ServiceRequest_Shutdown : Command
    {
        public ServiceRequest_Shutdown()
        {
            name = "Shutdown PC";
            keyword = "sys_shutdown";
            description = keyword + " - Shutdown the PC";
            tooltip = "Shutting Down PC";
        }
  
        override public Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            if (Program.Controller.CommandManager.QueueServiceRequest(Classes.ServiceRequest.SYS_SHUTDOWN))
            {
                result = "System shutting down once all commands have finished running";
                return Unity_Common_Lib.LOG_TYPE.MESSAGE;
            } else
            {
                result = "There was an error attempting to queue up an shutdown";
                return Unity_Common_Lib.LOG_TYPE.ERROR;
            }
        }

    }
}
