/*
 * Sends a named trigger to a BroadSign player by running its trigger.exe, with an optional
 * duration, and returns the program's standard output as the result. Each argument goes through
 * QuoteArgument so that spaces, quotes and backslashes reach the program unchanged. A missing
 * executable gives a warning; any exception, including a missing first argument, gives an error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Unity.Commands
{
    internal class Command_BroadsignTrigger : Command
    {
        private static readonly string BroadsignTriggerExe = @"C:\Program Files\BroadSign\bsp\bin\trigger.exe";

        public Command_BroadsignTrigger()
        {
            name = "Send trigger to a BroadSign Player";
            keyword = "b_trigger";
            description = keyword + " trigger [duration] - Send a trigger to a BroadSign player. Duration is in ms and defaults to no duration.";
            tooltip = "Sending BroadSign Trigger";
        }

        override public Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            try
            {
                // With an empty args array this throws IndexOutOfRangeException, which the catch
                // below turns into an ERROR result.
                string triggerToSend = args[0];
                string duration = null;

                if (args.Length > 1)
                {
                    duration = args[1];
                }

                if (File.Exists(BroadsignTriggerExe))
                {
                    // With trigger 12 and duration 500 the arguments become "12" -s UNITY-TRIGGER
                    // -r 1 -d "500". The duration is passed as given and is not checked to be a
                    // number.
                    ProcessStartInfo processStartInfo = new ProcessStartInfo(BroadsignTriggerExe, QuoteArgument(triggerToSend) + " -s" + " UNITY-TRIGGER" + " -r" + " 1" + (duration != null? " -d " + QuoteArgument(duration) : ""));
                    processStartInfo.CreateNoWindow = true;
                    processStartInfo.RedirectStandardOutput = true;
                    // Redirecting standard output needs UseShellExecute set to false.
                    processStartInfo.UseShellExecute = false;
                    processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                    Process process = new Process
                    {
                        StartInfo = processStartInfo
                    };
                    process.Start();

                    System.IO.StreamReader streamReader = process.StandardOutput;
                    // ReadToEnd blocks until the trigger program closes its output, with no
                    // timeout.
                    string output = streamReader.ReadToEnd();
                    result = "Trigger \"" + triggerToSend + "\" sent, response: " + output;

                    return Unity_Common_Lib.LOG_TYPE.MESSAGE;

                } else
                {
                    result = "BroadSign does not appear to be installed, cannot send trigger";

                    return Unity_Common_Lib.LOG_TYPE.WARNING;
                }
            } catch (Exception ex)
            {
                result = ex.GetType().Name + " - " + ex.Message;
                UnityController.ExceptionToConsole(ex);

                return Unity_Common_Lib.LOG_TYPE.ERROR;
            }
        }

        /// <summary>
        /// Applies Windows command-line quoting. Backslashes are counted and doubled only when a
        /// quote or the closing quote follows them, and each embedded quote gets one more
        /// backslash. For a\"b the result is "a\\\"b": one counted backslash becomes 1*2+1 = 3
        /// before the quote. A null value gives "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            StringBuilder builder = new StringBuilder("\"");
            int backslashes = 0;

            foreach (char ch in value ?? "")
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }

                builder.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                builder.Append(ch);
            }

            // Trailing backslashes are doubled so they cannot escape the closing quote: C:\dir\
            // becomes "C:\dir\\".
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }
    }
}
