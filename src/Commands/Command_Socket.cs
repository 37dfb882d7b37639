/*
 * Sends one message to a given IP address and port through a one-off socket client and hands back
 * the reply text. Execute expects the IP, port and message as its first three arguments, and
 * ExecuteNoThread runs it on a fresh instance so it can be called statically.
 */
namespace Unity.Commands
{
    using System;
    using Unity.SocketCommunicator.SocketClient;
    using Unity_Common_Lib;

    class Command_Socket : Command
    {
        public Command_Socket()
        {
            this.name = "Write Socket Command.";
            this.keyword = "socket";
            this.description = (this.keyword + " [ip] [port] [message] - Writes a socket message to the stated IP + Port. ");
            this.tooltip = "Writing socket command";
        }

        public static LOG_TYPE ExecuteNoThread(string[] args, out string result)
        {
            return new Command_Socket().Execute(args, out result, "");
        }

        public override LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            bool success = false;
            string str = "";

            try
            {
                // Fewer than three arguments, a port that does not convert to an int, or any
                // exception all end as ERROR with whatever text was read, often empty.
                if (args.Length > 2)
                {
                    Program.Controller.Log("Sending a Socket Command to: " + args[0], LOG_TYPE.WARNING);
                    bool timedOut;
                    str = SynchronousSocketClient.SendOneoffSocketMessage(args[0], Convert.ToInt32(args[1]), args[2], out timedOut);
                    // Success needs a non-empty reply and no timeout; a reply that came back with
                    // a timeout is still returned, but as ERROR.
                    if ((str != "") && !timedOut)
                    {
                        success = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            if (success)
            {
                result = str;
                return LOG_TYPE.SUCCESS;
            }
            result = str;
            return LOG_TYPE.ERROR;
        }
    }
}
