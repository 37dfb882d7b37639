/*
 * Maps a first argument of reinstall, uninstall or restart, matched without regard to case, to the
 * matching call on the controller's Splashtop manager and reports back a status line. Each branch
 * returns SUCCESS with a message saying the action is under way, unless the call throws, in which
 * case it returns an error message and ERROR. Any other word gives an invalid-parameters error.
 */
using System;
using Unity_Common_Lib;

namespace Unity.Commands
{
    class Command_Splashtop : Command
    {
        public Command_Splashtop()
        {
            name = "Splashtop Management";
            keyword = "splashtop";
            description = keyword + " [reinstall] [restart] - Reinstall/ Restart splashtop.";
            tooltip = "Reinstall or Restart Splashtop.";
        }

        public override LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            if (args[0].Equals("reinstall", StringComparison.OrdinalIgnoreCase))
            {
                string resultString = "";
                LOG_TYPE type = Unity_Common_Lib.LOG_TYPE.SUCCESS;

                try
                {
                    // The result only says the action was begun; success here means the call
                    // returned without throwing.
                    Program.Controller.Splashtop.ReinstallSplashtop(true);
                    resultString = "Reinstalling Splashtop ...";
                }
                catch (Exception)
                {
                    resultString = "Error Reinstalling Splashtop!";
                    type = LOG_TYPE.ERROR;
                }

                result = resultString;
                return type;
            }
            else if (args[0].Equals("uninstall", StringComparison.OrdinalIgnoreCase))
            {
                string resultString = "";
                LOG_TYPE type = Unity_Common_Lib.LOG_TYPE.SUCCESS;

                try
                {
                    Program.Controller.Splashtop.UninstallSplashtop();
                    resultString = "Uninstalling Splashtop ...";
                }
                catch (Exception)
                {
                    resultString = "Error Uninstalling Splashtop!";
                    type = LOG_TYPE.ERROR;
                }

                result = resultString;
                return type;
            }
            else if (args[0].Equals("restart", StringComparison.OrdinalIgnoreCase))
            {
                string resultString = "";
                LOG_TYPE type = Unity_Common_Lib.LOG_TYPE.SUCCESS;

                try
                {
                    Program.Controller.Splashtop.RestartSplashtop();
                    resultString = "Restarting Splashtop ...";
                }
                catch (Exception)
                {
                    resultString = "Error Restarting Splashtop!";
                    type = LOG_TYPE.ERROR;
                }

                result = resultString;
                return type;
            }

            // Reached for any first argument not matched above.
            result = "Invalid Splashtop Parameters given!";
            return LOG_TYPE.ERROR;
        }
    }
}
