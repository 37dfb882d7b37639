using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Unity.Classes;
using Unity_Common_Lib;
using Unity.Config;

namespace Unity {
    public partial class ScreenshotDialog : Form {
        public string imageLocation { get; set; }
        public string mac { get; set; }

        public ScreenshotDialog() {
            InitializeComponent();
        }

        private void closeButton_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void ScreenshotDialog_Load(object sender, EventArgs e) {
            // Image.FromFile keeps the file locked until the image is disposed, and that happens
            // in FormClosing.
            screenshotBox.Image = Image.FromFile(imageLocation);
        }

        /// <summary>
        /// The upload runs on a background thread so the dialog does not freeze; the loading
        /// indicator is shown before the thread starts.
        /// </summary>
        private void postScreenshotButton_Click(object sender, EventArgs e) {
            Thread screenshotThread = new Thread(() =>
            {
                postScreenshot();
            });
            screenshotThread.Name = "POST Screenshot";
            loadingPictureBox.Visible = true;
            screenshotThread.Start();
        }

        /// <summary>
        /// Runs off the UI thread. The screenshot is scaled to 640x480 and saved as a JPEG at
        /// quality 70 to a fixed file in the working directory, so a second upload overwrites the
        /// first.
        /// </summary>
        private void postScreenshot() {
            System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
            nvc.Add("mac", mac);

            string toSend = "screenshotUpload.jpg";
            string result;

            // A failure to read or scale the image is shown like a failed upload.
            try {
                // Read access only: the image shown in the dialog keeps the file open.
                using (FileStream imageStream = new FileStream(imageLocation, FileMode.Open, FileAccess.Read))
                using (Bitmap img = new Bitmap(imageStream)) {
                    using (Bitmap img2 = new Bitmap(IOUtils.ScaleImage(img, 640, 480))) {
                        IOUtils.changeQuality(toSend, img2, 70);
                    }
                }

                result = WebUtils.HttpUploadFile(WebUtils.buildApiURL(Settings.screenshotPostURL), toSend, "uploaded_file", "image/jpeg", nvc, 0);
            } catch (Exception e) {
                result = "Error: " + e.Message;
            }

            // Controls may only be changed on the UI thread, so the result is passed back with
            // Invoke. A dialog closed meanwhile has nothing left to show it on.
            try {
                this.Invoke(new MethodInvoker(() =>
                {
                    loadingPictureBox.Visible = false;
                    // A result that starts with "Error" is treated as a failure, and the "Error: "
                    // prefix is removed before it is shown.
                    if (!result.StartsWith("Error")) {
                        MessageBox.Show("Success!", "Screenshot POST");
                    } else {
                        MessageBox.Show("Error Posting Screenshot:\n" + result.Replace("Error: ", ""), "Screeshot POST");
                    }
                }));
            } catch (InvalidOperationException) {
            }
            
        }

        private void ScreenshotDialog_FormClosing(object sender, FormClosingEventArgs e) {
            screenshotBox.Image.Dispose();
        }
    }
}
