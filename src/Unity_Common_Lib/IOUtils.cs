using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Unity_Common_Lib
{
    public static class IOUtils
    {
        /// <summary>
        /// Appends the text as a line, creating the folder and the file when missing.
        /// </summary>
        public static void writeToFile(string path, string text)
        {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.AppendAllText(path, text + Environment.NewLine);
        }

        /// <summary>
        /// Scales the image to fit inside maxWidth x maxHeight, keeping its aspect ratio.
        /// </summary>
        public static Image ScaleImage(Image image, int maxWidth, int maxHeight)
        {
            double ratio = Math.Min((double)maxWidth / image.Width, (double)maxHeight / image.Height);
            int width = Math.Max(1, (int)(image.Width * ratio));
            int height = Math.Max(1, (int)(image.Height * ratio));

            Bitmap scaled = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(scaled))
            {
                graphics.DrawImage(image, 0, 0, width, height);
            }
            return scaled;
        }

        /// <summary>
        /// Saves the image to path as a JPEG of the given quality (0-100).
        /// </summary>
        public static void changeQuality(string path, Image image, long quality)
        {
            ImageCodecInfo jpegCodec = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
            using (EncoderParameters parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                image.Save(path, jpegCodec, parameters);
            }
        }

        public static bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
            }
            catch (IOException)
            {
                return true;
            }
            return false;
        }
    }
}
