/*
 * Starts the bootstrapper in update mode and then asks the controller to exit so the files can be
 * replaced. The bootstrapper receives this process's id so it can wait for the exit. The exit runs
 * through the keyword registered for ServiceRequest_Exit, so it follows the same queued path as a
 * typed exit.
 */
using System.Diagnostics;
using System.IO;

namespace Unity.Commands
{
    class Command_UpdateCheck : Command
    {
        /// <summary>
        /// Resolved once, when the type is first used, from Program.RootPath as
        /// &lt;root&gt;\bin\UnityBootstrap.exe.
        /// </summary>
        private static readonly string BootstrapperPath = Path.Combine(Program.RootPath, "bin", "UnityBootstrap.exe");

        public Command_UpdateCheck()
        {
            name = "Check For Application Updates";
            keyword = "update";
            description = keyword + " - Checks for and installs the latest version of Unity";
            tooltip = "Checking for updates";
        }

        override public Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            // For a process id of 4120 the bootstrapper gets the arguments mode=update wait=4120.
            var thisId = Process.GetCurrentProcess().Id;

            if (File.Exists(BootstrapperPath))
            {
                // The exit is requested only after Process.Start returns, and the bootstrapper
                // runs from its own bin folder.
                Process.Start(new ProcessStartInfo(BootstrapperPath, "mode=update wait=" + thisId)
                    { WorkingDirectory = Path.GetDirectoryName(BootstrapperPath) });

                // Quit running Unity
                Program.Controller.ExecuteCommand(Program.Controller.CommandManager.GetCommandKeyword(typeof(ServiceRequest_Exit)));

                result = "The application will now restart and attempt to update itself!";
                return Unity_Common_Lib.LOG_TYPE.COMPLETE;
            } else
            {
                // When the bootstrapper is missing, no exit is requested and the application keeps
                // running.
                result = "Cannot update due to missing UnityBootstrapper.exe in \"" + BootstrapperPath + "\"";
                return Unity_Common_Lib.LOG_TYPE.ERROR;
            }
        }
    }
}
