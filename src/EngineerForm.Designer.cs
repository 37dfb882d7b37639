namespace Unity {
    partial class EngineerForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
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
            this.grpUnit = new System.Windows.Forms.GroupBox();
            this.lblUnitName = new System.Windows.Forms.Label();
            this.lblUnitNameValue = new System.Windows.Forms.Label();
            this.lblMac = new System.Windows.Forms.Label();
            this.lblMacValue = new System.Windows.Forms.Label();
            this.lblUnitId = new System.Windows.Forms.Label();
            this.lblUnitIdValue = new System.Windows.Forms.Label();
            this.lblLocation = new System.Windows.Forms.Label();
            this.lblLocationValue = new System.Windows.Forms.Label();
            this.lblDisplay = new System.Windows.Forms.Label();
            this.lblDisplayValue = new System.Windows.Forms.Label();
            this.grpStatus = new System.Windows.Forms.GroupBox();
            this.lblNetwork = new System.Windows.Forms.Label();
            this.lblNetworkValue = new System.Windows.Forms.Label();
            this.lblCentral = new System.Windows.Forms.Label();
            this.lblCentralValue = new System.Windows.Forms.Label();
            this.lblSerial = new System.Windows.Forms.Label();
            this.lblSerialValue = new System.Windows.Forms.Label();
            this.btnScreenshot = new System.Windows.Forms.Button();
            this.btnAlerts = new System.Windows.Forms.Button();
            this.lstLog = new System.Windows.Forms.ListBox();
            this.txtCommand = new System.Windows.Forms.TextBox();
            this.grpUnit.SuspendLayout();
            this.grpStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpUnit
            // 
            this.grpUnit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpUnit.Controls.Add(this.lblUnitName);
            this.grpUnit.Controls.Add(this.lblUnitNameValue);
            this.grpUnit.Controls.Add(this.lblMac);
            this.grpUnit.Controls.Add(this.lblMacValue);
            this.grpUnit.Controls.Add(this.lblUnitId);
            this.grpUnit.Controls.Add(this.lblUnitIdValue);
            this.grpUnit.Controls.Add(this.lblLocation);
            this.grpUnit.Controls.Add(this.lblLocationValue);
            this.grpUnit.Controls.Add(this.lblDisplay);
            this.grpUnit.Controls.Add(this.lblDisplayValue);
            this.grpUnit.Location = new System.Drawing.Point(12, 12);
            this.grpUnit.Name = "grpUnit";
            this.grpUnit.Size = new System.Drawing.Size(464, 124);
            this.grpUnit.TabIndex = 1;
            this.grpUnit.TabStop = false;
            this.grpUnit.Text = "Unit";
            // 
            // lblUnitName
            // 
            this.lblUnitName.AutoSize = true;
            this.lblUnitName.Location = new System.Drawing.Point(10, 20);
            this.lblUnitName.Name = "lblUnitName";
            this.lblUnitName.TabIndex = 0;
            this.lblUnitName.Text = "Unit Name:";
            // 
            // lblUnitNameValue
            // 
            this.lblUnitNameValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblUnitNameValue.AutoEllipsis = true;
            this.lblUnitNameValue.Location = new System.Drawing.Point(90, 20);
            this.lblUnitNameValue.Name = "lblUnitNameValue";
            this.lblUnitNameValue.Size = new System.Drawing.Size(364, 17);
            this.lblUnitNameValue.TabIndex = 1;
            // 
            // lblMac
            // 
            this.lblMac.AutoSize = true;
            this.lblMac.Location = new System.Drawing.Point(10, 40);
            this.lblMac.Name = "lblMac";
            this.lblMac.TabIndex = 2;
            this.lblMac.Text = "MAC:";
            // 
            // lblMacValue
            // 
            this.lblMacValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMacValue.AutoEllipsis = true;
            this.lblMacValue.Location = new System.Drawing.Point(90, 40);
            this.lblMacValue.Name = "lblMacValue";
            this.lblMacValue.Size = new System.Drawing.Size(364, 17);
            this.lblMacValue.TabIndex = 3;
            // 
            // lblUnitId
            // 
            this.lblUnitId.AutoSize = true;
            this.lblUnitId.Location = new System.Drawing.Point(10, 60);
            this.lblUnitId.Name = "lblUnitId";
            this.lblUnitId.TabIndex = 4;
            this.lblUnitId.Text = "Unit ID:";
            // 
            // lblUnitIdValue
            // 
            this.lblUnitIdValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblUnitIdValue.AutoEllipsis = true;
            this.lblUnitIdValue.Location = new System.Drawing.Point(90, 60);
            this.lblUnitIdValue.Name = "lblUnitIdValue";
            this.lblUnitIdValue.Size = new System.Drawing.Size(364, 17);
            this.lblUnitIdValue.TabIndex = 5;
            // 
            // lblLocation
            // 
            this.lblLocation.AutoSize = true;
            this.lblLocation.Location = new System.Drawing.Point(10, 80);
            this.lblLocation.Name = "lblLocation";
            this.lblLocation.TabIndex = 6;
            this.lblLocation.Text = "Location:";
            // 
            // lblLocationValue
            // 
            this.lblLocationValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLocationValue.AutoEllipsis = true;
            this.lblLocationValue.Location = new System.Drawing.Point(90, 80);
            this.lblLocationValue.Name = "lblLocationValue";
            this.lblLocationValue.Size = new System.Drawing.Size(364, 17);
            this.lblLocationValue.TabIndex = 7;
            // 
            // lblDisplay
            // 
            this.lblDisplay.AutoSize = true;
            this.lblDisplay.Location = new System.Drawing.Point(10, 100);
            this.lblDisplay.Name = "lblDisplay";
            this.lblDisplay.TabIndex = 8;
            this.lblDisplay.Text = "Display:";
            // 
            // lblDisplayValue
            // 
            this.lblDisplayValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDisplayValue.AutoEllipsis = true;
            this.lblDisplayValue.Location = new System.Drawing.Point(90, 100);
            this.lblDisplayValue.Name = "lblDisplayValue";
            this.lblDisplayValue.Size = new System.Drawing.Size(364, 17);
            this.lblDisplayValue.TabIndex = 9;
            // 
            // grpStatus
            // 
            this.grpStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.grpStatus.Controls.Add(this.lblNetwork);
            this.grpStatus.Controls.Add(this.lblNetworkValue);
            this.grpStatus.Controls.Add(this.lblCentral);
            this.grpStatus.Controls.Add(this.lblCentralValue);
            this.grpStatus.Controls.Add(this.lblSerial);
            this.grpStatus.Controls.Add(this.lblSerialValue);
            this.grpStatus.Location = new System.Drawing.Point(488, 12);
            this.grpStatus.Name = "grpStatus";
            this.grpStatus.Size = new System.Drawing.Size(284, 84);
            this.grpStatus.TabIndex = 2;
            this.grpStatus.TabStop = false;
            this.grpStatus.Text = "Status";
            // 
            // lblNetwork
            // 
            this.lblNetwork.AutoSize = true;
            this.lblNetwork.Location = new System.Drawing.Point(10, 20);
            this.lblNetwork.Name = "lblNetwork";
            this.lblNetwork.TabIndex = 0;
            this.lblNetwork.Text = "Network:";
            // 
            // lblNetworkValue
            // 
            this.lblNetworkValue.ForeColor = System.Drawing.Color.Red;
            this.lblNetworkValue.Location = new System.Drawing.Point(90, 20);
            this.lblNetworkValue.Name = "lblNetworkValue";
            this.lblNetworkValue.Size = new System.Drawing.Size(184, 17);
            this.lblNetworkValue.TabIndex = 1;
            this.lblNetworkValue.Text = "Disconnected";
            // 
            // lblCentral
            // 
            this.lblCentral.AutoSize = true;
            this.lblCentral.Location = new System.Drawing.Point(10, 40);
            this.lblCentral.Name = "lblCentral";
            this.lblCentral.TabIndex = 2;
            this.lblCentral.Text = "Central:";
            // 
            // lblCentralValue
            // 
            this.lblCentralValue.ForeColor = System.Drawing.Color.Red;
            this.lblCentralValue.Location = new System.Drawing.Point(90, 40);
            this.lblCentralValue.Name = "lblCentralValue";
            this.lblCentralValue.Size = new System.Drawing.Size(184, 17);
            this.lblCentralValue.TabIndex = 3;
            this.lblCentralValue.Text = "Disconnected";
            // 
            // lblSerial
            // 
            this.lblSerial.AutoSize = true;
            this.lblSerial.Location = new System.Drawing.Point(10, 60);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.TabIndex = 4;
            this.lblSerial.Text = "Serial:";
            // 
            // lblSerialValue
            // 
            this.lblSerialValue.ForeColor = System.Drawing.Color.Gray;
            this.lblSerialValue.Location = new System.Drawing.Point(90, 60);
            this.lblSerialValue.Name = "lblSerialValue";
            this.lblSerialValue.Size = new System.Drawing.Size(184, 17);
            this.lblSerialValue.TabIndex = 5;
            this.lblSerialValue.Text = "Disabled";
            // 
            // btnScreenshot
            // 
            this.btnScreenshot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnScreenshot.Location = new System.Drawing.Point(488, 104);
            this.btnScreenshot.Name = "btnScreenshot";
            this.btnScreenshot.Size = new System.Drawing.Size(140, 32);
            this.btnScreenshot.TabIndex = 3;
            this.btnScreenshot.Text = "Latest Screenshot...";
            this.btnScreenshot.UseVisualStyleBackColor = true;
            this.btnScreenshot.Click += new System.EventHandler(this.btnScreenshot_Click);
            // 
            // btnAlerts
            // 
            this.btnAlerts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAlerts.Location = new System.Drawing.Point(632, 104);
            this.btnAlerts.Name = "btnAlerts";
            this.btnAlerts.Size = new System.Drawing.Size(140, 32);
            this.btnAlerts.TabIndex = 4;
            this.btnAlerts.Text = "Alerts...";
            this.btnAlerts.UseVisualStyleBackColor = true;
            this.btnAlerts.Click += new System.EventHandler(this.btnAlerts_Click);
            // 
            // lstLog
            // 
            this.lstLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstLog.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstLog.HorizontalScrollbar = true;
            this.lstLog.IntegralHeight = false;
            this.lstLog.Location = new System.Drawing.Point(12, 144);
            this.lstLog.Name = "lstLog";
            this.lstLog.Size = new System.Drawing.Size(760, 376);
            this.lstLog.TabIndex = 5;
            // 
            // txtCommand
            // 
            this.txtCommand.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCommand.Location = new System.Drawing.Point(12, 528);
            this.txtCommand.Name = "txtCommand";
            this.txtCommand.Size = new System.Drawing.Size(760, 20);
            this.txtCommand.TabIndex = 0;
            this.txtCommand.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtCommand_KeyDown);
            // 
            // EngineerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.txtCommand);
            this.Controls.Add(this.lstLog);
            this.Controls.Add(this.btnAlerts);
            this.Controls.Add(this.btnScreenshot);
            this.Controls.Add(this.grpStatus);
            this.Controls.Add(this.grpUnit);
            this.MinimumSize = new System.Drawing.Size(640, 400);
            this.Name = "EngineerForm";
            this.Text = "Unity";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EngineerForm_FormClosing);
            this.grpUnit.ResumeLayout(false);
            this.grpUnit.PerformLayout();
            this.grpStatus.ResumeLayout(false);
            this.grpStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox grpUnit;
        private System.Windows.Forms.Label lblUnitName;
        private System.Windows.Forms.Label lblUnitNameValue;
        private System.Windows.Forms.Label lblMac;
        private System.Windows.Forms.Label lblMacValue;
        private System.Windows.Forms.Label lblUnitId;
        private System.Windows.Forms.Label lblUnitIdValue;
        private System.Windows.Forms.Label lblLocation;
        private System.Windows.Forms.Label lblLocationValue;
        private System.Windows.Forms.Label lblDisplay;
        private System.Windows.Forms.Label lblDisplayValue;
        private System.Windows.Forms.GroupBox grpStatus;
        private System.Windows.Forms.Label lblNetwork;
        private System.Windows.Forms.Label lblNetworkValue;
        private System.Windows.Forms.Label lblCentral;
        private System.Windows.Forms.Label lblCentralValue;
        private System.Windows.Forms.Label lblSerial;
        private System.Windows.Forms.Label lblSerialValue;
        private System.Windows.Forms.Button btnScreenshot;
        private System.Windows.Forms.Button btnAlerts;
        private System.Windows.Forms.ListBox lstLog;
        private System.Windows.Forms.TextBox txtCommand;
    }
}
