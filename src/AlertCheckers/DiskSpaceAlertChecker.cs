using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Unity.Classes;
using Unity.Config;

namespace Unity.AlertCheckers
{
    /// <summary>
    /// Watches the free space of the drive that holds the program's data folder. Every
    /// AlertSeverity has a threshold in percent free; the most severe one that the free space is
    /// below is raised, so free space equal to a threshold does not raise it, and 0 never raises.
    /// Thresholds live in Settings.alertThresholds, a JSON object keyed by checker, e.g.
    /// {"diskSpace":{"CRITICAL":2,"SEVERE":5,"WARNING":10,"MINOR":20}}; missing ones take the defaults.
    /// </summary>
    public class DiskSpaceAlertChecker : IAlertChecker
    {
        public const string CheckerName = "Free disk space";
        private const string ThresholdsKey = "diskSpace";

        private static readonly Dictionary<AlertSeverity, int> DefaultThresholds = new Dictionary<AlertSeverity, int>()
        {
            {AlertSeverity.CRITICAL, 2},
            {AlertSeverity.SEVERE, 5},
            {AlertSeverity.WARNING, 10},
            {AlertSeverity.MINOR, 20},
        };

        public string Name
        {
            get
            {
                Dictionary<AlertSeverity, int> thresholds = Thresholds;
                List<string> parts = new List<string>();
                foreach (AlertSeverity severity in Enum.GetValues(typeof(AlertSeverity)))
                {
                    parts.Add(severity + " < " + thresholds[severity] + "%");
                }
                return CheckerName + " (" + GetDataDrive().Name + "): " + String.Join(", ", parts);
            }
        }

        public bool Enabled
        {
            get { return true; }
        }

        public Type GetEditor
        {
            get { return typeof(ThresholdEditors.DiskSpaceThresholdEditor); }
        }

        /// <summary>
        /// One threshold (percent free) per AlertSeverity. Setting it saves
        /// Settings.alertThresholds.
        /// </summary>
        public Dictionary<AlertSeverity, int> Thresholds
        {
            get
            {
                JObject mine = ReadAllThresholds()[ThresholdsKey] as JObject;
                Dictionary<AlertSeverity, int> thresholds = new Dictionary<AlertSeverity, int>();
                foreach (AlertSeverity severity in Enum.GetValues(typeof(AlertSeverity)))
                {
                    JToken value = mine == null ? null : mine[severity.ToString()];
                    thresholds.Add(severity, value == null ? DefaultThresholds[severity] : (int)value);
                }
                return thresholds;
            }
            set
            {
                JObject all = ReadAllThresholds();
                all[ThresholdsKey] = JObject.FromObject(value);
                Settings.alertThresholds = all.ToString(Formatting.None);
            }
        }

        private static JObject ReadAllThresholds()
        {
            string json = Settings.alertThresholds;
            return String.IsNullOrWhiteSpace(json) ? new JObject() : JObject.Parse(json);
        }

        /// <summary>
        /// The drive whose root is the longest start of the data folder's path (C:\ on Windows, a
        /// mount point here).
        /// </summary>
        private static DriveInfo GetDataDrive()
        {
            string path = Path.GetFullPath(Settings.dataLocalPath);
            DriveInfo dataDrive = null;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                string root = drive.RootDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (path.StartsWith(root, StringComparison.OrdinalIgnoreCase) &&
                    (dataDrive == null || root.Length > dataDrive.RootDirectory.FullName.Length))
                {
                    dataDrive = drive;
                }
            }
            return dataDrive;
        }

        /// <summary>
        /// The alert the free space calls for, or null when it is at or above every threshold.
        /// </summary>
        internal Alert Evaluate(double freePercent, string driveName)
        {
            Dictionary<AlertSeverity, int> thresholds = Thresholds;
            // Enum order is most severe first
            foreach (AlertSeverity severity in Enum.GetValues(typeof(AlertSeverity)))
            {
                if (freePercent < thresholds[severity])
                {
                    return new Alert(severity, String.Format("{0:0.#}% free on {1}, below {2}%", freePercent, driveName, thresholds[severity]), CheckerName);
                }
            }
            return null;
        }

        public void Check(AlertsReceivedDelegate alertsReceived)
        {
            DriveInfo drive = GetDataDrive();
            Alert alert = Evaluate(100.0 * drive.AvailableFreeSpace / drive.TotalSize, drive.Name);
            if (alert != null)
            {
                alertsReceived(new List<Alert>() { alert });
            }
        }
    }
}
