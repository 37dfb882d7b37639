using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Unity.AlertCheckers.ThresholdEditors
{
    public partial class DiskSpaceThresholdEditor : BaseThresholdEditor
    {
        private DiskSpaceAlertChecker checker;

        /// <summary>
        /// Shows the checker's thresholds over owner and returns once the dialog is closed; Save
        /// writes them to the checker (and so to Settings.alertThresholds).
        /// </summary>
        public DiskSpaceThresholdEditor(Form owner, IAlertChecker checker)
        {
            this.checker = (DiskSpaceAlertChecker)checker;
            InitializeComponent();

            Dictionary<AlertSeverity, int> thresholds = this.checker.Thresholds;
            criticalUpDown.Value = thresholds[AlertSeverity.CRITICAL];
            severeUpDown.Value = thresholds[AlertSeverity.SEVERE];
            warningUpDown.Value = thresholds[AlertSeverity.WARNING];
            minorUpDown.Value = thresholds[AlertSeverity.MINOR];

            this.ShowDialog(owner);
            this.Dispose();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            checker.Thresholds = new Dictionary<AlertSeverity, int>()
            {
                {AlertSeverity.CRITICAL, (int)criticalUpDown.Value},
                {AlertSeverity.SEVERE, (int)severeUpDown.Value},
                {AlertSeverity.WARNING, (int)warningUpDown.Value},
                {AlertSeverity.MINOR, (int)minorUpDown.Value},
            };
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
