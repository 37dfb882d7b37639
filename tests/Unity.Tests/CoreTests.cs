using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Unity.Commands;
using Unity.Config;
using Unity_Common_Lib;
using Xunit;

namespace Unity.Tests
{
    /// <summary>
    /// The core jobs, run through the controller as the program starts it.
    /// </summary>
    [Collection("Controller")]
    public class CoreTests
    {
        private readonly ControllerFixture fixture;

        public CoreTests(ControllerFixture fixture)
        {
            this.fixture = fixture;
        }

        private static T Control<T>(string name)
        {
            return Field<T>(Program.Controller.MainForm, name);
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static T OnUI<T>(Func<T> read)
        {
            return (T)Program.Controller.MainForm.Invoke(read);
        }

        [Fact]
        public void HelpListsEveryCommand()
        {
            LOG_TYPE type;
            string help = fixture.Run("help", out type);

            var keywords = typeof(Command).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Command)))
                .Select(t => fixture.Controller.CommandManager.GetCommandKeyword(t)).ToList();
            Assert.Contains("rs", keywords);
            foreach (string keyword in keywords)
            {
                Assert.Contains(keyword, help);
            }
        }

        [Fact]
        public void InfoCommandsReturnTheUnitMachineAndUser()
        {
            LOG_TYPE type;
            Assert.Contains(fixture.Controller.Unit.macFilter.mac, fixture.Run("info", out type));
            Assert.Contains(Environment.MachineName, fixture.Run("sys_info", out type));
            Assert.Contains(Environment.UserName, fixture.Run("usr_info", out type));
        }

        [Fact]
        public void EmptyContentEmptiesTheFolder()
        {
            string folder = Path.Combine(fixture.WorkDir, "content");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "b");
            LOG_TYPE type;

            Assert.Equal("1Files have been deleted successfully!", fixture.Run("empty_content " + folder, out type));
            Assert.True(Directory.Exists(folder));
            Assert.Empty(Directory.GetFileSystemEntries(folder));
            Assert.Equal("0Unable to delete files!", fixture.Run("empty_content", out type));
        }

        [Fact]
        public void RegistryCommandsRoundTrip()
        {
            string key = @"SOFTWARE\UnityTests\Core" + Guid.NewGuid().ToString("N");
            LOG_TYPE type;

            fixture.Run("write_reg " + key + " hello", out type);
            Assert.Equal(LOG_TYPE.SUCCESS, type);
            Assert.Equal("hello", fixture.Run("read_reg " + key, out type));
            Assert.Equal(LOG_TYPE.INFO, type);
            fixture.Run("del_reg " + key, out type);
            Assert.Equal(LOG_TYPE.SUCCESS, type);
            Assert.DoesNotContain("hello", fixture.Run("read_reg " + key, out type));
            Assert.Equal(LOG_TYPE.ERROR, type);
            fixture.Run("del_reg " + key, out type);
            Assert.Equal(LOG_TYPE.ERROR, type);
        }

        [Fact]
        public void SocketReturnsThePeersReply()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread peer = new Thread(() =>
            {
                using (Socket client = listener.AcceptSocket())
                {
                    byte[] buffer = new byte[256];
                    int read = client.Receive(buffer);
                    client.Send(Encoding.ASCII.GetBytes("echo:" + Encoding.ASCII.GetString(buffer, 0, read)));
                }
            });
            peer.Start();
            LOG_TYPE type;

            Assert.Equal("echo:hello", fixture.Run("socket 127.0.0.1 " + port + " hello", out type));
            Assert.Equal(LOG_TYPE.SUCCESS, type);
            peer.Join();
            listener.Stop();
            fixture.Run("socket 127.0.0.1 " + port, out type);
            Assert.Equal(LOG_TYPE.ERROR, type);
        }

        [Fact]
        public void TypedCommandRunsAndClearLogEmptiesTheLog()
        {
            ListBox log = Control<ListBox>("lstLog");
            TextBox box = Control<TextBox>("txtCommand");
            Program.Controller.MainForm.Invoke((MethodInvoker)(() =>
            {
                box.Text = "help";
                typeof(EngineerForm).GetMethod("txtCommand_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Program.Controller.MainForm, new object[] { box, new KeyEventArgs(Keys.Enter) });
            }));
            Assert.True(ControllerFixture.WaitUntil(() => OnUI(() => log.Items.Cast<string>().Any(l => l.Contains("clear_log - "))), 10));

            LOG_TYPE type;
            fixture.Run("clear_log", out type);
            Assert.True(ControllerFixture.WaitUntil(() => OnUI(() => log.Items.Count == 0), 10));
        }

        [Fact]
        public void SystemRequestsWaitForRunningCommandsThenCallShutdown()
        {
            string record = Path.Combine(fixture.WorkDir, "shutdown.log");
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.Combine(ControllerFixture.RepoRoot, "stubs", "path") + ":" + path);
            try
            {
                LOG_TYPE type;
                // A command that runs while the request is queued holds it back: this peer answers after 3 s.
                TcpListener slowPeer = new TcpListener(IPAddress.Loopback, 0);
                slowPeer.Start();
                new Thread(() =>
                {
                    using (Socket client = slowPeer.AcceptSocket())
                    {
                        client.Receive(new byte[16]);
                        Thread.Sleep(3000);
                        client.Send(Encoding.ASCII.GetBytes("late"));
                    }
                    slowPeer.Stop();
                }).Start();
                fixture.Controller.CommandManager.ExecuteCommand("socket 127.0.0.1 " + ((IPEndPoint)slowPeer.LocalEndpoint).Port + " x", null);
                Thread.Sleep(500);
                Assert.Contains("once all commands", fixture.Run("sys_reboot", out type));
                Assert.False(File.Exists(record));
                Assert.True(ControllerFixture.WaitUntil(() => File.Exists(record), 30));
                fixture.Run("sys_shutdown", out type);
                Assert.True(ControllerFixture.WaitUntil(() => File.ReadAllLines(record).Length == 2, 10));
                Assert.Equal(new[] { "/r /t 0", "/s /t 0" }, File.ReadAllLines(record));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void StartUpReadsSettingsAndFillsTheWindow()
        {
            Assert.Equal(fixture.CentralPort, Settings.commandServerPort);
            Assert.True(OnUI(() => Program.Controller.MainForm.Visible));
            Assert.Equal(fixture.Controller.Unit.macFilter.mac, OnUI(() => Control<Label>("lblMacValue").Text));
            Assert.NotEqual("", OnUI(() => Control<Label>("lblUnitNameValue").Text));
        }

        [Fact]
        public void ToggleShowFormsHidesAndShowsTheWindows()
        {
            Unity.Plugins.PluginContainerForm container = Field<Unity.Plugins.PluginContainerForm>(fixture.Controller, "m_pluginContainer");
            Form plugin = OnUI(() => new Form());
            OnUI(() => { container.AddForm(plugin); return true; });
            fixture.Controller.ToggleShowForms();
            Assert.False(OnUI(() => Program.Controller.MainForm.Visible || container.Visible || plugin.Visible));
            fixture.Controller.ToggleShowForms();
            Assert.True(OnUI(() => Program.Controller.MainForm.Visible && container.Visible && plugin.Visible));
            container.RemoveForm(plugin);
        }

        [Fact]
        public void CloseDialogHideEntersStealthMode()
        {
            Form container = Field<Form>(fixture.Controller, "m_pluginContainer");
            Program.Controller.MainForm.BeginInvoke((MethodInvoker)Program.Controller.MainForm.Close);
            CloseDialog dialog = null;
            Assert.True(ControllerFixture.WaitUntil(() => (dialog = OnUI(() => Application.OpenForms.OfType<CloseDialog>().FirstOrDefault())) != null, 10));
            OnUI(() =>
            {
                Field<RadioButton>(dialog, "optHide").Checked = true;
                Field<Button>(dialog, "btnOK").PerformClick();
                return true;
            });
            Assert.True(ControllerFixture.WaitUntil(() => !OnUI(() => Program.Controller.MainForm.Visible || container.Visible), 10));
            fixture.Controller.ToggleShowForms();
            Assert.True(OnUI(() => Program.Controller.MainForm.Visible && container.Visible));
        }
    }

    /// <summary>
    /// The program itself, started as the README starts it, told to exit and to restart by the
    /// Central stand-in.
    /// </summary>
    [Collection("Controller")]
    public class ProgramRunTests
    {
        private readonly ControllerFixture fixture;

        public ProgramRunTests(ControllerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void RestartStartsItAgainAndExitEndsIt()
        {
            string workDir = Path.Combine(fixture.WorkDir, "program");
            ControllerFixture.PrepareWorkDir(workDir);
            int centralPort = ControllerFixture.FreePort();
            LineSink central = new LineSink();
            Process centralProcess = fixture.StartStub("central/central.py", centralPort.ToString(), central);
            fixture.WriteSettings(workDir, centralPort);
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\" nowd")
            {
                UseShellExecute = false,
                WorkingDirectory = workDir
            };
            Process program = Process.Start(info);
            try
            {
                Assert.True(ControllerFixture.WaitUntil(() => Count(central.Text, " CONNECT ") == 1, 60));
                ControllerFixture.Type(centralProcess, "restart");
                Assert.True(program.WaitForExit(60000));
                Assert.True(ControllerFixture.WaitUntil(() => Count(central.Text, " CONNECT ") == 2, 60));
                ControllerFixture.Type(centralProcess, "exit");
                Assert.True(ControllerFixture.WaitUntil(() => Count(central.Text, "DISCONNECT") >= 2, 60));
            }
            finally
            {
                if (!program.HasExited) program.Kill();
                centralProcess.Kill();
            }
        }

        private static int Count(string text, string word)
        {
            return (text.Length - text.Replace(word, "").Length) / word.Length;
        }
    }
}
