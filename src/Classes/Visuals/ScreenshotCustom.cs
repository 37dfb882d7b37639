using System.Drawing;
using System.Drawing.Imaging;
using Unity.Config;

namespace Unity.Classes.Visuals {
    /// <summary>
    /// Draws the image sent instead of a real screenshot when Settings.customScreenshot is on.
    /// </summary>
    public class ScreenshotCustom {
        public static string Screenshot_Filename = Program.RootPath + "customScreenshot.jpg";

        /// <summary>
        /// Draws customScreenshot_text on customScreenshot_background_rgb ("r,g,b"), the size of all
        /// screens, and saves it as a JPEG to Screenshot_Filename.
        /// </summary>
        public void TakeScreenshot() {
            Rectangle bounds = Program.Controller.Unit.ScreenBounds;
            string[] rgb = Settings.customScreenshot_background_rgb.Split(',');
            Color background = Color.FromArgb(int.Parse(rgb[0]), int.Parse(rgb[1]), int.Parse(rgb[2]));

            using (Bitmap image = new Bitmap(bounds.Width, bounds.Height))
            using (Graphics graphics = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, Settings.customScreenshot_text_size))
            using (Brush textBrush = new SolidBrush(Color.FromName(Settings.customScreenshot_text_colour)))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center }) {
                graphics.Clear(background);
                graphics.DrawString(Settings.customScreenshot_text, font, textBrush, new RectangleF(0, 0, bounds.Width, bounds.Height), format);
                image.Save(Screenshot_Filename, ImageFormat.Jpeg);
            }
        }
    }
}
