using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Unity_Common_Lib;

namespace Unity.Commands
{
    /// <summary>
    /// Runs a program and waits for it; a bare file name is looked for in the downloads folder.
    /// </summary>
    class Command_Process : Command
    {
        public Command_Process()
        {
            name = "Run Process";
            keyword = "process";
            description = keyword + " program [args] - Runs a program (a bare name from the downloads folder) and waits for it to exit.";
            tooltip = "Running process";
        }

        public override LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            try
            {
                string fileName = args[0];

                if (Path.GetFileName(fileName) == fileName)
                {
                    fileName = Path.Combine(Command_DownloadFile.DOWNLOAD_STORE_PATH, fileName);
                }

                ProcessStartInfo processStartInfo = new ProcessStartInfo(fileName, string.Join(" ", args.Skip(1)));
                processStartInfo.UseShellExecute = false;

                using (Process process = Process.Start(processStartInfo))
                {
                    process.WaitForExit();
                    result = fileName + " exited with code " + process.ExitCode;

                    return process.ExitCode == 0 ? LOG_TYPE.SUCCESS : LOG_TYPE.ERROR;
                }
            }
            catch (Exception e)
            {
                result = e.GetType().Name + " - " + e.Message;
                UnityController.ExceptionToConsole(e);
                return LOG_TYPE.ERROR;
            }
        }
    }
}
