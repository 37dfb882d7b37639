namespace Unity.AlertCheckers.ThresholdEditors
{
    partial class DiskSpaceThresholdEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.criticalLabel = new System.Windows.Forms.Label();
            this.criticalUpDown = new System.Windows.Forms.NumericUpDown();
            this.severeLabel = new System.Windows.Forms.Label();
            this.severeUpDown = new System.Windows.Forms.NumericUpDown();
            this.warningLabel = new System.Windows.Forms.Label();
            this.warningUpDown = new System.Windows.Forms.NumericUpDown();
            this.minorLabel = new System.Windows.Forms.Label();
            this.minorUpDown = new System.Windows.Forms.NumericUpDown();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.criticalUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.severeUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warningUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minorUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // criticalLabel
            // 
            this.criticalLabel.AutoSize = true;
            this.criticalLabel.Location = new System.Drawing.Point(12, 17);
            this.criticalLabel.Name = "criticalLabel";
            this.criticalLabel.Text = "CRITICAL below (% free)";
            // 
            // criticalUpDown
            // 
            this.criticalUpDown.Location = new System.Drawing.Point(150, 15);
            this.criticalUpDown.Name = "criticalUpDown";
            this.criticalUpDown.Size = new System.Drawing.Size(60, 20);
            this.criticalUpDown.TabIndex = 0;
            // 
            // severeLabel
            // 
            this.severeLabel.AutoSize = true;
            this.severeLabel.Location = new System.Drawing.Point(12, 47);
            this.severeLabel.Name = "severeLabel";
            this.severeLabel.Text = "SEVERE below (% free)";
            // 
            // severeUpDown
            // 
            this.severeUpDown.Location = new System.Drawing.Point(150, 45);
            this.severeUpDown.Name = "severeUpDown";
            this.severeUpDown.Size = new System.Drawing.Size(60, 20);
            this.severeUpDown.TabIndex = 1;
            // 
            // warningLabel
            // 
            this.warningLabel.AutoSize = true;
            this.warningLabel.Location = new System.Drawing.Point(12, 77);
            this.warningLabel.Name = "warningLabel";
            this.warningLabel.Text = "WARNING below (% free)";
            // 
            // warningUpDown
            // 
            this.warningUpDown.Location = new System.Drawing.Point(150, 75);
            this.warningUpDown.Name = "warningUpDown";
            this.warningUpDown.Size = new System.Drawing.Size(60, 20);
            this.warningUpDown.TabIndex = 2;
            // 
            // minorLabel
            // 
            this.minorLabel.AutoSize = true;
            this.minorLabel.Location = new System.Drawing.Point(12, 107);
            this.minorLabel.Name = "minorLabel";
            this.minorLabel.Text = "MINOR below (% free)";
            // 
            // minorUpDown
            // 
            this.minorUpDown.Location = new System.Drawing.Point(150, 105);
            this.minorUpDown.Name = "minorUpDown";
            this.minorUpDown.Size = new System.Drawing.Size(60, 20);
            this.minorUpDown.TabIndex = 3;
            // 
            // saveButton
            // 
            this.saveButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.saveButton.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
            this.saveButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.saveButton.Location = new System.Drawing.Point(12, 140);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(95, 28);
            this.saveButton.TabIndex = 4;
            this.saveButton.Text = "Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cancelButton.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cancelButton.Location = new System.Drawing.Point(115, 140);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(95, 28);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // DiskSpaceThresholdEditor
            // 
            this.AcceptButton = this.saveButton;
            this.CancelButton = this.cancelButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(222, 180);
            this.Controls.Add(this.criticalLabel);
            this.Controls.Add(this.criticalUpDown);
            this.Controls.Add(this.severeLabel);
            this.Controls.Add(this.severeUpDown);
            this.Controls.Add(this.warningLabel);
            this.Controls.Add(this.warningUpDown);
            this.Controls.Add(this.minorLabel);
            this.Controls.Add(this.minorUpDown);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "DiskSpaceThresholdEditor";
            this.Text = "Free Disk Space Thresholds";
            ((System.ComponentModel.ISupportInitialize)(this.criticalUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.severeUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warningUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minorUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label criticalLabel;
        private System.Windows.Forms.NumericUpDown criticalUpDown;
        private System.Windows.Forms.Label severeLabel;
        private System.Windows.Forms.NumericUpDown severeUpDown;
        private System.Windows.Forms.Label warningLabel;
        private System.Windows.Forms.NumericUpDown warningUpDown;
        private System.Windows.Forms.Label minorLabel;
        private System.Windows.Forms.NumericUpDown minorUpDown;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
