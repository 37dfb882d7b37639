using Unity_Common_Lib;
using System;
using MinimalisticTelnet;

namespace Unity.Commands
{
    class Command_BroadsignPush : Command
    {
        public Command_BroadsignPush()
        {
            name = "Force Broadsign to push request";
            keyword = "push";
            description = keyword + " - Force Broadsign to push request.";
            tooltip = "Sending BroadSign Trigger";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            String returnResult;

            try
            {
                returnResult = PushBroadSign();

                result = returnResult;

                return LOG_TYPE.INFO;
            }
            catch (Exception e)
            {
                result = e.GetType().Name + " - " + e.Message;

                UnityController.ExceptionToConsole(e);
                return LOG_TYPE.ERROR;
            }
        }

        private static String PushBroadSign()
        {
            TelnetConnection tc = new TelnetConnection("127.0.0.1", 2323);

            if (tc.IsConnected)
            {
                string s = tc.Read().TrimEnd();
                s = s.Substring(s.Length - 1, 1);

                if (s != "$" && s != ">")
                {
                    throw new Exception("Connection failed");
                }

                tc.WriteLine("clear");

                String s2 = tc.Read();

                if (!s2.ToLower().Contains("clear requests command completed")) {
                    throw new Exception("Unable to clear existing requests");
                }


                tc.WriteLine("push");

                s2 = tc.Read();

                if (!s2.ToLower().Contains("push requests command completed"))
                {
                    throw new Exception("Unable to clear existing requests");
                }

            }
            else
            {
                throw new Exception("Unable to connect to BroadSign Player");
            }

            return "BroadSign Pushed";
        }
    }
}
