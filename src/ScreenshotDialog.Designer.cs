namespace Unity {
    partial class ScreenshotDialog {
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
            this.latestScreenshotBox = new System.Windows.Forms.GroupBox();
            this.loadingPictureBox = new System.Windows.Forms.PictureBox();
            this.postScreenshotButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.screenshotBox = new System.Windows.Forms.PictureBox();
            this.latestScreenshotBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loadingPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.screenshotBox)).BeginInit();
            this.SuspendLayout();
            // 
            // latestScreenshotBox
            // 
            this.latestScreenshotBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.latestScreenshotBox.Controls.Add(this.loadingPictureBox);
            this.latestScreenshotBox.Controls.Add(this.postScreenshotButton);
            this.latestScreenshotBox.Controls.Add(this.closeButton);
            this.latestScreenshotBox.Controls.Add(this.screenshotBox);
            this.latestScreenshotBox.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.latestScreenshotBox.Location = new System.Drawing.Point(12, 12);
            this.latestScreenshotBox.Name = "latestScreenshotBox";
            this.latestScreenshotBox.Size = new System.Drawing.Size(737, 561);
            this.latestScreenshotBox.TabIndex = 0;
            this.latestScreenshotBox.TabStop = false;
            this.latestScreenshotBox.Text = "Latest Screenshot";
            // 
            // loadingPictureBox
            // 
            this.loadingPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loadingPictureBox.BackColor = System.Drawing.Color.White;
            this.loadingPictureBox.Image = global::Unity.Properties.Resources.loading;
            this.loadingPictureBox.ImageLocation = "";
            this.loadingPictureBox.InitialImage = null;
            this.loadingPictureBox.Location = new System.Drawing.Point(344, 224);
            this.loadingPictureBox.Name = "loadingPictureBox";
            this.loadingPictureBox.Size = new System.Drawing.Size(48, 48);
            this.loadingPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.loadingPictureBox.TabIndex = 11;
            this.loadingPictureBox.TabStop = false;
            this.loadingPictureBox.Visible = false;
            // 
            // postScreenshotButton
            // 
            this.postScreenshotButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.postScreenshotButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.postScreenshotButton.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
            this.postScreenshotButton.FlatAppearance.BorderSize = 2;
            this.postScreenshotButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Highlight;
            this.postScreenshotButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.postScreenshotButton.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.postScreenshotButton.Location = new System.Drawing.Point(6, 483);
            this.postScreenshotButton.Name = "postScreenshotButton";
            this.postScreenshotButton.Size = new System.Drawing.Size(725, 33);
            this.postScreenshotButton.TabIndex = 10;
            this.postScreenshotButton.Text = "POST";
            this.postScreenshotButton.UseVisualStyleBackColor = true;
            this.postScreenshotButton.Click += new System.EventHandler(this.postScreenshotButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.closeButton.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
            this.closeButton.FlatAppearance.BorderSize = 2;
            this.closeButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Highlight;
            this.closeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.closeButton.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.closeButton.Location = new System.Drawing.Point(6, 522);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(725, 33);
            this.closeButton.TabIndex = 9;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // screenshotBox
            // 
            this.screenshotBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.screenshotBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.screenshotBox.Location = new System.Drawing.Point(6, 19);
            this.screenshotBox.Name = "screenshotBox";
            this.screenshotBox.Size = new System.Drawing.Size(725, 458);
            this.screenshotBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.screenshotBox.TabIndex = 0;
            this.screenshotBox.TabStop = false;
            // 
            // ScreenshotDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(761, 585);
            this.Controls.Add(this.latestScreenshotBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "ScreenshotDialog";
            this.Text = "ScreenshotDialog";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ScreenshotDialog_FormClosing);
            this.Load += new System.EventHandler(this.ScreenshotDialog_Load);
            this.latestScreenshotBox.ResumeLayout(false);
            this.latestScreenshotBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loadingPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.screenshotBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox latestScreenshotBox;
        private System.Windows.Forms.PictureBox screenshotBox;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Button postScreenshotButton;
        private System.Windows.Forms.PictureBox loadingPictureBox;
    }
}
