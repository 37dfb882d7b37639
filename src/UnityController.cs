using System;
using System.Windows.Forms;
using Unity.Classes;
using Unity.Classes.Visuals;
using Unity.Commands;
using Unity.Config;
using Unity.Data;
using Unity.Extension;
using Unity.Plugins;
using Unity.SocketCommunicator;
using Unity_Common_Lib;

namespace Unity
{
    /// <summary>
    /// Owns the main form and every service of the program. Program.Controller is only set once
    /// the constructor returns, and the services call it while they start, so they are started
    /// when the main form loads.
    /// </summary>
    internal class UnityController
    {
        private readonly EngineerForm m_mainForm;
        private UnitUptimeTracker m_uptimeTracker;
        private BroadSign m_broadSign;
        private CentraStage m_centraStage;
        private PluginContainerForm m_pluginContainer;
        private System.Threading.Timer m_centraStageTimer, m_screenshotTimer, m_infoTimer, m_pingTimer;
        private bool m_formsShown = true;

        public EngineerForm MainForm { get { return m_mainForm; } }
        public CommandManager CommandManager { get; private set; }
        public Unit Unit { get; private set; }
        public SerialManager SerialManager { get; private set; }
        public SocketManager SocketManager { get; private set; }
        public FeedManager FeedManager { get; private set; }
        public ScheduleManager ScheduleManager { get; private set; }
        public AlertManager AlertManager { get; private set; }
        public Splashtop Splashtop { get; private set; }
        public ScreenshotCustom ScreenshotCustom { get; private set; }
        public PCInfo PcInfo { get; private set; }
        public bool TaskbarHidden { get; private set; }

        public Uri UPTIME_URL
        {
            get { return WebUtils.buildApiURL(Settings.uptimePostURL); }
        }

        public UnityController(EngineerForm mainForm)
        {
            m_mainForm = mainForm;
            m_mainForm.Load += MainForm_Load;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            WebUtils.SetAllowUnsafeHeaderParsing20();
            Unit = new Unit();
            CommandManager = new CommandManager();
            ConfigSettings.IsConfigFileActive();
            ConfigSettings.Update();
            Unit.getInfoFromServer();
            m_mainForm.UpdateUnitInfo();

            PcInfo = new PCInfo();
            SerialManager = new SerialManager(Log);
            SerialManager.CheckSerial();
            SocketManager = new SocketManager(Log);
            FeedManager = new FeedManager(Log);
            ScheduleManager = new ScheduleManager(Log);
            AlertManager = new AlertManager();
            m_uptimeTracker = new UnitUptimeTracker();
            m_broadSign = new BroadSign();
            m_centraStage = new CentraStage();
            m_centraStageTimer = new System.Threading.Timer(o => m_centraStage.Init(), null, 0, Settings.centraStageInstallInterval * 1000);
            Splashtop = new Splashtop();
            ScreenshotArchive.CreateArchiveFolder();
            ScreenshotArchive.ClearOldArchivedScreenshot();
            ScreenshotCustom = new ScreenshotCustom();
            m_pluginContainer = new PluginContainerForm();

            m_screenshotTimer = StartCommandTimer(CommandManager.GetCommandKeyword(typeof(Command_Screenshot)) + " true", Settings.screenshotPostInterval);
            m_infoTimer = StartCommandTimer(CommandManager.GetCommandKeyword(typeof(Command_PostInfo)), Settings.infoPostInterval);
            m_pingTimer = StartCommandTimer(CommandManager.GetCommandKeyword(typeof(Command_Ping)), Settings.pingInterval);

            if (Settings.stealthStart)
            {
                m_mainForm.BeginInvoke((MethodInvoker)ToggleShowForms);
            }
        }

        private System.Threading.Timer StartCommandTimer(string command, int seconds)
        {
            return new System.Threading.Timer(o => ExecuteCommand(command), null, seconds * 1000, seconds * 1000);
        }

        public void Log(string message, LOG_TYPE type = LOG_TYPE.NORMAL)
        {
            m_mainForm.AddLog(message, type);
            if (Settings.log)
            {
                LogMainThread.WriteToFile(type + ": " + message);
            }
        }

