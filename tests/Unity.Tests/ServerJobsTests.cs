using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Unity.Classes;
using Unity.Config;
using Unity.SocketCommunicator;
using Unity_Common_Lib;
using Xunit;

namespace Unity.Tests
{
    /// <summary>
    /// The jobs that talk to the web API and Central, run through the controller against the
    /// stand-ins in stubs/webapi and stubs/central. Expected values come from the stand-in's data files.
    /// </summary>
    [Collection("Controller")]
    public class ServerJobsTests
    {
        private readonly ControllerFixture fixture;

        public ServerJobsTests(ControllerFixture fixture)
        {
            this.fixture = fixture;
        }

        private static readonly string DataDir = Path.Combine(ControllerFixture.RepoRoot, "stubs", "webapi", "data");

        private static JToken Data(string file)
        {
            return JToken.Parse(File.ReadAllText(Path.Combine(DataDir, file)));
        }

        /// <summary>
        /// The units.json row of the unit the controller runs as.
        /// </summary>
        private JObject UnitRow
        {
            get { return (JObject)((JObject)Data("units.json")).Properties().First(p => p.Name == fixture.Controller.Unit.macFilter.mac).Value; }
        }

        /// <summary>
        /// What the stand-in kept of the posts of one kind, oldest first.
        /// </summary>
        private JObject[] Posted(string kind)
        {
            string file = Path.Combine(fixture.PostedDir, kind + ".jsonl");
            return File.Exists(file) ? File.ReadAllLines(file).Select(JObject.Parse).ToArray() : new JObject[0];
        }

        private string Run(string commandLine, LOG_TYPE expected)
        {
            LOG_TYPE type;
            string result = fixture.Run(commandLine, out type);
            Assert.Equal(expected, type);
            return result;
        }

