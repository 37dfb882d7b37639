using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Unity.AlertCheckers;
using Unity.AlertCheckers.ThresholdEditors;
using Unity.Classes;
using Unity.Config;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Unity.Tests
{
    [Collection("Controller")]
    public class AlertsTests : IDisposable
    {
        private readonly ControllerFixture fixture;
        private readonly string savedThresholds;

        public AlertsTests(ControllerFixture fixture)
        {
            this.fixture = fixture;
            savedThresholds = Settings.alertThresholds;
        }

        public void Dispose()
        {
            Settings.alertThresholds = savedThresholds;
        }

        [Theory]
        [InlineData(1.9, AlertSeverity.CRITICAL)]
        [InlineData(2.0, AlertSeverity.SEVERE)]
        [InlineData(4.9, AlertSeverity.SEVERE)]
        [InlineData(5.0, AlertSeverity.WARNING)]
        [InlineData(9.9, AlertSeverity.WARNING)]
        [InlineData(10.0, AlertSeverity.MINOR)]
        [InlineData(19.9, AlertSeverity.MINOR)]
        [InlineData(20.0, null)]
        public void DiskSpace_RaisesMostSevereThresholdBelowWhichFreeSpaceLies(double freePercent, AlertSeverity? expected)
        {
            Settings.alertThresholds = "{\"diskSpace\":{\"CRITICAL\":2,\"SEVERE\":5,\"WARNING\":10,\"MINOR\":20}}";

            Alert alert = new DiskSpaceAlertChecker().Evaluate(freePercent, "/");

            Assert.Equal(expected, alert == null ? (AlertSeverity?)null : alert.Severity);
        }

        [Fact]
        public void DiskSpace_ZeroThresholdNeverRaisesAndMissingOnesTakeDefaults()
        {
            Settings.alertThresholds = "{\"diskSpace\":{\"CRITICAL\":0,\"SEVERE\":0}}";

            Alert alert = new DiskSpaceAlertChecker().Evaluate(0.0, "/");

            Assert.Equal(AlertSeverity.WARNING, alert.Severity);
        }

        /// <summary>
        /// AlertsForm lists the checker; Edit Thresholds... opens its editor; Save persists the
        /// thresholds in Settings.alertThresholds and the refreshed list shows them.
        /// </summary>
        [Fact]
        public void AlertsForm_EditThresholds_PersistsAndShowsInList()
        {
            Settings.alertThresholds = "";
            string listedBefore = null, listedAfter = null;
            Exception failure = null;

            Thread ui = new Thread(() =>
            {
                try
                {
                    AlertsForm form = new AlertsForm();
                    ListBox list = (ListBox)form.Controls.Find("alertsListBox", true)[0];
                    form.Shown += (s, e) =>
                    {
                        listedBefore = string.Join("|", list.Items.Cast<object>().Select(list.GetItemText));
                        list.SelectedIndex = 0;

                        // Once the editor is up, change WARNING and save.
                        System.Windows.Forms.Timer editorTimer = new System.Windows.Forms.Timer { Interval = 300 };
                        editorTimer.Tick += (s2, e2) =>
                        {
                            Form editor = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is DiskSpaceThresholdEditor);
                            if (editor == null) return;
                            editorTimer.Stop();
                            ((NumericUpDown)editor.Controls.Find("warningUpDown", true)[0]).Value = 33;
                            ((Button)editor.Controls.Find("saveButton", true)[0]).PerformClick();
                        };
                        editorTimer.Start();

                        typeof(AlertsForm).GetMethod("editMenuItem_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(form, new object[] { null, EventArgs.Empty });
                        editorTimer.Stop();

                        listedAfter = string.Join("|", list.Items.Cast<object>().Select(list.GetItemText));
                        form.Close();
                    };
                    Application.Run(form);
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(30)), "AlertsForm did not close");
            Assert.Null(failure);

            Assert.StartsWith(DiskSpaceAlertChecker.CheckerName, listedBefore);
            Assert.Contains("WARNING < 10%", listedBefore);
            Assert.Contains("WARNING < 33%", listedAfter);
            Assert.Contains("\"WARNING\":33", Settings.alertThresholds);
            Assert.Equal(33, new DiskSpaceAlertChecker().Thresholds[AlertSeverity.WARNING]);
        }

        /// <summary>
        /// Every alertsInterval seconds the enabled checkers run and what they raise is posted,
        /// with the MAC, to alertsPostURL.
        /// </summary>
        [Fact]
        public void AlertManager_ChecksEveryIntervalAndPostsAlertsWithMac()
        {
            int savedInterval = Settings.alertsInterval;
            Settings.alertThresholds = "{\"diskSpace\":{\"MINOR\":100}}";
            Settings.alertsInterval = 1;
            AlertManager alertManager = new AlertManager();
            try
            {
                string mac = fixture.Controller.Unit.macFilter.mac;
                Assert.True(ControllerFixture.WaitUntil(() => PostedAlerts().Any(post =>
                    (string)post["mac"] == mac && JArray.Parse((string)post["alerts"]).Any(alert =>
                        (string)alert["Severity"] == "MINOR" && (string)alert["CheckerName"] == DiskSpaceAlertChecker.CheckerName)), 15),
                    "No alert was posted");
            }
            finally
            {
                alertManager.Dispose();
                Settings.alertsInterval = savedInterval;
            }
        }

        /// <summary>
        /// The form posts the web API stand-in kept for alerts.php, one JSON object a line.
        /// </summary>
        private JObject[] PostedAlerts()
        {
            string file = Path.Combine(fixture.PostedDir, "alerts.jsonl");
            if (!File.Exists(file)) return new JObject[0];
            return File.ReadAllLines(file).Where(line => line.Trim() != "").Select(JObject.Parse).ToArray();
        }
    }
}
