/*
 * Queues an EXIT service request with the command manager instead of exiting here. The result text
 * tells the user the exit waits for running commands. A false return from QueueServiceRequest is
 * reported as an error.
 */
namespace Unity.Commands
{
    class ServiceRequest_Exit : Command
    {
        public ServiceRequest_Exit()
        {
            name = "Exit Unity";
            keyword = "exit";
            description = keyword + " - Closes Unity";
            tooltip = "Shutting Down Unity";
        }
  
        override public Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            if (Program.Controller.CommandManager.QueueServiceRequest(Classes.ServiceRequest.EXIT))
            {
                result = "Application exiting once all commands have finished running";
                return Unity_Common_Lib.LOG_TYPE.MESSAGE;
            } else
            {
                result = "There was an error attempting to queue up an exit";
                return Unity_Common_Lib.LOG_TYPE.ERROR;
            }
        }
    }
}
