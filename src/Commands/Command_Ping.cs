using Unity_Common_Lib;
using Unity.SocketCommunicator;

namespace Unity.Commands {
    class Command_Ping : Command
    {
        public Command_Ping() {
            name = "Ping Unity Central";
            keyword = "ping";
            description = keyword + " - Pings Unity Central and tries to reconnect if it can't communicate with it";
            tooltip = "Pinging Unity Central";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            SocketManager manager = Program.Controller.SocketManager;
            if(manager.IsConnected())
            {
                var message = SocketManager.CreateMessage(SocketManager.SERVER_NAME, "PING", true);
                var socketResult = manager.SyncSendMessage(message);

                result = null;

                if(!socketResult.success) {
                    result += "Ping failed to send: " + socketResult.errorMessage;

                    result = null;

                    manager.Callback(socketResult);
                    return LOG_TYPE.ERROR;
                }

                manager.SetExpectingPing();
                result += "Ping sent";
                return LOG_TYPE.SUCCESS;
            }

            result = null;
            return LOG_TYPE.ERROR;
        }
    }
}
