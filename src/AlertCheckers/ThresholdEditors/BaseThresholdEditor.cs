using System.Windows.Forms;

namespace Unity.AlertCheckers.ThresholdEditors
{
    /// <summary>
    /// Base of every threshold editor AlertsForm opens. A concrete editor derives directly from it
    /// and its (Form owner, IAlertChecker checker) constructor shows itself modally and saves.
    /// </summary>
    public class BaseThresholdEditor : Form
    {
        public BaseThresholdEditor()
        {
            this.BackColor = System.Drawing.Color.White;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
        }
    }
}
