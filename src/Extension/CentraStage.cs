/*
 * Makes sure the CentraStage agent is present on the PC. Init checks whether it is installed, then
 * downloads and installs it if missing, or reinstalls it when the force-install setting is on. The
 * download runs on one background thread that issues Command_DownloadFile through the controller's
 * command manager; its callback then starts the installer through Command_Process. If the
 * location-specific download fails, it may retry once from the "Default" folder. Reinstalling
 * first runs the uninstaller found under Program Files and waits for it to exit.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Unity.Config;
using Unity.Classes;
using Unity.Commands;
using Unity_Common_Lib;

namespace Unity.Extension
{
    class CentraStage
    {
        static string centraStagePrefixPath = "centraStage/";
        /// <summary>
        /// Serves both as the last segment of the download URL and as the bare file name handed to
        /// Command_Process, so the downloaded file and the launched installer share this name.
        /// </summary>
        private static string CentraStageEXE = "centrastage.exe";
        static string CentraStageProgramDataPath = @"C:\ProgramData\CentraStage\";
        static string CentraStageProgramFiles86Path = @"C:\Program Files (x86)\CentraStage\";
        static string CentraStageProgramFiles64Path = @"C:\Program Files\CentraStage\";
        static string CentraStageUninstallEXE = "uninst.exe";

        /// <summary>
        /// Holds the last download thread; DownloadAndInstallCentraStage checks it so only one
        /// download runs at a time.
        /// </summary>
        private Thread _centralStageThread;
        private static CommandCompleteDelegate bt;

        // Thread Locking
        private object _thisLock = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        public CentraStage()
        {

        }

        //
        // Init
        //
        public void Init()
        {
            // A failed install check counts as not installed, so an exception there also leads to
            // a download.
            if (!IsCentralStageInstalled())
            {
                try
                {
                    Program.Controller.Log("CentralStage not installed on the PC.", LOG_TYPE.DEBUG);
                    DownloadAndInstallCentraStage();
                }
                catch (Exception e)
                {
                    Program.Controller.Log("UnityController: Unable to Show RGB Form: " + e.Message, LOG_TYPE.GENERAL);
                }
            }
            else
            {
                // An existing install is replaced only when the setting is exactly 1; any other
                // value leaves it alone.
                if (Settings.centraStageForceInstall == 1)
                {
                    DownloadAndInstallCentraStage(true);
                }
            }
        }

        //
        // DownloadAndInstallCentraStage
        //
        public void DownloadAndInstallCentraStage(bool reinstall = false)
        {

            try
            {
                // Only launch as thread if no other thread is running
                if (_centralStageThread == null || !_centralStageThread.IsAlive)
                {
                    _centralStageThread = new Thread(() => DownloadAndInstallCentraStageThread(reinstall));
                    _centralStageThread.Name = "CentraStage Thread";
                    _centralStageThread.Start();
                }
            }
            catch (Exception e)
            {
                Program.Controller.Log("CentraStage. DownloadAndInstallCentraStage Exception: " + e.Message, LOG_TYPE.ERROR);
            }
        }

        //
        // DownloadAndInstallCentraStageThread
        //
        private void DownloadAndInstallCentraStageThread(bool reinstall = false)
        {
            // Ensure thread safety
            lock (_thisLock)
            {
                try
                {
                    // Read once before the download. The value 1 is the only one that enables the
                    // fallback retry in the callback below.
                    int centraStageAltLocation = Unit.UnitCentraStageSwitchToDefault();
                    Program.Controller.Log("CentralStage Default-Switch Value = " + centraStageAltLocation.ToString(), LOG_TYPE.GENERAL);
                    // An empty group code falls back to the "Default" folder. For example, with
                    // group "ABC" the relative path becomes Settings.centrastagePath +
                    // "ABC/centrastage.exe", and with no group it becomes Settings.centrastagePath
                    // + "Default/centrastage.exe".
                    string locationCode = Unit.getLocationGroupCode();
                    if (locationCode == "")
                    {
                        // This means this is a default unity install, so switch to default centrastage location
                        locationCode = "Default";
                    }

                    string centrastageURIPath = WebUtils.buildApiURL(Settings.centrastagePath + locationCode + "/" + CentraStageEXE).AbsoluteUri;
                    Program.Controller.Log("CentralStage Download Path: " + centrastageURIPath, LOG_TYPE.GENERAL);


                    // The command string is the download command's keyword, a space, then the
                    // absolute URL. The callback is treated as a success only when success is true
                    // and the result type is SUCCESS.
                    Program.Controller.CommandManager.ExecuteCommand(Program.Controller.CommandManager.GetCommandKeyword(typeof(Command_DownloadFile)) + " " + centrastageURIPath, (success, result, type) =>
                    {

                        // Download Attempt-1
                        if (success && type == LOG_TYPE.SUCCESS)
                        {
                            Program.Controller.Log("CentraStage has been downloaded!", type);
                            if (reinstall)
                            {
                                ForceInstallCentraStage(true);
                            }
                            else
                            {
                                InstallCentraStage();
                            }
                        }
                        else // Download Attempt-2
                        {
                            // The retry swaps only the location folder and rebuilds the URL from
                            // the same setting and file name. If the first attempt already used
                            // "Default", the same URL is requested again.
                            if (centraStageAltLocation == 1)
                            {

                                locationCode = "Default";
                                centrastageURIPath = WebUtils.buildApiURL(Settings.centrastagePath + locationCode + "/" + CentraStageEXE).AbsoluteUri;
                                Program.Controller.Log("Failed to download CentraStage, so retrying to download the 'Default' CentraStage: " + centrastageURIPath, type);


                                // The fallback download always ends in a plain install and never
                                // in ForceInstallCentraStage, even when reinstall was requested.
                                Program.Controller.CommandManager.ExecuteCommand(Program.Controller.CommandManager.GetCommandKeyword(typeof(Command_DownloadFile)) + " " + centrastageURIPath, (success2, result2, type2) =>
                                {
                                    if (success2 && type2 == LOG_TYPE.SUCCESS)
                                    {
                                        Program.Controller.Log("CentraStage has been downloaded!", type2);
                                        InstallCentraStage();
                                    }
                                    else
                                    {
                                        Program.Controller.Log("Unable to download CentraStage!", type2);
                                    }
                                });


                            }
                            else
                            {
                                Program.Controller.Log("Unable to download CentraStage!", LOG_TYPE.ERROR);
                            }
                        }


                    });



                }
                catch (Exception e)
                {
                    Program.Controller.Log("DownloadAndInstallCentraStage, Exception: " + e.Message, LOG_TYPE.GENERAL);
                }
            }

        }


        //
        // IsCentralStageInstalled
        //
        private bool IsCentralStageInstalled()
        {
            try {
                // Looks the agent up by the lowercase name "centrastage". True is returned only
                // when that lookup succeeds without throwing.
                if (GlobalDeclaration.IsApplicationInstalled("centrastage"))
                {
                    Program.Controller.Log("CentraStage already installed on the PC", LOG_TYPE.SUCCESS);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("IsCentralStageInstalled. Exception: " + ex.Message, LOG_TYPE.ERROR);
            }
            return false;
        }

        //
        // InstallCentraStage
        //
        private void InstallCentraStage()
        {
            try {
                // Launches the downloaded file by its bare name, so it relies on the process
                // command finding it where the download command saved it.
                Program.Controller.CommandManager.ExecuteCommand(Program.Controller.CommandManager.GetCommandKeyword(typeof(Command_Process)) + " " + CentraStageEXE, (success, result, type) =>
                {
                    // Only a SUCCESS result counts as installed. ERROR and every other result type
                    // are logged as the same failure.
                    if (type == LOG_TYPE.SUCCESS)
                    {
                        Program.Controller.Log("Installed CentraStage!", LOG_TYPE.SUCCESS);
                    }
                    else if (type == LOG_TYPE.ERROR)
                    {
                        Program.Controller.Log("CentraStage failed to install!", LOG_TYPE.ERROR);
                    }
                    else
                    {
                        Program.Controller.Log("CentraStage failed to install!", LOG_TYPE.ERROR);
                    }

                });
            }
            catch (Exception ex) {
                Program.Controller.Log("InstallCentraStage, Exception: " + ex.Message, LOG_TYPE.ERROR);
            }

        }

        /// <summary>
        /// Passing force runs the reinstall whatever the setting says. Otherwise it runs only when
        /// centraStageForceInstall is 1. The uninstaller finishes before the installer is started.
        /// </summary>
        private void ForceInstallCentraStage(bool force = false)
        {
            try
            {
                if (Settings.centraStageForceInstall == 1 || force)
                {
                    UninstallCentraStage();
                    InstallCentraStage();
                }
            }
            catch (Exception Exception)
            {
                Program.Controller.Log("Error installing CentraStage: " + Exception.Message,
                    LOG_TYPE.ERROR);
            }
        }

        /// <summary>
        /// Runs the first uninstaller it finds, checking the 64-bit Program Files folder before the
        /// x86 one, so at most one of them runs. Returns false when neither file exists or starting
        /// it throws.
        /// </summary>
        public static bool UninstallCentraStage()
        {
            try
            {
                if (File.Exists(CentraStageProgramFiles64Path + CentraStageUninstallEXE))
                {
                    // The install waits for the uninstall to end
                    Process.Start(CentraStageProgramFiles64Path + CentraStageUninstallEXE).WaitForExit();
                    Program.Controller.Log("Uninstalling CentraStage (x64)", LOG_TYPE.GENERAL);
                    return true;
                }

                if (File.Exists(CentraStageProgramFiles86Path + CentraStageUninstallEXE))
                {
                    Process.Start(CentraStageProgramFiles86Path + CentraStageUninstallEXE).WaitForExit();
                    Program.Controller.Log("Uninstalling CentraStage (x86) ... ", LOG_TYPE.GENERAL);
                    return true;
                }
            }
            catch (Exception Exception)
            {
                Program.Controller.Log("Unable to uninstall CentraStage.exe. Exception: " + Exception.Message,
                     LOG_TYPE.ERROR);
            }
            return false;
        }
    }
}
