using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Unity.Tests
{
    [CollectionDefinition("Controller")]
    public class ControllerCollection : ICollectionFixture<ControllerFixture>
    {
    }

    /// <summary>
    /// Starts the web API and Central stand-ins on free ports, writes settings.json pointing at
    /// them in a fresh working folder, and starts the controller the way Program.Main does.
    /// </summary>
    public class ControllerFixture : IDisposable
    {
        public const string SettingsFile = @"C:\TELVEFEN\Unity\conf\settings.json";
        public static readonly string RepoRoot = FindRepoRoot();
        public readonly string WorkDir;
        public readonly string PostedDir;
        public readonly int WebPort;
        public readonly int CentralPort;
        public readonly LineSink CentralOutput = new LineSink();
        private readonly Process web;
        private Process central;
        private readonly Thread uiThread;

        internal UnityController Controller { get { return Program.Controller; } }

        public ControllerFixture()
        {
            WorkDir = Path.Combine(Path.GetTempPath(), "unity-tests-" + Guid.NewGuid().ToString("N"));
            PostedDir = Path.Combine(WorkDir, "posted");
            PrepareWorkDir(WorkDir);
            Environment.CurrentDirectory = WorkDir;

            WebPort = FreePort();
            CentralPort = FreePort();
            web = StartStub("webapi/server.py", WebPort + " " + PostedDir, null);
            StartCentral();
            WaitForPort(WebPort);
            WaitForPort(CentralPort);

            WriteSettings(WorkDir, CentralPort);

            ManualResetEvent loaded = new ManualResetEvent(false);
            uiThread = new Thread(() =>
            {
                EngineerForm form = new EngineerForm();
                typeof(Program).GetField("m_controller", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, new UnityController(form));
                // Subscribed after the controller's own Load handler, so it runs once the services started.
                form.Load += (s, e) => loaded.Set();
                Application.Run(form);
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();
            if (!loaded.WaitOne(TimeSpan.FromMinutes(2)))
            {
                throw new TimeoutException("The main form did not load");
            }
        }

        /// <summary>
        /// Writes stubs/settings.json into the folder's settings.json, pointed at this fixture's
        /// web API stand-in and at the given Central port.
        /// </summary>
        public void WriteSettings(string dir, int centralPort)
        {
            JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(RepoRoot, "stubs", "settings.json")));
            settings["webServerRoot"] = "http://127.0.0.1:" + WebPort + "/";
            settings["webServerRoot2"] = "http://127.0.0.1:" + WebPort + "/";
            settings["commandServerHost"] = "127.0.0.1";
            settings["commandServerPort"] = centralPort;
            settings["internetCheckURL"] = "http://127.0.0.1:" + WebPort + "/";
            settings["stealthStart"] = false;
            File.WriteAllText(Path.Combine(dir, "C:", "TELVEFEN", "Unity", "conf", "settings.json"), settings.ToString());
        }

        /// <summary>
        /// Starts (or restarts) the Central stand-in; what it prints is kept in CentralOutput.
        /// </summary>
        public void StartCentral()
        {
            central = StartStub("central/central.py", CentralPort.ToString(), CentralOutput);
        }

        public void StopCentral()
        {
            Kill(central);
        }

        /// <summary>
        /// Sends a line to the Central stand-in's standard input, as a user types it there.
        /// </summary>
        public void TypeInCentral(string line)
        {
            Type(central, line);
        }

        public static void Type(Process stub, string line)
        {
            stub.StandardInput.WriteLine(line);
            stub.StandardInput.Flush();
        }

        /// <summary>
        /// Runs a command line through the controller's CommandManager and waits for its result.
        /// </summary>
        public string Run(string commandLine, out Unity_Common_Lib.LOG_TYPE type)
        {
            string result;
            Controller.CommandManager.ExecuteBlockingCommand(commandLine, out result, out type);
            return result;
        }

        public static bool WaitUntil(Func<bool> condition, int seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                if (condition()) return true;
                Thread.Sleep(200);
            }
            return condition();
        }

        public void Dispose()
        {
            try
            {
                Controller.MainForm.Invoke((MethodInvoker)Application.ExitThread);
                uiThread.Join(10000);
                Controller.Dispose(false);
            }
            catch (Exception)
            {
            }
            Kill(central);
            Kill(web);
        }

        private static void Kill(Process process)
        {
            try
            {
                if (process != null && !process.HasExited) process.Kill();
            }
            catch (Exception)
            {
            }
        }

        public Process StartStub(string script, string args, LineSink output)
        {
            ProcessStartInfo info = new ProcessStartInfo("/usr/bin/python3", "-u " + Path.Combine(RepoRoot, "stubs", script) + " " + args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = output != null,
                WorkingDirectory = WorkDir
            };
            Process process = Process.Start(info);
            if (output != null)
            {
                process.OutputDataReceived += (s, e) => { if (e.Data != null) output.Add(e.Data); };
                process.BeginOutputReadLine();
            }
            return process;
        }

        /// <summary>
        /// Lays out the folder as stubs/start.sh does: the folders that MONO_IOMAP maps the
        /// program's C:\TELVEFEN\Unity\ paths to, and the links that File.Exists finds.
        /// </summary>
        public static void PrepareWorkDir(string dir)
        {
            Process prepare = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(RepoRoot, "stubs", "prepare-run.sh") + "\" \"" + dir + "\"") { UseShellExecute = false });
            prepare.WaitForExit();
            Assert.Equal(0, prepare.ExitCode);
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WaitForPort(int port)
        {
            WaitUntil(() =>
            {
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        return true;
                    }
                }
                catch (SocketException)
                {
                    return false;
                }
            }, 20);
        }

        private static string FindRepoRoot()
        {
            string dir = Path.GetDirectoryName(typeof(ControllerFixture).Assembly.Location);
            while (dir != null && !Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }
    }

    /// <summary>
    /// Lines printed by a stand-in, safe to read while they arrive.
    /// </summary>
    public class LineSink
    {
        private readonly System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();

        public void Add(string line)
        {
            lock (lines) lines.Add(line);
        }

        public string Text
        {
            get { lock (lines) return string.Join("\n", lines); }
        }
    }
}
