using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Unity.Classes;
using Unity.Commands;
using Unity.Extension;
using Unity_Common_Lib;
using Xunit;

namespace Unity.Tests
{
    /// <summary>
    /// The jobs that start or talk to programs outside this one: downloads and processes, the
    /// CentraStage and Splashtop installers, the BroadSign player, the updater and the watchdog.
    /// Needs stubs/setup-programs.sh to have run (it builds and places the stand-ins); the tests
    /// start the BroadSign player stand-in and place trigger.exe in the working folder themselves.
    /// </summary>
    [Collection("Controller")]
    public class OutsideProgramsTests
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private static readonly string Files = Path.Combine(ControllerFixture.RepoRoot, "stubs", "webapi", "files");
        private static readonly string Bin = Path.Combine(Program.RootPath, "bin");
        private readonly ControllerFixture fixture;

        public OutsideProgramsTests(ControllerFixture fixture)
        {
            this.fixture = fixture;
        }

        private string Run(string commandLine, LOG_TYPE expected)
        {
            LOG_TYPE type;
            string result = fixture.Run(commandLine, out type);
            Assert.True(expected == type, commandLine + " gave " + type + ": " + result);
            return result;
        }

        private string WebURL(string path)
        {
            return "http://127.0.0.1:" + fixture.WebPort + "/standalone/sharp/api/" + path;
        }

        private static string Downloaded(string name)
        {
            return Path.Combine(Command_DownloadFile.DOWNLOAD_STORE_PATH, name);
        }

        // ---- download / process ----

