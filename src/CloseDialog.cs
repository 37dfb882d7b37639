using System;
using System.Windows.Forms;

namespace Unity {
    /// <summary>
    /// <para>The close dialog class.</para>
    /// </summary>
    ///
    public partial class CloseDialog : Form {

        /// <summary>
        /// <para>The close dialog constructor.</para>
        /// </summary>
        ///
        public CloseDialog() {
            InitializeComponent();
        }

        /// <summary>
        /// <para>The on button click event.</para>
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        ///
        private void btnOK_Click(object sender, EventArgs e) {

            // Let's set the result to deal with it elsewhere

            if (optHide.Checked) {
                this.DialogResult = DialogResult.No;
            } else if (optExit.Checked) {
                this.DialogResult = DialogResult.Yes;
            } else {
                this.DialogResult = DialogResult.Abort;
            }

            this.Close();
        }
    }
}
