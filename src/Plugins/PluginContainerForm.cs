using System;
using System.Windows.Forms;

namespace Unity.Plugins
{
    /// <summary>
    /// Hosts plugin windows as MDI children so they can be shown or hidden together; stealthMode
    /// remembers the last hidden state so forms added later stay hidden.
    /// </summary>
    public class PluginContainerForm : Form
    {
        private bool stealthMode;
        private System.ComponentModel.IContainer components;
        private delegate void ShowFormsDelegate(bool showForms);
        
        public PluginContainerForm()
        {
            InitializeComponent();
            Show();
        }

        /// <summary>
        /// Closing by the user only hides the container, so its owned forms and their state survive
        /// until shown again; other close reasons pass through.
        /// </summary>
        private void PluginContainerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Hide();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Children lose their control box and cannot be closed by the user, so RemoveForm is the
        /// only way one leaves the container.
        /// </summary>
        public void AddForm(Form form)
        {
            form.ControlBox = false;
            form.FormClosing += child_FormClosing;
            AddOwnedForm(form);
            form.MdiParent = this;
            // While hidden, a new form is registered but not shown; ShowForms(true) shows it
            // later.
            if (!stealthMode)
            {
                form.Show();
            }
        }

        /// <summary>
        /// May be called from any thread; off the UI thread it marshals itself back through Invoke.
        /// </summary>
        public void ShowForms(bool showForms)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new ShowFormsDelegate(ShowForms), showForms);
                }
                catch (System.ComponentModel.InvalidAsynchronousStateException)
                {}
            }
            else
            {
                // Set before the loops so AddForm on this thread sees the new state.
                stealthMode = !showForms;
                if (showForms)
                {
                    // The container first, so that its children are shown inside a visible one
                    Show();
                    foreach (Form form in OwnedForms)
                    {
                        if (!form.IsDisposed)
                        {
                            // An MDI child is not top-level: it is shown in the container, with no owner
                            form.Show();
                        }
                    }
                }
                else
                {
                    foreach (Form form in OwnedForms)
                    {
                        if (!form.IsDisposed)
                        {
                            form.Hide();
                        }
                    }
                    Hide();
                }
            }
        }

        private void child_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Ownership is dropped first, so ShowForms no longer touches the form even if closing it
        /// fails below.
        /// </summary>
        public void RemoveForm(Form form)
        {
            RemoveOwnedForm(form);
            if (!form.IsDisposed)
            {
                try
                {
                    // Close and Dispose run on the form's own thread; a form whose handle is gone
                    // throws InvalidOperationException, which is ignored.
                    form.Invoke(new MethodInvoker(form.Close));
                    form.Invoke(new MethodInvoker(form.Dispose));
                }
                catch (InvalidOperationException)
                {}
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PluginContainerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(187, 151);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.IsMdiContainer = true;
            this.Name = "PluginContainerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Plugin Windows";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PluginContainerForm_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
