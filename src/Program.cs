/*
 * Starts the application and tears it down when it ends. Main opens a log named after the current
 * date and starts the watchdog process unless the first argument is "nowd". It then registers the
 * crash and exit handlers, installs a low-level keyboard hook for engineer hotkeys, builds the
 * UnityController with an EngineerForm, and runs the message loop on its MainForm. When the loop
 * returns, Main disposes the controller, removes the hook and ends the process. Each step has its
 * own try block, so a failure is logged and the next step still runs. Both crash handlers save the
 * last-close time and shut down, and they kill the process if that fails.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Threading;
using Unity.SocketCommunicator;
using Unity.Classes;
using Unity.Config;
using Unity_Common_Lib;
using System.Management;
using System.Security.Principal;
using System.Diagnostics;

using System.Runtime.CompilerServices;

namespace Unity
{
    static class Program
    {
        /// <summary>
        /// Mono and .NET Core on Linux report PlatformID.Unix, which selects the RootPath used to
        /// find the watchdog executable.
        /// </summary>
        public static readonly bool Linux = (Environment.OSVersion.Platform == PlatformID.Unix);
        public static readonly string RootPath = Linux ? "/opt/TELVEFEN/Unity/" : @"C:\TELVEFEN\Unity\";
        private static UnityController m_controller;
        /// <summary>
        /// The delegate is kept in a static field so that it stays reachable while the native hook
        /// can call it; a delegate passed only as a temporary could be garbage-collected.
        /// </summary>
        private static NativeMethods.LowLevelKeyboardProc _proc = HookCallback;
        /// <summary>
        /// Stays zero until SetHook succeeds; it is passed to CallNextHookEx on every key and to
        /// UnhookWindowsHookEx on exit.
        /// </summary>
        private static IntPtr _hookID = IntPtr.Zero;
        private static Process watchdogProcess;
        /// <summary>
        /// Has no ".exe" suffix because it is used both for GetProcessesByName, which takes bare
        /// names, and for building the file path.
        /// </summary>
        private static string _watchdogProcessName = "UnityWatchdog2";

        /// <summary>
        /// Null until the UnityController constructor in Main has returned, which is why
        /// SaveCrashReport checks it before use.
        /// </summary>
        public static UnityController Controller
        {
            get { return m_controller; }
        }

        [STAThread]
        static void Main(string[] args)
        {
            // launch watchdog
            try {
                DateTime d = DateTime.Now;
                // The log name is day, month and year, each padded, joined without separators:
                // 1 November 2023 gives "01112023".
                LogMainThread.Init(d.ToString("ddMMyyyy"));
                LogMainThread.WriteToFile("----------- Unity Has Started Up --------------");
                // With no arguments, or any first argument other than "nowd", the watchdog is
                // started.
                if((args.Length <= 0) || (args[0] != "nowd"))
                {
                    EnableWatchdog();
                }
            } catch(Exception e) {
                LogMainThread.WriteToFile("Unable to start up Unity Watchdog. Main method. Exception: " + e.Message);
            }

            // add exception handlers
            try
            {
                AppDomain.CurrentDomain.UnhandledException += SaveCrashReport;
                Application.ThreadException += Application_ThreadException;
                Application.ApplicationExit += Application_ApplicationExit;
                // SetCompatibleTextRenderingDefault must run before any window is created,
                // otherwise it throws, so this block comes before the controller and its forms are
                // built.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
            }
            catch (Exception e) {
                LogMainThread.WriteToFile("Unity Program.cs. Exception 1: " + e.Message);
            }

            //  setup hook.
            try {
                // Installed on the main thread, which later pumps messages in Application.Run; a
                // low-level hook is only called while its installing thread runs a message loop.
                _hookID = SetHook(_proc);
            }
            catch (Exception e) {
                LogMainThread.WriteToFile("Unity Program.cs. Exception 2: " + e.Message);
            }

            // start up the controller
            try {
                m_controller = new UnityController(new EngineerForm());
            }
            catch (Exception e) {
                LogMainThread.WriteToFile("Unity Program.cs. Exception 3: " + e.Message);
            }

            // run the application
            try {
                // Blocks until MainForm closes or Application.Exit is called from a handler.
                System.Windows.Forms.Application.Run(Controller.MainForm);
            }
            catch (Exception e) {
                LogMainThread.WriteToFile("Unity Program.cs. Exception 3: " + e.Message);
            }

            // dispose the controller if the application quits
            try {
                Controller.Dispose(false);
            }
            catch (Exception e) {
                LogMainThread.WriteToFile("Unity Program.cs. Exception 4: " + e.Message);
            }

            // unhook hook.
            try {
                NativeMethods.UnhookWindowsHookEx(_hookID);
            }
            catch (Exception e) {
                LogMainThread.WriteToFile("Unity Program.cs. Exception 5: " + e.Message);
            }

            //this here is what terminates the program.
            try {
                LogMainThread.WriteToFile("Finished Running Unity");
                // Environment.Exit ends the process even if foreground threads, such as socket
                // worker threads, are still running.
                Environment.Exit(0);
            }
            catch (Exception e) {
                LogMainThread.WriteToFile("Unity Program.cs. Exception 6: " + e.Message);
            }
        }

        private static void Application_ApplicationExit(object sender, EventArgs e) {
            LogMainThread.WriteToFile("Application Exit!");
            saveLastClose();
        }

        /* -------------------- keyboard hook code -------------- */
        private static IntPtr SetHook(NativeMethods.LowLevelKeyboardProc proc)
        {
            // Both using blocks dispose the Process and module objects once the module handle has
            // been fetched.
            using (Process curProcess = Process.GetCurrentProcess())
            using (ProcessModule curModule = curProcess.MainModule)
            {
                // Thread id 0 makes the hook global for the desktop, so the hotkeys work even when
                // this application lacks focus.
                return NativeMethods.SetWindowsHookEx(NativeMethods.WH_KEYBOARD_LL, proc,
                    NativeMethods.GetModuleHandle(curModule.ModuleName), 0);
            }
        }

        private static IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // A negative nCode must be passed on untouched; only plain key-down messages are
            // examined, so key-up events pass straight through.
            if (nCode >= 0 && wParam == (IntPtr)NativeMethods.WM_KEYDOWN)
            {
                // The first 32-bit field of the low-level keyboard structure is the virtual-key
                // code, which maps directly onto Keys.
                Keys key = (Keys)NativeMethods.ReadInt32(lParam);
                // Either Shift and either Ctrl must both be held. For example, Ctrl+Shift+F12
                // toggles the forms, while Ctrl+F12 alone does nothing.
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift)
                    || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)) {
                    if(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) 
                        || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl)) {
                        if (key == Keys.F12) { // press Shift+Ctrl+F12 to toggle engineer forms
                            Controller.ToggleShowForms();
                        } else if (key == Keys.F11) { // press Shift+Crtl+F11 to toggle taskbar visibility
                            Controller.ToggleTaskbarVisible();
                        }
                        else if (key == Keys.R)
                        {//press shift+ctrl+r to bring up the RGB test panel
                            Controller.Log("RGB Test", LOG_TYPE.NORMAL);
                            Controller.ShowRGBForm();
                        }
                    }
                }
            }
            // Every key, matched or not, is forwarded, so the hotkeys never swallow input meant
            // for other windows.
            return NativeMethods.CallNextHookEx(_hookID, nCode, wParam, lParam);
        }

        /// <summary>
        /// Handles exceptions from any thread. The runtime ends the process once this returns, so
        /// state is saved and shutdown is started here.
        /// </summary>
        private static void SaveCrashReport(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception ex = (Exception)e.ExceptionObject;
                
                //save the time UNITY last closed
                saveLastClose();

                //write the crash log.
                IOUtils.writeToFile(@"C:\TELVEFEN\Unity\Logs\crash_log.txt", "" + DateTime.Now + ": " + ex.Message + Environment.NewLine + ex.ToString());
                // Controller is null when the crash happened before or during its construction,
                // and then the process exits with code -1.
                if (Controller != null)
                {
                    Controller.Dispose(false);
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch
            {
                // This is the last resort when saving, logging or disposing throws as well.
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Handles exceptions raised on the UI thread during Application.Run. Unlike
        /// SaveCrashReport, it also posts the error and the unit MAC to the server's error
        /// endpoint.
        /// </summary>
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            try
            {
                Unit unit = new Unit();
                Exception ex = e.Exception;

                //save the time UNITY last closed
                saveLastClose();

                //write the crash log and report the error.
                IOUtils.writeToFile("fatal_crash_log.txt", "" + DateTime.Now + ": " + ex.Message + Environment.NewLine + ex.ToString());
                System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
                nvc.Add("error", "" + DateTime.Now + ": " + ex.Message + Environment.NewLine + ex.ToString());
                nvc.Add("mac", unit.macFilter.mac);
                WebUtils.post(WebUtils.buildApiURL(Settings.saveErrorURL), nvc);
                Controller.Dispose(false);
                System.Windows.Forms.Application.Exit();
            }
            catch
            {
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Called on a normal exit and from both crash handlers, so Settings.lastClose holds the
        /// time of the most recent shutdown of any kind.
        /// </summary>
        private static void saveLastClose()
        {
            Settings.lastClose = DateTime.Now;
            Settings.Save();
        }

        // method for starting watchdog
        public static void EnableWatchdog()
        {
            // Gives RootPath, then "bin", the platform separator and "UnityWatchdog2.exe".
            string watchdogPath = RootPath + "bin" + System.IO.Path.DirectorySeparatorChar + _watchdogProcessName + ".exe";
            // Nothing is started if the file is missing or a process of that name already runs, so
            // repeated calls do not spawn duplicates.
            if (System.IO.File.Exists(watchdogPath) && Process.GetProcessesByName(_watchdogProcessName).Length == 0)
            {
                watchdogProcess = Process.Start(watchdogPath);
                LogMainThread.WriteToFile("Watchdog Process started!");
            }
        }

        // method for disabling watchdog
        public static void DisableWatchdog()
        {
            try {
                Process[] psArray = Process.GetProcessesByName(_watchdogProcessName);
                if(psArray.Length != 0) {
                    // Only the first matching process is killed.
                    psArray[0].Kill();
                    LogMainThread.WriteToFile("Watchdog Process terminated!");
                }
            }
            catch (Exception eee) {
                LogMainThread.WriteToFile("Unable to disable watchdog. Exception: " + eee.Message);
            }
        }
    }
}
