using System;
using System.Threading;
using Unity_Common_Lib;

namespace Unity.SocketCommunicator
{
    internal class SocketMessageHandler
    {
        private SocketMessageHandler()
        {
        }

        /// <summary>
        ///     Asynchronously handles the various messages received by Server Directive Handler
        /// </summary>
        /// <param name="message">Message to Handle</param>
        public static void AsyncHandle(Message message)
        {
            var thread = new Thread(thread_AsyncHandle);
            thread.Name = "Message Handler thread";
            object[] paras = {message};
            thread.Start(paras);
        }

        private static void thread_AsyncHandle(object paras)
        {
            var parasArray = (object[]) paras;
            var message = (Message) parasArray[0];

            // Only UNIT_COMMAND is acted on; any other type ends the thread silently.
            switch (message.Type())
            {
                case "UNIT_COMMAND":
                    Program.Controller.ExecuteCommand(message.PayloadAsString(), message.From());
                    break;
            }
        }
    }
}
