using System;
using System.Drawing;
using System.Windows.Forms;

namespace Unity {
    /// <summary>
    /// Borderless window over all screens that shows red, green and blue in turn, or one given
    /// colour. The cursor is hidden while it shows; the callback runs when it closes.
    /// </summary>
    public class RGBForm : Form {
        private static readonly Color[] _cycle = { Color.Red, Color.Lime, Color.Blue };
        private readonly Timer _cycleTimer = new Timer();
        private readonly MethodInvoker _closedCallback;
        private int _colourIndex = 0;

        /// <param name="colours">null to cycle, or object[] of three ints (red, green, blue) to hold one colour</param>
        /// <param name="closedCallback">called when the window closes</param>
        public RGBForm(object colours, MethodInvoker closedCallback) {
            _closedCallback = closedCallback;

            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = SystemInformation.VirtualScreen;
            TopMost = true;
            ShowInTaskbar = false;

            object[] rgb = colours as object[];
            if (rgb != null) {
                BackColor = Color.FromArgb((int)rgb[0], (int)rgb[1], (int)rgb[2]);
            } else {
                BackColor = _cycle[0];
                _cycleTimer.Interval = 1000;
                _cycleTimer.Tick += cycleTimer_Tick;
                _cycleTimer.Start();
            }

            Load += (sender, e) => Program.Controller.MainForm.CursorStatus(false);
            FormClosed += RGBForm_FormClosed;
        }

        private void cycleTimer_Tick(object sender, EventArgs e) {
            _colourIndex = (_colourIndex + 1) % _cycle.Length;
            BackColor = _cycle[_colourIndex];
        }

        private void RGBForm_FormClosed(object sender, FormClosedEventArgs e) {
            _cycleTimer.Stop();
            _cycleTimer.Dispose();
            _closedCallback?.Invoke();
        }
    }
}