        [Fact]
        public void DownloadSavesTheFileInTheDownloadsFolder()
        {
            File.Delete(Downloaded("news.xml"));
            Run("download " + WebURL("feeds/news.xml"), LOG_TYPE.SUCCESS);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Files, "feeds", "news.xml")), File.ReadAllBytes(Downloaded("news.xml")));

            // Two downloads at once: each one's handler hears of its own, under its file's name.
            File.Delete(Downloaded("news.xml"));
            string first = null, second = null;
            WebUtils.DownloadFile(WebURL("feeds/news.xml"), "", (param, success) => first = success ? ((List<string>)param)[0] : "failed");
            WebUtils.DownloadFile(WebURL("centrastage/Default/centrastage.exe"), "", (param, success) => second = success ? ((List<string>)param)[0] : "failed");
            Assert.True(ControllerFixture.WaitUntil(() => first != null && second != null, 20), first + " " + second);
            Assert.Equal("news.xml centrastage.exe", first + " " + second);
            Assert.True(File.Exists(Downloaded("news.xml")));
        }

        [Fact]
        public void DownloadOfAMissingFileIsAnErrorAndLeavesNothing()
        {
            Run("download " + WebURL("feeds/missing.xml"), LOG_TYPE.ERROR);
            Assert.Empty(Directory.GetFiles(Command_DownloadFile.DOWNLOAD_STORE_PATH, "missing.xml*"));
        }

        /// <summary>
        /// A bare name runs from the downloads folder; the exit code decides (the updater stand-in
        /// exits 1 on an unknown mode); a program that is not there is an error.
        /// </summary>
        [Theory]
        [InlineData("mode=update", LOG_TYPE.SUCCESS)]
        [InlineData("mode=unknown", LOG_TYPE.ERROR)]
        public void ProcessRunsAProgramAndSucceedsOnExitCodeZero(string args, LOG_TYPE expected)
        {
            File.Copy(Path.Combine(Bin, "UnityBootstrap.exe"), Downloaded("exitcode.exe"), true);
            Assert.Contains("exited with code", Run("process exitcode.exe " + args, expected));
            Run("process no-such-program.exe", LOG_TYPE.ERROR);
        }

        // ---- CentraStage ----

        [Fact]
        public void CentraStageIsDownloadedAndInstalledWhenNotInstalled()
        {
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey + "CentraStage", false);
            File.Delete(Downloaded("centrastage.exe"));
            Assert.False(GlobalDeclaration.IsApplicationInstalled("centrastage"));

            new CentraStage().Init();
            Assert.True(ControllerFixture.WaitUntil(() => GlobalDeclaration.IsApplicationInstalled("centrastage"), 60));
            Assert.True(File.Exists(Downloaded("centrastage.exe")));
            // Each group's installer records its site: the one for the unit's group (units.json) ran.
            string group = (string)((JObject)JObject.Parse(File.ReadAllText(Path.Combine(ControllerFixture.RepoRoot, "stubs", "webapi", "data", "units.json")))
                .Properties().First(p => p.Name == fixture.Controller.Unit.macFilter.mac).Value)["locationGroupCode"];
            Assert.Equal("Site: " + (string.IsNullOrEmpty(group) ? "Default" : group), Common.GetValueInstalledProgramFromRegistry(RegistryView.Registry32, "centrastage", "Comments"));

            // Installed now: nothing is downloaded again.
            File.Delete(Downloaded("centrastage.exe"));
            new CentraStage().Init();
            Assert.False(ControllerFixture.WaitUntil(() => File.Exists(Downloaded("centrastage.exe")), 5));
        }

        // ---- Splashtop ----

        private static bool SplashtopInstalled
        {
            get { return GlobalDeclaration.IsApplicationInstalled(Splashtop.SPLASHTOP_APP_NAME); }
        }

        private static int[] ServerIds
        {
            get { return Process.GetProcessesByName("SRServer").Select(p => p.Id).Where(Running).ToArray(); }
        }

        // A killed server whose parent (the installer) has gone stays a zombie until reaped.
        private static bool Running(int id)
        {
            try
            {
                return !File.ReadAllText("/proc/" + id + "/stat").Contains(") Z ");
            }
            catch (IOException)
            {
                return false;
            }
        }

        private void InstallSplashtop()
        {
            if (!SplashtopInstalled)
            {
                fixture.Controller.Splashtop.ReinstallSplashtop(false);
                Assert.True(ControllerFixture.WaitUntil(() => SplashtopInstalled && ServerIds.Length == 1, 60));
            }
        }

        private void UninstallSplashtop()
        {
            if (SplashtopInstalled)
            {
                fixture.Controller.Splashtop.UninstallSplashtop();
            }
        }

        [Fact]
        public void SplashtopReinstallUninstallsThenInstallsFromTheWebAPI()
        {
            InstallSplashtop();
            try
            {
                DateTime installed = File.GetLastWriteTime("/opt/splashtop/SRServer.exe");
                int[] before = ServerIds;
                Assert.Equal("Reinstalling Splashtop ...", Run("splashtop reinstall", LOG_TYPE.SUCCESS));
                Assert.True(ControllerFixture.WaitUntil(() => SplashtopInstalled && File.GetLastWriteTime("/opt/splashtop/SRServer.exe") > installed
                    && ServerIds.Length == 1 && !ServerIds.SequenceEqual(before), 60));
                Assert.True(File.Exists(Downloaded("SplashtopStreamer.exe")));
            }
            finally
            {
                UninstallSplashtop();
            }
        }

        [Fact]
        public void SplashtopUninstallRunsItsUninstallString()
        {
            InstallSplashtop();
            Assert.Equal("Uninstalling Splashtop ...", Run("splashtop uninstall", LOG_TYPE.SUCCESS));
            Assert.False(SplashtopInstalled);
            Assert.Empty(ServerIds);
            Assert.False(Directory.Exists("/opt/splashtop"));
        }

        [Fact]
        public void SplashtopRestartEndsAndStartsItsServer()
        {
            InstallSplashtop();
            try
            {
                int[] before = ServerIds;
                Assert.Equal("Restarting Splashtop ...", Run("splashtop restart", LOG_TYPE.SUCCESS));
                Assert.Single(ServerIds);
                Assert.DoesNotContain(ServerIds[0], before);
            }
            finally
            {
                UninstallSplashtop();
            }
        }

        /// <summary>
        /// An unknown argument is refused; restart and uninstall of a tool not installed fail.
        /// </summary>
        [Theory]
        [InlineData("splashtop repair", "Invalid Splashtop Parameters given!")]
        [InlineData("splashtop RESTART", "Error Restarting Splashtop!")]
        [InlineData("splashtop uninstall", "Error Uninstalling Splashtop!")]
        public void SplashtopErrors(string commandLine, string result)
        {
            UninstallSplashtop();
            Assert.Equal(result, Run(commandLine, LOG_TYPE.ERROR));
        }

        // ---- BroadSign player ----

        private Process StartPlayer(LineSink output)
        {
            Process player = fixture.StartStub("broadsign/player.py", "", output);
            Assert.True(ControllerFixture.WaitUntil(() => output.Text.Contains("stand-in on 127.0.0.1:2323"), 20));
            return player;
        }

        [Fact]
        public void PushClearsAndPushesThePlayer()
        {
            Run("push", LOG_TYPE.ERROR);
            LineSink output = new LineSink();
            Process player = StartPlayer(output);
            try
            {
                Assert.Equal("BroadSign Pushed", Run("push", LOG_TYPE.INFO));
                string said = output.Text;
                int clear = said.IndexOf("clear -> Clear requests command completed");
                Assert.True(clear >= 0 && clear < said.IndexOf("push -> Push requests command completed"), said);
            }
            finally
            {
                player.Kill();
            }
        }

        private void PlaceTrigger(string args)
        {
            Process.Start("bash", Path.Combine(ControllerFixture.RepoRoot, "stubs", "broadsign", "place-trigger.sh") + " " + fixture.WorkDir + args).WaitForExit();
        }

        [Fact]
        public void TriggerRunsTheTriggerProgram()
        {
            Assert.Equal(LOG_TYPE.WARNING, RunType("b_trigger promo"));
            PlaceTrigger("");
            LineSink output = new LineSink();
            Process player = StartPlayer(output);
            try
            {
                Assert.Contains("trigger \"summer\" queued", Run("b_trigger summer 5000", LOG_TYPE.MESSAGE));
                Assert.Contains("trigger summer -s UNITY-TRIGGER -r 1 -d 5000 -> ", output.Text);
                Assert.Equal(LOG_TYPE.ERROR, RunType("b_trigger"));
            }
            finally
            {
                player.Kill();
                PlaceTrigger(" --remove");
            }
        }

        private LOG_TYPE RunType(string commandLine)
        {
            LOG_TYPE type;
            fixture.Run(commandLine, out type);
            return type;
        }

        private const string PlayerIdFile = "/opt/broadsign/suite/bsp/share/bsp/display_unit_external_id.txt";

        [Fact]
        public void ChangedBroadSignNameRenamesTheUnitAndRepostsItsInfo()
        {
            Unit unit = fixture.Controller.Unit;
            string saved = File.ReadAllText(PlayerIdFile), savedName = unit.BroadSignName, savedPC = unit.PCName;
            string name = "PLAYER-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string posted = Path.Combine(fixture.PostedDir, "info.jsonl");
            BroadSign broadSign = null;
            try
            {
                File.WriteAllText(PlayerIdFile, name + "\n");
                broadSign = new BroadSign();
                Assert.True(ControllerFixture.WaitUntil(() => unit.BroadSignName == name && unit.PCName == name, 20));
                Assert.True(ControllerFixture.WaitUntil(() => File.Exists(posted) && File.ReadAllLines(posted).Any(l => (string)JObject.Parse(l)["pcName"] == name), 20));

                // A player ID that can no longer be used gives the unit its PC name back.
                broadSign.Dispose();
                File.WriteAllText(PlayerIdFile, "x");
                broadSign = new BroadSign();
                Assert.True(ControllerFixture.WaitUntil(() => unit.BroadSignName == "" && unit.PCName == Environment.MachineName, 20));
            }
            finally
            {
                if (broadSign != null) broadSign.Dispose();
                File.WriteAllText(PlayerIdFile, saved);
                unit.BroadSignName = savedName;
                unit.PCName = savedPC;
            }
        }

        /// <summary>
        /// The player's ID becomes a file-name-safe unit name; one shorter than 2 characters is refused.
        /// </summary>
        [Theory]
        [InlineData(" Lobby Screen 2 \nsecond line\n", "Lobby_Screen_2")]
        [InlineData("Hall/A", "HallA")]
        [InlineData("x", "")]
        public void BroadSignNameFromThePlayerIdFile(string content, string expected)
        {
            string saved = File.ReadAllText(PlayerIdFile);
            try
            {
                File.WriteAllText(PlayerIdFile, content);
                Assert.Equal(expected, BroadSign.getBroadSignName());
            }
            finally
            {
                File.WriteAllText(PlayerIdFile, saved);
            }
        }

        // ---- the program itself: update and watchdog (a second instance, started as the README says) ----

        /// <summary>
        /// Starts the program in a folder of its own with the fixture's settings and a Central
        /// stand-in of its own; returns once it has connected.
        /// </summary>
        private Process StartProgram(string args, LineSink central, out Process centralStub)
        {
            string dir = Path.Combine(fixture.WorkDir, "instance-" + Guid.NewGuid().ToString("N"));
            ControllerFixture.PrepareWorkDir(dir);
            int port = ControllerFixture.FreePort();
            fixture.WriteSettings(dir, port);
            centralStub = fixture.StartStub("central/central.py", port.ToString(), central);
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = dir
            };
            info.EnvironmentVariables["PATH"] = Path.Combine(ControllerFixture.RepoRoot, "stubs", "path") + ":" + Environment.GetEnvironmentVariable("PATH");
            Process program = Process.Start(info);
            program.OutputDataReceived += (s, e) => { };
            program.ErrorDataReceived += (s, e) => { };
            program.BeginOutputReadLine();
            program.BeginErrorReadLine();
            Assert.True(ControllerFixture.WaitUntil(() => central.Text.Contains(" CONNECT "), 90), central.Text);
            return program;
        }

        private static int[] WatchdogIds
        {
            get { return Process.GetProcessesByName("UnityWatchdog2").Select(p => p.Id).ToArray(); }
        }

        [Fact]
        public void UpdateStartsTheBootstrapperAndTheProgramExits()
        {
            string log = Path.Combine(Bin, "bootstrap.log");
            File.Delete(log);
            int[] watchdogs = WatchdogIds;
            LineSink central = new LineSink();
            Process centralStub;
            Process program = StartProgram("nowd", central, out centralStub);
            try
            {
                Assert.Equal(watchdogs, WatchdogIds);
                ControllerFixture.Type(centralStub, "update");
                Assert.True(program.WaitForExit(60000), central.Text);
                Assert.True(ControllerFixture.WaitUntil(() => File.Exists(log) && File.ReadAllText(log).Contains("process " + program.Id + " exited"), 20));
                Assert.Contains("started: mode=update wait=" + program.Id, File.ReadAllText(log));
            }
            finally
            {
                if (!program.HasExited) program.Kill();
                centralStub.Kill();
            }
        }

        [Fact]
        public void WatchdogIsLaunchedAtStartAndKilledOnExit()
        {
            int[] before = WatchdogIds;
            LineSink central = new LineSink();
            Process centralStub;
            Process program = StartProgram("", central, out centralStub);
            try
            {
                Assert.Equal(Math.Max(before.Length, 1), WatchdogIds.Length);
                ControllerFixture.Type(centralStub, "exit");
                Assert.True(program.WaitForExit(60000), central.Text);
                Assert.Equal(Math.Max(before.Length - 1, 0), WatchdogIds.Length);
            }
            finally
            {
                if (!program.HasExited) program.Kill();
                centralStub.Kill();
                foreach (Process p in Process.GetProcessesByName("UnityWatchdog2").Where(p => !before.Contains(p.Id))) p.Kill();
            }
        }
    }
}
