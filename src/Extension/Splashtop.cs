using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using Unity.Config;
using Unity.Classes;
using Unity.Commands;
using Unity_Common_Lib;

namespace Unity.Extension
{
    /// <summary>
    /// Keeps the remote-desktop tool installed: reinstalls it when it is missing (checked every
    /// splashtopInterval s), and uninstalls or restarts it on request.
    /// </summary>
    class Splashtop
    {
        public static string SPLASHTOP_APP_NAME = "Splashtop Streamer";
        private static string SplashtopServerEXE = "SRServer.exe";

        private System.Threading.Timer _timer;
        private Thread _splashtopThread;

        public Splashtop()
        {
            try
            {
                _timer = new System.Threading.Timer(update, null, Settings.splashtopInterval * 1000, Settings.splashtopInterval * 1000);
            }
            catch (Exception e)
            {
                Program.Controller.Log("Splashtop.cs Constructor Exception: " + e.Message, LOG_TYPE.ERROR);
            }
        }

        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Dispose();
            }
        }

        private void update(object param)
        {
            if (!GlobalDeclaration.IsApplicationInstalled(SPLASHTOP_APP_NAME))
            {
                Program.Controller.Log("Splashtop not installed on the PC.", LOG_TYPE.DEBUG);
                ReinstallSplashtop(false);
            }
        }

        //
        // ReinstallSplashtop: downloads the installer named by splashtopURL and runs it, on a thread
        // of its own; force uninstalls first.
        //
        public void ReinstallSplashtop(bool force)
        {
            // Only launch as thread if no other thread is running
            if (_splashtopThread == null || !_splashtopThread.IsAlive)
            {
                _splashtopThread = new Thread(() => ReinstallSplashtopThread(force));
                _splashtopThread.Name = "Splashtop Thread";
                _splashtopThread.Start();
            }
        }

        private void ReinstallSplashtopThread(bool force)
        {
            try
            {
                if (force && GlobalDeclaration.IsApplicationInstalled(SPLASHTOP_APP_NAME))
                {
                    UninstallSplashtop();
                }

                // splashtop.php answers {"url": ...}: the installer's address, absolute or relative to it.
                Uri splashtopUri = WebUtils.buildApiURL(Settings.splashtopURL);
                Uri installerUri = new Uri(splashtopUri, (string)JObject.Parse(WebUtils.postForResponse(splashtopUri, null))["url"]);
                Program.Controller.Log("Splashtop Download Path: " + installerUri.AbsoluteUri, LOG_TYPE.GENERAL);

                CommandManager commandManager = Program.Controller.CommandManager;
                string result;
                LOG_TYPE type;

                if (!commandManager.ExecuteBlockingCommand(commandManager.GetCommandKeyword(typeof(Command_DownloadFile)) + " " + installerUri.AbsoluteUri, out result, out type) || type != LOG_TYPE.SUCCESS)
                {
                    Program.Controller.Log("Unable to download Splashtop! " + result, LOG_TYPE.ERROR);
                    return;
                }

                if (commandManager.ExecuteBlockingCommand(commandManager.GetCommandKeyword(typeof(Command_Process)) + " " + Path.GetFileName(installerUri.AbsoluteUri), out result, out type) && type == LOG_TYPE.SUCCESS)
                {
                    Program.Controller.Log("Installed Splashtop!", LOG_TYPE.SUCCESS);
                }
                else
                {
                    Program.Controller.Log("Splashtop failed to install! " + result, LOG_TYPE.ERROR);
                }
            }
            catch (Exception e)
            {
                Program.Controller.Log("ReinstallSplashtop, Exception: " + e.Message, LOG_TYPE.ERROR);
            }
        }

        //
        // UninstallSplashtop: runs the UninstallString of its Uninstall entry and waits for it.
        //
        public void UninstallSplashtop()
        {
            string uninstallString = GetInstalledValue("UninstallString");

            // e.g. "C:\...\uninst.exe" /S or MsiExec.exe /X{...}: the program ends with ".exe".
            int end = uninstallString.IndexOf(".exe", StringComparison.OrdinalIgnoreCase) + ".exe".Length;
            ProcessStartInfo processStartInfo = new ProcessStartInfo(uninstallString.Substring(0, end).Trim('"'), uninstallString.Substring(end).TrimStart('"').Trim());
            processStartInfo.UseShellExecute = false;

            using (Process process = Process.Start(processStartInfo))
            {
                process.WaitForExit();
                Program.Controller.Log("Splashtop uninstaller exited with code " + process.ExitCode, process.ExitCode == 0 ? LOG_TYPE.SUCCESS : LOG_TYPE.ERROR);
            }
        }

        //
        // RestartSplashtop: ends its server process and starts it again from its install folder.
        //
        public void RestartSplashtop()
        {
            string serverPath = Path.Combine(GetInstalledValue("InstallLocation"), SplashtopServerEXE);

            foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(SplashtopServerEXE)))
            {
                process.Kill();
            }

            Process.Start(new ProcessStartInfo(serverPath) { UseShellExecute = false });
            Program.Controller.Log("Splashtop restarted: " + serverPath, LOG_TYPE.SUCCESS);
        }

        // A value of the Uninstall entry, 32-bit registry view first; throws when it is not installed.
        private static string GetInstalledValue(string valueName)
        {
            string value = Common.GetValueInstalledProgramFromRegistry(RegistryView.Registry32, SPLASHTOP_APP_NAME, valueName);

            if (value == "")
            {
                value = Common.GetValueInstalledProgramFromRegistry(RegistryView.Registry64, SPLASHTOP_APP_NAME, valueName);
            }

            if (value == "")
            {
                throw new InvalidOperationException("Splashtop is not installed");
            }

            return value;
        }
    }
}
