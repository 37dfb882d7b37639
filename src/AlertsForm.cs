/*
 * Lists the enabled alert checkers from the controller's alert manager and lets the user edit one
 * checker's thresholds from a right-click menu. On load the manager's checkers are filtered into a
 * binding list that the list box shows by its Name property. A mouse press selects the item under
 * the cursor and a right-click opens the menu. Choosing Edit builds the checker's editor type by
 * reflection, passing this form and the checker, and then redraws the list so changed names show.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

using Unity.AlertCheckers;
using Unity.AlertCheckers.ThresholdEditors;

namespace Unity
{
    public partial class AlertsForm : Form
    {
        public AlertsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// alertManager is a field declared with the designer code and is set only here, so nothing
        /// else in the form should use it before Load has run.
        /// </summary>
        private void AlertsForm_Load(object sender, EventArgs e)
        {
            alertManager = Program.Controller.AlertManager;

            BindingList<IAlertChecker> allList = new BindingList<IAlertChecker>(alertManager.GetAlertCheckers());
            BindingList<IAlertChecker> enabledList = new BindingList<IAlertChecker>();

            foreach (IAlertChecker alertChecker in allList)
            {
                if (alertChecker.Enabled)
                {
                    enabledList.Add(alertChecker);
                }
            }
          
            // Clearing allList only empties that wrapper list; enabledList keeps its own
            // references to the enabled checkers, so the list box is unaffected.
            allList.Clear();

            alertsListBox.DisplayMember = "Name";
            alertsListBox.DataSource = enabledList;
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            // Disposing the form closes its window and releases its controls.
            this.Dispose();
        }

        private void editMenuItem_Click(object sender, EventArgs e)
        {
            // SelectedItem is null when the mouse press landed below the last item, because the
            // MouseDown handler then cleared the selection.
            IAlertChecker selectedAlert = (IAlertChecker)alertsListBox.SelectedItem;
            if (selectedAlert == null)
            {
                return;
            }

            Type thresholdEditor = selectedAlert.GetEditor;

            // Only a type whose direct base class is BaseThresholdEditor is created; a type two
            // levels below it fails this test and the menu item does nothing.
            if (thresholdEditor.BaseType == typeof(BaseThresholdEditor))
            {
                Object[] args = { this, selectedAlert };
                // The new editor instance is not kept. RefreshItems is non-public on ListBox, so
                // reflection is used to make the list re-read each item's display text.
                Activator.CreateInstance(thresholdEditor, args);

                // Update the listbox since there's probably some changes now
                typeof(ListBox).InvokeMember("RefreshItems", BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.NonPublic, null, alertsListBox, new object[] { });
            }
        }

        private void alertsListBox_MouseDown(object sender, MouseEventArgs e)
        {
            // IndexFromPoint returns -1 for a point below the last item, which clears the
            // selection. This runs for every mouse button, so a left click also selects.
            alertsListBox.SelectedIndex = alertsListBox.IndexFromPoint(e.X, e.Y);

            if (e.Button == MouseButtons.Right)
            {
                alertsListBox.ContextMenuStrip.Show(alertsListBox, new Point(e.X, e.Y));
            }
        }
    }
}
