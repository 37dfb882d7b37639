using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Unity
{
    /// <summary>
    /// Dialog that show the downloading progress.
    /// </summary>
    public class FileDownloader : Form
    {

        #region Properties

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private GroupBox groupBox1;
        private ProgressBar progressBar;
        private Label progressInfoLabel;
        private Label progresslabel;
        private Label fileLocationLabel;
        private Label fileLabel;


        #endregion


        public FileDownloader()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Indicates the download is completed.
        /// </summary>
        /// <param name="response">Server response.</param>
        public void Completed(System.Net.WebResponse response)
        {
            // Invoke blocks the calling thread until the UI thread has run completed, so the
            // dialog is already disposed when this returns.
            if (this.InvokeRequired)
            {
                this.Invoke(new CompletedDelegate(completed), new object[] { response });
            }
            else
            {
                completed(response);
            }
        }//Completed 

        /// <summary>
        /// Indicates the download is completed.
        /// </summary>
        /// <param name="response">The exception.</param>
        public void Completed(System.Exception error)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new CompletedDelegate(completed), new object[] { error });
            }
            else
            {
                completed(error);
            }
        }//Completed

        /// <summary>
        /// Uploading completed handler.
        /// </summary>
        /// <param name="param">Server response or the thrown exception.</param>
        private void completed(object param)
        {
            // Every path ends by disposing the dialog, so it cannot be reused after either
            // Completed call.
            if (param is System.Net.WebResponse)
            {
                //server response
                System.Net.WebResponse response = param as System.Net.WebResponse;

                this.fileLocationLabel.Text = "Upload Complete!";
                this.progressInfoLabel.Text = "100%";

            }
            else if (param is System.Exception)
            {
                //it is exception
                System.Exception exception = param as System.Exception;
                this.fileLocationLabel.Text = "Upload Error!";
            }

            //close dialog
            this.Dispose();
        }//completed


        /// <summary>
        /// Updates the Upload Info.
        /// </summary>
        /// <param name="progress">Persentage progress of uploaded8downloaded.</param>
        public void ProgressChanged(int progress, string filename)
        {
            // From another thread, this re-enters itself on the UI thread. progress must lie
            // within the bar's range, 0 to 100 by default, or setting Value throws.
            if (this.InvokeRequired)
            {
                this.Invoke(new ProgressChangedDelegate(ProgressChanged), new object[] { progress, filename });
            }
            else
            {
                //update controls
                this.progressBar.Value = progress;
                progressInfoLabel.Text = progress + "%";
                this.fileLocationLabel.Text = filename;
            }

        }//ProgressChanged


        //delegates
        private delegate void CompletedDelegate(object responseOrError);
        private delegate void ProgressChangedDelegate(int progress, string filename);


        #region Destructors

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so it stays null and this
            // branch is skipped.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            
            base.Dispose(disposing);
        }//Dispose

        #endregion


        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.progressInfoLabel = new System.Windows.Forms.Label();
            this.progresslabel = new System.Windows.Forms.Label();
            this.fileLocationLabel = new System.Windows.Forms.Label();
            this.fileLabel = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.progressBar);
            this.groupBox1.Controls.Add(this.progressInfoLabel);
            this.groupBox1.Controls.Add(this.progresslabel);
            this.groupBox1.Controls.Add(this.fileLocationLabel);
            this.groupBox1.Controls.Add(this.fileLabel);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(481, 129);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Downloading";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(21, 89);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(438, 23);
            this.progressBar.TabIndex = 4;
            // 
            // progressInfoLabel
            // 
            this.progressInfoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.progressInfoLabel.Location = new System.Drawing.Point(75, 59);
            this.progressInfoLabel.Name = "progressInfoLabel";
            this.progressInfoLabel.Size = new System.Drawing.Size(400, 13);
            this.progressInfoLabel.TabIndex = 3;
            this.progressInfoLabel.Text = "location";
            // 
            // progresslabel
            // 
            this.progresslabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.progresslabel.AutoSize = true;
            this.progresslabel.Location = new System.Drawing.Point(18, 59);
            this.progresslabel.Name = "progresslabel";
            this.progresslabel.Size = new System.Drawing.Size(51, 13);
            this.progresslabel.TabIndex = 2;
            this.progresslabel.Text = "Progress:";
            // 
            // fileLocationLabel
            // 
            this.fileLocationLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.fileLocationLabel.Location = new System.Drawing.Point(50, 32);
            this.fileLocationLabel.Name = "fileLocationLabel";
            this.fileLocationLabel.Size = new System.Drawing.Size(425, 13);
            this.fileLocationLabel.TabIndex = 1;
            this.fileLocationLabel.Text = "location";
            // 
            // fileLabel
            // 
            this.fileLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.fileLabel.AutoSize = true;
            this.fileLabel.Location = new System.Drawing.Point(18, 32);
            this.fileLabel.Name = "fileLabel";
            this.fileLabel.Size = new System.Drawing.Size(26, 13);
            this.fileLabel.TabIndex = 0;
            this.fileLabel.Text = "File:";
            // 
            // FileDownloader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(505, 153);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FileDownloader";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Downloading File";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion


    }//FileDownloader
}//namespace