        private static string LocationLabel()
        {
            Label label = (Label)typeof(EngineerForm).GetField("lblLocationValue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Program.Controller.MainForm);
            return (string)Program.Controller.MainForm.Invoke((Func<string>)(() => label.Text));
        }

        private bool CentralSaid(string text, int times = 1)
        {
            string output = fixture.CentralOutput.Text;
            return (output.Length - output.Replace(text, "").Length) / text.Length >= times;
        }

        [Fact]
        public void PostInfoIsStoredAndRefillsTheLocation()
        {
            Unit unit = fixture.Controller.Unit;
            unit.location = "";
            fixture.Controller.MainForm.UpdateUnitInfo();
            Assert.True(ControllerFixture.WaitUntil(() => LocationLabel() == "", 10));
            int before = Posted("info").Length;
            try
            {
                Assert.StartsWith("Info POST Successful!", Run("post_info", LOG_TYPE.SUCCESS));
                Assert.True(Posted("info").Length > before);
                JObject posted = Posted("info").Last();
                Assert.Equal(unit.macFilter.mac, (string)posted["mac"]);
                Assert.Equal(unit.PCName, (string)posted["pcName"]);
                Assert.Equal((string)UnitRow["location"], unit.location);
                Assert.True(ControllerFixture.WaitUntil(() => LocationLabel() == (string)UnitRow["location"], 10));
            }
            finally
            {
                Settings.LocalConfigActive = true;
            }
        }

        /// <summary>
        /// An unknown MAC asks to replace a unit (-1|, or -2| when its PC name is another unit's);
        /// a post without a PC name is a set-up error.
        /// </summary>
        [Theory]
        [InlineData("0200000000FF", "NEW-PC", LOG_TYPE.WARN, "-1| You are trying to replace the Unit: NEW-PC", false)]
        [InlineData("0200000000FF", null, LOG_TYPE.WARN, "-2| You are trying to replace the Unit: ", false)]
        [InlineData(null, "", LOG_TYPE.ERROR, "PostInfo Error. Response: (-2): Missing MAC address and PC name", true)]
        public void PostInfoAnswersForUnitsNotRegistered(string mac, string pcName, LOG_TYPE type, string result, bool setupError)
        {
            Unit unit = fixture.Controller.Unit;
            string savedMac = unit.macFilter.activeMAC, savedName = unit.PCName;
            string registeredName = (string)UnitRow["pcName"];
            try
            {
                unit.macFilter.activeMAC = mac ?? savedMac;
                unit.PCName = pcName ?? registeredName;
                Assert.StartsWith(result, Run("post_info", type));
                Assert.Equal(setupError, unit.setupError);
            }
            finally
            {
                unit.macFilter.activeMAC = savedMac;
                unit.PCName = savedName;
                unit.setupError = false;
            }
        }

        /// <summary>
        /// What ConfigSettings.Update takes at start when the local file is not active: the unit's
        /// settings from unit_info.php, then the active global values over them.
        /// </summary>
        [Fact]
        public void SettingsComeFromUnitInfoAndGlobalData()
        {
            JObject unitSettings = (JObject)UnitRow["settings"];
            var global = Data("global_data.json").Where(g => (int)g["active"] == 1).ToDictionary(g => (string)g["id"], g => (int)g["value"]);

            Assert.True(Settings.UpdateSettingsObject());

            // rgbTimer's global value is not active; uptimeOfflineDuration's is, and wins over the unit's.
            Assert.Equal((int)unitSettings["rgbTimer"], Settings.rgbTimer);
            Assert.Equal(global["uptimeOfflineDuration"], Settings.uptimeOfflineDuration);
            Assert.Equal(global["feedCheckInterval"], Settings.feedCheckInterval);
        }

        [Fact]
        public void FeedsAreListedAndDownloadedToTheirStorePath()
        {
            JArray feeds = (JArray)Data("feeds.json")["*"];
            Assert.Equal("Feed List Synced! " + feeds.Count + " feeds listed for this unit.", Run("sync_feeds", LOG_TYPE.COMPLETE));

            JToken feed = feeds[0];
            string stored = Path.Combine(fixture.WorkDir, (string)feed["store_path"]);
            string source = Path.Combine(ControllerFixture.RepoRoot, "stubs", "webapi", "files", (string)feed["uri"]);
            Assert.True(ControllerFixture.WaitUntil(() => File.Exists(stored), 30));
            Assert.Equal(File.ReadAllText(source), File.ReadAllText(stored));
        }

        [Fact]
        public void SyncedScheduleRunsItsCommand()
        {
            string id = (string)Data("schedules.json")["*"][0]["id"];
            Assert.Equal("System Schedule Synced!", Run("sync_schedule", LOG_TYPE.COMPLETE));

            // Forgetting the last runs makes every schedule due now.
            Settings.scheduleLastRuns = "{}";
            Assert.True(ControllerFixture.WaitUntil(() => JObject.Parse(Settings.scheduleLastRuns)[id] != null, 10));
            Assert.True(DateTime.Now - DateTime.Parse((string)JObject.Parse(Settings.scheduleLastRuns)[id]) < TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// A schedule with interval 0 and no end date runs once a day from its start time; its run
        /// is recorded even when the record held nothing readable.
        /// </summary>
        [Fact]
        public void DailyScheduleRunsOnceADayFromItsStartTime()
        {
            string saved = Settings.scheduleLastRuns;
            try
            {
                Schedule daily = Schedule.buildFromJSON("{\"id\": 901, \"command\": \"chk_network\", \"start_date\": \"2024-01-01\", \"start_time\": \"00:00:00\", \"interval\": 0}");
                Settings.scheduleLastRuns = "";
                daily.LastRun = DateTime.Today.AddSeconds(-1);
                Assert.True(daily.RunNow);
                daily.LastRun = DateTime.Today;
                Assert.False(daily.RunNow);
            }
            finally
            {
                Settings.scheduleLastRuns = saved;
            }
        }

        /// <summary>
        /// Settings.Save writes config.json whole: one that fails partway leaves the file as it was.
        /// </summary>
        [Fact]
        public void FailedSettingsSaveKeepsConfigJson()
        {
            string url = Settings.internetCheckURL;
            try
            {
                Settings.Save();
                // A null value makes the save throw partway.
                Settings.internetCheckURL = null;
                Assert.Equal(url, (string)JObject.Parse(File.ReadAllText(Settings.SettingsPath))["internetCheckURL"]);
            }
            finally
            {
                Settings.internetCheckURL = url;
            }
        }

        [Fact]
        public void CentralHandshakeAndPing()
        {
            Unit unit = fixture.Controller.Unit;
            Assert.True(ControllerFixture.WaitUntil(() => fixture.Controller.SocketManager.IsConnected(), 60));
            Assert.True(CentralSaid("<- " + unit.macFilter.mac + " CONNECT " + unit.PCName));

            int pings = fixture.CentralOutput.Text.Split('\n').Count(l => l == "-> " + unit.macFilter.mac + " PING");
            Assert.Equal("Ping sent", Run("ping", LOG_TYPE.SUCCESS));
            Assert.True(ControllerFixture.WaitUntil(() => CentralSaid("-> " + unit.macFilter.mac + " PING", pings + 1), 10));
        }

        [Fact]
        public void TypedUnitCommandRunsAndItsResultGoesBack()
        {
            Assert.True(ControllerFixture.WaitUntil(() => fixture.Controller.SocketManager.IsConnected(), 60));
            fixture.TypeInCentral("chk_network");
            Assert.True(ControllerFixture.WaitUntil(() => CentralSaid(fixture.Controller.Unit.macFilter.mac + " UNIT_COMMAND_RESULT Network Connection OK!"), 20));
        }

        [Fact]
        public void ReconnectsAfterCentralRestarts()
        {
            string connect = "<- " + fixture.Controller.Unit.macFilter.mac + " CONNECT ";
            Assert.True(ControllerFixture.WaitUntil(() => fixture.Controller.SocketManager.IsConnected(), 60));
            int connects = fixture.CentralOutput.Text.Split('\n').Count(l => l.StartsWith(connect));

            fixture.StopCentral();
            fixture.StartCentral();
            Assert.True(ControllerFixture.WaitUntil(() => CentralSaid(connect, connects + 1), 120));
        }

        /// <summary>
        /// What the program does on exit (SocketManager.Dispose); the timer then connects again.
        /// </summary>
        [Fact]
        public void DisconnectIsSentWhenTheLinkCloses()
        {
            SocketManager manager = fixture.Controller.SocketManager;
            Assert.True(ControllerFixture.WaitUntil(() => manager.IsConnected(), 60));
            manager.SyncClose(true);
            Assert.True(ControllerFixture.WaitUntil(() => CentralSaid("<- " + fixture.Controller.Unit.macFilter.mac + " DISCONNECT RESTARTING"), 10));
            Assert.True(ControllerFixture.WaitUntil(() => manager.IsConnected(), 60));

            // A manager disposed of connects no more, whatever its timer would do.
            string connect = "<- " + fixture.Controller.Unit.macFilter.mac + " CONNECT ";
            SocketManager other = new SocketManager((message, type) => { });
            Assert.True(ControllerFixture.WaitUntil(() => other.IsConnected(), 60));
            other.Dispose();
            int connects = fixture.CentralOutput.Text.Split('\n').Count(l => l.StartsWith(connect));
            Assert.False(ControllerFixture.WaitUntil(() => CentralSaid(connect, connects + 1), Settings.centralInterval + 5));
        }

        /// <summary>
        /// While the program runs, the record holds today's online mark alone; a gap longer than
        /// uptimeOfflineDuration adds one offline entry, N its minutes, then the online mark.
        /// </summary>
        [Fact]
        public void UptimeRecordMarksOnlyAGapAsOffline()
        {
            Assert.True(ControllerFixture.WaitUntil(() => UptimeRecord().StartsWith(DateTime.Now.ToString("yyyy'/'MM'/'dd") + ",1."), 30), UptimeRecord());
            Assert.Matches(@"^[0-9/]{10},1\.\d\d:\d\d:\d\d$", UptimeRecord());

            File.WriteAllText(Path.Combine(UptimeFolder, "timestampLog.txt"), Convert.ToString(DateTime.Now.AddMinutes(-10)));
            UnitUptimeTracker tracker = new UnitUptimeTracker();
            try
            {
                Assert.True(ControllerFixture.WaitUntil(() => UptimeRecord().Contains(",0."), 30), UptimeRecord());
                Assert.Matches(@"^[0-9/]{10},1\.\d\d:\d\d:\d\d,0\.\d\d:\d\d:\d\d\.10,1\.\d\d:\d\d:\d\d$", UptimeRecord());
            }
            finally
            {
                tracker.Dispose();
            }

            // A timestamp left all NUL by a power loss tells of no gap: a new day's line holds the
            // online mark alone, and the same day's line gets nothing.
            string today = DateTime.Now.ToString("yyyy'/'MM'/'dd");
            string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy'/'MM'/'dd") + ",1.10:00:00";
            Assert.Matches("^" + yesterday + "\n" + today + @",1\.\d\d:\d\d:\d\d$", UptimeAfterLostTimestamp(yesterday));
            Assert.Equal(today + ",1.00:00:00", UptimeAfterLostTimestamp(today + ",1.00:00:00"));
        }

        /// <summary>
        /// The program started as the README starts it, in Berlin's time zone, the first minute after
        /// its clocks went forward (libfaketime sets the clock): the hour they skipped is no gap.
        /// </summary>
        [Fact]
        public void UptimeRecordSkipsTheClockJumpIntoSummerTime()
        {
            string workDir = Path.Combine(fixture.WorkDir, "summer-time");
            ControllerFixture.PrepareWorkDir(workDir);
            fixture.WriteSettings(workDir, ControllerFixture.FreePort());
            string uptime = Path.Combine(workDir, "C:", "TELVEFEN", "Unity", "unit_uptime");
            File.WriteAllText(Path.Combine(uptime, "uptimeCache.txt"), "2026/03/29,1.00:10:00");
            File.WriteAllText(Path.Combine(uptime, "timestampLog.txt"), Convert.ToString(new DateTime(2026, 3, 29, 1, 59, 40)));

            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\" nowd")
            {
                UseShellExecute = false,
                WorkingDirectory = workDir
            };
            info.EnvironmentVariables["TZ"] = "Europe/Berlin";
            info.EnvironmentVariables["FAKETIME"] = "@2026-03-29 03:00:40";
            info.EnvironmentVariables["LD_PRELOAD"] = "/usr/lib/x86_64-linux-gnu/faketime/libfaketimeMT.so.1";
            Process program = Process.Start(info);
            try
            {
                Assert.True(ControllerFixture.WaitUntil(() => File.ReadAllText(Path.Combine(uptime, "timestampLog.txt")).StartsWith(Convert.ToString(new DateTime(2026, 3, 29, 3, 0, 0)).Substring(0, 13)), 60));
                Thread.Sleep(1000);
                Assert.Equal("2026/03/29,1.00:10:00", File.ReadAllText(Path.Combine(uptime, "uptimeCache.txt")));
            }
            finally
            {
                program.Kill();
            }
        }

        private string UptimeAfterLostTimestamp(string record)
        {
            string timestamp = Path.Combine(UptimeFolder, "timestampLog.txt");
            File.WriteAllText(Path.Combine(UptimeFolder, "uptimeCache.txt"), record);
            File.WriteAllText(timestamp, new string('\0', 19));
            UnitUptimeTracker tracker = new UnitUptimeTracker();
            try
            {
                DateTime written;
                Assert.True(ControllerFixture.WaitUntil(() => DateTime.TryParse(File.ReadAllText(timestamp), out written), 30));
                return UptimeRecord();
            }
            finally
            {
                tracker.Dispose();
            }
        }

        private string UptimeFolder
        {
            get { return Path.Combine(fixture.WorkDir, "C:", "TELVEFEN", "Unity", "unit_uptime"); }
        }

        private string UptimeRecord()
        {
            using (StreamReader reader = new StreamReader(new FileStream(Path.Combine(UptimeFolder, "uptimeCache.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        [Fact]
        public void UptimeIsUploadedAtItsHour()
        {
            // Once the program's own first check has written the record, so that the two do not write at once.
            Assert.True(ControllerFixture.WaitUntil(() => UptimeRecord() != "", 30));
            int savedHour = Settings.uptimeInterval;
            Settings.uptimeInterval = DateTime.Now.Hour;
            int before = Posted("uptime").Length;
            UnitUptimeTracker tracker = new UnitUptimeTracker();
            try
            {
                Assert.True(ControllerFixture.WaitUntil(() => Posted("uptime").Length > before, 30));
                JObject posted = Posted("uptime").Last();
                Assert.Equal((string)UnitRow["id"], (string)posted["uid"]);
                Assert.Equal(Settings.uptimeOfflineDuration.ToString(), (string)posted["OfflineDuration"]);
            }
            finally
            {
                tracker.Dispose();
                Settings.uptimeInterval = savedHour;
            }
        }

        [Fact]
        public void CheckNetworkOpensTheInternetCheckURL()
        {
            string url = Settings.internetCheckURL;
            try
            {
                Assert.Equal("Network Connection OK!", Run("chk_network", LOG_TYPE.SUCCESS));
                Settings.internetCheckURL = "http://127.0.0.1:" + ControllerFixture.FreePort() + "/";
                Assert.Equal("Network Connection Lost!", Run("chk_network", LOG_TYPE.ERROR));
            }
            finally
            {
                Settings.internetCheckURL = url;
            }
        }

        /// <summary>
        /// The program started as the README starts it, with a settings.json whose screenshot
        /// interval makes the main form's start-up throw: the crash handler posts the error.
        /// </summary>
        [Fact]
        public void CrashIsReportedToSaveError()
        {
            string workDir = Path.Combine(fixture.WorkDir, "crash");
            string settingsFile = Path.Combine(workDir, ControllerFixture.SettingsFile);
            Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
            JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(ControllerFixture.RepoRoot, "stubs", "settings.json")));
            settings["webServerRoot"] = settings["webServerRoot2"] = settings["internetCheckURL"] = "http://127.0.0.1:" + fixture.WebPort + "/";
            settings["commandServerPort"] = ControllerFixture.FreePort();
            settings["screenshotPostInterval"] = -5;
            File.WriteAllText(settingsFile, settings.ToString());
            int before = Posted("errors").Length;

            Process program = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\" nowd")
            {
                UseShellExecute = false,
                WorkingDirectory = workDir
            });
            try
            {
                Assert.True(program.WaitForExit(90000));
                Assert.Contains("ArgumentOutOfRangeException", (string)Posted("errors").Skip(before).Single()["error"]);
            }
            finally
            {
                if (!program.HasExited) program.Kill();
            }
        }
    }
}
