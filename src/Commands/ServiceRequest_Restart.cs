/*
 * Queues a RESTART service request with the command manager rather than restarting here. The
 * result text tells the user the restart waits for running commands. A false return from
 * QueueServiceRequest is reported as an error.
 */
namespace Unity.Commands
{
    class ServiceRequest_Restart : Command
    {
        public ServiceRequest_Restart()
        {
            name = "Restart Unity";
            keyword = "restart";
            description = keyword + " - Restarts Unity";
            tooltip = "Restarting Unity";
        }
  
        override public Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            if (Program.Controller.CommandManager.QueueServiceRequest(Classes.ServiceRequest.RESTART))
            {
                result = "Application restarting once all commands have finished running";
                return Unity_Common_Lib.LOG_TYPE.MESSAGE;
            } else
            {
                result = "There was an error attempting to queue up a restart";
                return Unity_Common_Lib.LOG_TYPE.ERROR;
            }
        }
    }
}
