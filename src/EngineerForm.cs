using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Unity.Classes;
using Unity_Common_Lib;

namespace Unity {
    /// <summary>
    /// <para>The main window: the log, the command box, the unit's details and the connection states.</para>
    /// <para>Every public member may be called from any thread; the work is passed to the UI thread once
    /// the handle exists.</para>
    /// </summary>
    ///
    public partial class EngineerForm : Form {

        // Kept apart from the label so that GetLocationValue never waits on the UI thread.
        private volatile string location = "";

        public EngineerForm() {
            InitializeComponent();
        }

        /// <summary>
        /// <para>Runs the action on the UI thread, or here when the handle does not exist yet.</para>
        /// </summary>
        ///
        private void OnUIThread(MethodInvoker action) {
            if (InvokeRequired) {
                BeginInvoke(action);
            } else {
                action();
            }
        }

        public void AddLog(string message, LOG_TYPE type) {
            string stamp = DateTime.Now.ToString("HH:mm:ss") + "  ";
            string[] lines = (message ?? "").Replace("\r", "").Split('\n');

            OnUIThread(delegate () {
                foreach (string line in lines) {
                    lstLog.Items.Add(stamp + line);
                }
                lstLog.TopIndex = lstLog.Items.Count - 1;
            });
        }

        public void ClearLog() {
            OnUIThread(delegate () { lstLog.Items.Clear(); });
        }

        public void UpdateNetworkConnected(bool connected) {
            OnUIThread(delegate () { SetStatus(lblNetworkValue, connected ? 1 : 0); });
        }

        public void UpdateCentralConnected(bool connected) {
            OnUIThread(delegate () { SetStatus(lblCentralValue, connected ? 1 : 0); });
        }

        /// <summary>
        /// <para>-1 disabled, 0 down, 1 up.</para>
        /// </summary>
        ///
        public void UpdateSerialStatus(int state) {
            OnUIThread(delegate () { SetStatus(lblSerialValue, state); });
        }

        private static void SetStatus(Label label, int state) {
            if (state > 0) {
                label.Text = "Connected";
                label.ForeColor = Color.Green;
            } else if (state == 0) {
                label.Text = "Disconnected";
                label.ForeColor = Color.Red;
            } else {
                label.Text = "Disabled";
                label.ForeColor = Color.Gray;
            }
        }

        public string GetLocationValue() {
            return location;
        }

        /// <summary>
        /// <para>Shows the details the controller's Unit holds now.</para>
        /// </summary>
        ///
        public void UpdateUnitInfo() {
            Unit unit = Program.Controller.Unit;
            string name = unit.PCName;
            string mac = unit.macFilter.mac;
            string unitId = unit.unitId.ToString();
            string newLocation = unit.location ?? "";
            string display = (unit.displayManufacturer + " " + unit.displayName).Trim();

            OnUIThread(delegate () {
                lblUnitNameValue.Text = name;
                lblMacValue.Text = mac;
                lblUnitIdValue.Text = unitId;
                lblLocationValue.Text = newLocation;
                lblDisplayValue.Text = display;
                location = newLocation;
            });
        }

        public void CursorStatus(bool show) {
            OnUIThread(delegate () {
                if (show) {
                    Cursor.Show();
                } else {
                    Cursor.Hide();
                }
            });
        }

        private void txtCommand_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode != Keys.Enter) {
                return;
            }

            e.SuppressKeyPress = true;
            string command = txtCommand.Text.Trim();
            txtCommand.Clear();

            if (command != "") {
                Program.Controller.ExecuteCommand(command);
            }
        }

        private void btnScreenshot_Click(object sender, EventArgs e) {
            Unit unit = Program.Controller.Unit;

            if (!File.Exists(unit.ScreenshotLocation)) {
                AddLog("No screenshot has been taken yet", LOG_TYPE.WARNING);
                return;
            }

            ScreenshotDialog dialog = new ScreenshotDialog();
            dialog.imageLocation = unit.ScreenshotLocation;
            dialog.mac = unit.macFilter.mac;
            dialog.Show(this);
        }

        private void btnAlerts_Click(object sender, EventArgs e) {
            new AlertsForm().Show(this);
        }

        /// <summary>
        /// <para>Closing by the user asks what to do: No hides the window, Yes exits, Abort stays.</para>
        /// </summary>
        ///
        private void EngineerForm_FormClosing(object sender, FormClosingEventArgs e) {
            if (e.CloseReason != CloseReason.UserClosing) {
                return;
            }

            DialogResult result;
            using (CloseDialog dialog = new CloseDialog()) {
                result = dialog.ShowDialog(this);
            }

            if (result == DialogResult.Yes) {
                return;
            }

            e.Cancel = true;

            if (result == DialogResult.No) {
                Program.Controller.ToggleShowForms();
            }
        }
    }
}