        public static void ExceptionToConsole(Exception e)
        {
            Console.WriteLine(e.ToString());
        }

        public void ExecuteCommand(string command)
        {
            Log("> " + command, LOG_TYPE.MESSAGE);
            CommandManager.ExecuteCommand(command, (success, result, type) => Log(result ?? "", success ? type : LOG_TYPE.ERROR));
        }

        /// <summary>
        /// Runs a command sent over the socket and sends its result back to the sender.
        /// </summary>
        public void ExecuteCommand(string command, string from)
        {
            Log(from + "> " + command, LOG_TYPE.MESSAGE);
            CommandManager.ExecuteCommand(command, (success, result, type) =>
            {
                Log(result ?? "", success ? type : LOG_TYPE.ERROR);
                Unity_Common_Lib.Message reply = SocketManager.CreateMessage(from, "UNIT_COMMAND_RESULT", false);
                reply.AddStringPayload(result ?? "");
                SocketManager.SyncSendMessage(reply);
            });
        }

        public void SocketConnectionStateChange(SocketResult result)
        {
            if (result.success)
            {
                Log("Connected to Unity Central", LOG_TYPE.SUCCESS);
            }
            else
            {
                Log("Unity Central connection failed: " + result.errorMessage, LOG_TYPE.ERROR);
            }
            m_mainForm.UpdateCentralConnected(result.success);
        }

        public void SerialConnectionStateChange(int state)
        {
            m_mainForm.UpdateSerialStatus(state);
        }

        public void NetworkConnectionStateChange(bool connected)
        {
            m_mainForm.UpdateNetworkConnected(connected);
        }

        public void SetTaskbarVisible(bool visible)
        {
            try
            {
                IntPtr taskbar = NativeMethods.FindWindow("Shell_TrayWnd", null);
                NativeMethods.ShowWindow(taskbar, visible ? NativeMethods.SW_SHOW : NativeMethods.SW_HIDE);
                TaskbarHidden = !visible;
            }
            catch (Exception e)
            {
                Log("Unable to change the taskbar: " + e.Message, LOG_TYPE.WARNING);
            }
        }

        public void ToggleTaskbarVisible()
        {
            SetTaskbarVisible(TaskbarHidden);
        }

        /// <summary>
        /// Shows or hides the main form and the plugin container together.
        /// </summary>
        public void ToggleShowForms()
        {
            if (m_mainForm.InvokeRequired)
            {
                m_mainForm.Invoke((MethodInvoker)ToggleShowForms);
                return;
            }
            m_formsShown = !m_formsShown;
            m_mainForm.Visible = m_formsShown;
            m_pluginContainer.ShowForms(m_formsShown);
        }

        public void ShowRGBForm()
        {
            ExecuteCommand(CommandManager.GetCommandKeyword(typeof(Command_RGB)));
        }

        /// <summary>
        /// Stops every service that was started; temporary tells Central that the unit restarts.
        /// </summary>
        public void Dispose(bool temporary)
        {
            foreach (IDisposable timer in new IDisposable[] { m_centraStageTimer, m_screenshotTimer, m_infoTimer, m_pingTimer })
            {
                if (timer != null) timer.Dispose();
            }
            TryDispose(() => SocketManager.Dispose(temporary), SocketManager);
            TryDispose(() => FeedManager.Dispose(), FeedManager);
            TryDispose(() => ScheduleManager.Dispose(), ScheduleManager);
            TryDispose(() => AlertManager.Dispose(), AlertManager);
            TryDispose(() => m_uptimeTracker.Dispose(), m_uptimeTracker);
            TryDispose(() => m_broadSign.Dispose(), m_broadSign);
            TryDispose(() => Splashtop.Dispose(), Splashtop);
        }

        private static void TryDispose(Action dispose, object service)
        {
            if (service == null) return;
            try
            {
                dispose();
            }
            catch (Exception e)
            {
                ExceptionToConsole(e);
            }
        }
    }
}
