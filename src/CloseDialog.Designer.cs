namespace Unity {
    partial class CloseDialog {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.optCancel = new System.Windows.Forms.RadioButton();
            this.optHide = new System.Windows.Forms.RadioButton();
            this.optExit = new System.Windows.Forms.RadioButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // optCancel
            // 
            this.optCancel.AutoSize = true;
            this.optCancel.Checked = true;
            this.optCancel.Location = new System.Drawing.Point(12, 12);
            this.optCancel.Name = "optCancel";
            this.optCancel.Size = new System.Drawing.Size(151, 17);
            this.optCancel.TabIndex = 0;
            this.optCancel.TabStop = true;
            this.optCancel.Text = "Nothing, close this window";
            this.optCancel.UseVisualStyleBackColor = true;
            // 
            // optHide
            // 
            this.optHide.AutoSize = true;
            this.optHide.Location = new System.Drawing.Point(12, 35);
            this.optHide.Name = "optHide";
            this.optHide.Size = new System.Drawing.Size(313, 17);
            this.optHide.TabIndex = 1;
            this.optHide.Text = "Hide the window, but keep Unity running (enter stealth mode)";
            this.optHide.UseVisualStyleBackColor = true;
            // 
            // optExit
            // 
            this.optExit.AutoSize = true;
            this.optExit.Location = new System.Drawing.Point(12, 58);
            this.optExit.Name = "optExit";
            this.optExit.Size = new System.Drawing.Size(122, 17);
            this.optExit.TabIndex = 2;
            this.optExit.Text = "Exit Unity completely";
            this.optExit.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(227, 76);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(116, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // CloseDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(355, 111);
            this.ControlBox = false;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.optExit);
            this.Controls.Add(this.optHide);
            this.Controls.Add(this.optCancel);
            this.Cursor = System.Windows.Forms.Cursors.Help;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CloseDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "What are you trying to do?";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton optCancel;
        private System.Windows.Forms.RadioButton optHide;
        private System.Windows.Forms.RadioButton optExit;
        private System.Windows.Forms.Button btnOK;
    }
}
