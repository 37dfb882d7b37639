using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Unity.Classes.Visuals;
using Unity.Config;
using Unity.Data;
using Unity_Common_Lib;
using Xunit;

namespace Unity.Tests
{
    /// <summary>
    /// Screenshots (taken, archived, posted, drawn), the RGB window and the screenshot dialog, run
    /// through the controller as the program starts it. Uploads land in the web API stand-in.
    /// </summary>
    [Collection("Controller")]
    public class ScreensTests : IDisposable
    {
        private readonly ControllerFixture fixture;
        private readonly Dictionary<string, object> saved = new Dictionary<string, object>();

        public ScreensTests(ControllerFixture fixture)
        {
            this.fixture = fixture;
            Set("customScreenshot", false);
            Set("colourThreshold", 0);
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, object> setting in saved)
            {
                Settings.SetValue(setting.Key, setting.Value, false);
            }
        }

        private void Set(string name, object value)
        {
            if (!saved.ContainsKey(name))
            {
                saved[name] = Settings.GetValue<object>(name);
            }
            Settings.SetValue(name, value, false);
        }

        private string[] Posted()
        {
            string folder = Path.Combine(fixture.PostedDir, "screenshots");
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : new string[0];
        }

        /// <summary>
        /// Whether a file the stand-in stored since <paramref name="before"/> matches (the
        /// controller's own timer may post a screenshot meanwhile).
        /// </summary>
        private bool Uploaded(string[] before, Func<Bitmap, bool> match)
        {
            return Posted().Except(before).Any(file =>
            {
                try
                {
                    using (Bitmap uploaded = new Bitmap(new MemoryStream(File.ReadAllBytes(file))))
                    {
                        return match(uploaded);
                    }
                }
                catch (ArgumentException)
                {
                    return false; // still being written
                }
            });
        }

        private static List<RGBForm> RGBForms()
        {
            return (List<RGBForm>)Program.Controller.MainForm.Invoke((Func<List<RGBForm>>)(() => Application.OpenForms.OfType<RGBForm>().ToList()));
        }

        private static T OnUI<T>(Func<T> read)
        {
            return (T)Program.Controller.MainForm.Invoke(read);
        }

        private static bool IsNear(Color colour, int r, int g, int b)
        {
            return Math.Abs(colour.R - r) < 40 && Math.Abs(colour.G - g) < 40 && Math.Abs(colour.B - b) < 40;
        }

        [Fact]
        public void Screenshot_RetriesBelowThreshold_SavesAndArchives()
        {
            Set("colourThreshold", int.MaxValue);
            Set("shotAttempts", 1);
            string location = fixture.Controller.Unit.ScreenshotLocation;
            File.Delete(location);

            LOG_TYPE type;
            string result = fixture.Run("screenshot", out type);

            Assert.Equal(LOG_TYPE.SUCCESS, type);
            Assert.Contains("after 1 failed attempts", result);
            using (Image shot = Image.FromFile(location))
            {
                Assert.Equal(fixture.Controller.Unit.ScreenBounds.Size, shot.Size);
            }
            string day = ScreenshotArchive.archiveRootFolder + DateTime.Now.ToString("dd-MM-yyyy");
            string archived = Directory.GetFiles(day, "*.jpg").OrderBy(File.GetLastWriteTime).Last();
            Assert.True(DateTime.Now - File.GetLastWriteTime(archived) < TimeSpan.FromMinutes(1));
            using (Image small = Image.FromFile(archived))
            {
                Assert.True(small.Width <= 800 && small.Height <= 600);
            }
        }

        [Fact]
        public void ScreenshotTrue_AlsoPostsIt_EachTime()
        {
            LOG_TYPE type;
            // As the controller's timer does: a second run replaces and posts the file the first posted.
            for (int run = 0; run < 2; run++)
            {
                string[] before = Posted();

                string result = fixture.Run("screenshot true", out type);

                Assert.Equal(LOG_TYPE.SUCCESS, type);
                Assert.Contains("Screenshot POSTed", result);
                Assert.True(Uploaded(before, uploaded => uploaded.Width <= 640 && uploaded.Height <= 480));
            }
        }

        [Fact]
        public void PostScreen_UploadsLatestScreenshotScaled()
        {
            using (Bitmap wide = new Bitmap(1600, 900))
            {
                wide.Save(fixture.Controller.Unit.ScreenshotLocation, ImageFormat.Jpeg);
            }
            string[] before = Posted();

            LOG_TYPE type;
            string result = fixture.Run("post_screen", out type);

            Assert.Equal(LOG_TYPE.SUCCESS, type);
            Assert.Equal("Screenshot POSTed", result);
            Assert.True(Uploaded(before, uploaded => uploaded.Size == new Size(640, 360)));
        }

        [Fact]
        public void PostScreen_WithoutScreenshot_NamesTheScreenshotCommand()
        {
            File.Delete(fixture.Controller.Unit.ScreenshotLocation);

            LOG_TYPE type;
            string result = fixture.Run("post_screen", out type);

            Assert.Equal(LOG_TYPE.WARN, type);
            Assert.Contains("'screenshot' command", result);
        }

        [Fact]
        public void CustomScreenshot_IsWhatScreenshotMakesAndPosts()
        {
            Set("customScreenshot", true);
            Set("customScreenshot_background_rgb", "0,0,255");
            Set("customScreenshot_text", "TEST");
            Set("customScreenshot_text_colour", "white");
            Set("customScreenshot_text_size", 60);
            File.Delete(ScreenshotCustom.Screenshot_Filename);
            string[] before = Posted();

            LOG_TYPE type;
            string result = fixture.Run("screenshot true", out type);

            Assert.Equal(LOG_TYPE.SUCCESS, type);
            Assert.Contains("Screenshot POSTed", result);
            using (Bitmap drawn = new Bitmap(new MemoryStream(File.ReadAllBytes(ScreenshotCustom.Screenshot_Filename))))
            {
                Assert.Equal(fixture.Controller.Unit.ScreenBounds.Size, drawn.Size);
                Assert.True(IsNear(drawn.GetPixel(0, 0), 0, 0, 255));
                int white = 0;
                for (int x = 0; x < drawn.Width; x += 2)
                {
                    if (IsNear(drawn.GetPixel(x, drawn.Height / 2), 255, 255, 255)) white++;
                }
                Assert.True(white > 0, "the text is drawn in white across the middle");
            }
            Assert.True(Uploaded(before, uploaded => IsNear(uploaded.GetPixel(0, 0), 0, 0, 255)));
        }

        [Fact]
        public void RgbOn_CyclesOverAllScreens_OffClosesIt()
        {
            LOG_TYPE type;
            Assert.Equal("RGB Running On All Screens! Duration: 5", fixture.Run("rgb bsp on 5", out type));
            Assert.True(ControllerFixture.WaitUntil(() => RGBForms().Count == 1, 5));
            RGBForm form = RGBForms()[0];
            Assert.Equal(SystemInformation.VirtualScreen, OnUI(() => form.Bounds));

            HashSet<Color> seen = new HashSet<Color>();
            ControllerFixture.WaitUntil(() => { seen.Add(OnUI(() => form.BackColor)); return seen.Count == 3; }, 4);
            Assert.Equal(new[] { Color.Red, Color.Lime, Color.Blue }.OrderBy(c => c.ToArgb()), seen.OrderBy(c => c.ToArgb()));

            Assert.Equal("Closed RGB Window!", fixture.Run("rgb bsp off", out type));
            Assert.True(ControllerFixture.WaitUntil(() => RGBForms().Count == 0, 5));
        }

        [Fact]
        public void RgbCustom_HoldsColour_ClosesAfterItsTime_ThenRgbToggles()
        {
            LOG_TYPE type;
            Assert.Equal("RGB Running On All Screens! Duration: 2", fixture.Run("rgb bsp custom 255,0,0 2", out type));
            Assert.True(ControllerFixture.WaitUntil(() => RGBForms().Count == 1, 5));
            RGBForm form = RGBForms()[0];
            Assert.Equal(Color.FromArgb(255, 0, 0), OnUI(() => form.BackColor));
            System.Threading.Thread.Sleep(1200);
            using (Bitmap screen = Unity.Classes.Unit.takeFullScreenshot())
            {
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), screen.GetPixel(screen.Width - 1, screen.Height - 1).ToArgb());
            }
            Assert.Equal(Color.FromArgb(255, 0, 0), OnUI(() => form.BackColor));
            Assert.True(ControllerFixture.WaitUntil(() => RGBForms().Count == 0, 5));

            // Closing by its timer resets the toggle: plain rgb opens it again, and again closes it.
            Assert.StartsWith("RGB Running On All Screens!", fixture.Run("rgb", out type));
            Assert.True(ControllerFixture.WaitUntil(() => RGBForms().Count == 1, 5));
            Assert.Equal("Closed RGB Window!", fixture.Run("rgb", out type));
            Assert.True(ControllerFixture.WaitUntil(() => RGBForms().Count == 0, 5));
        }

        [Fact]
        public void ShowRGBForm_OpensTheRgbWindow()
        {
            // rgb toggles: start from off whatever ran before.
            LOG_TYPE type;
            fixture.Run("rgb bsp off", out type);
            fixture.Controller.ShowRGBForm();
            Assert.True(ControllerFixture.WaitUntil(() => RGBForms().Count == 1, 10));

            fixture.Run("rgb bsp off", out type);
            Assert.True(ControllerFixture.WaitUntil(() => RGBForms().Count == 0, 5));
        }

        [Fact]
        public void ScreenshotDialog_ShowsLatestScreenshot_PostButtonUploadsIt()
        {
            using (Bitmap shot = new Bitmap(1024, 768))
            {
                shot.Save(fixture.Controller.Unit.ScreenshotLocation, ImageFormat.Jpeg);
            }
            string[] before = Posted();
            EngineerForm main = Program.Controller.MainForm;
            Button open = (Button)typeof(EngineerForm).GetField("btnScreenshot", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
            main.Invoke((MethodInvoker)open.PerformClick);

            ScreenshotDialog dialog = OnUI(() => Application.OpenForms.OfType<ScreenshotDialog>().Single());
            Func<string, object> field = name => typeof(ScreenshotDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
            Assert.Equal(new Size(1024, 768), OnUI(() => ((PictureBox)field("screenshotBox")).Image.Size));

            main.Invoke((MethodInvoker)((Button)field("postScreenshotButton")).PerformClick);
            Assert.True(ControllerFixture.WaitUntil(() => Uploaded(before, uploaded => uploaded.Size == new Size(640, 480)), 20));

            // The result is shown in a message box; close it, then the dialog.
            Form message = null;
            Assert.True(ControllerFixture.WaitUntil(() => (message = OnUI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Screenshot POST"))) != null, 10));
            main.BeginInvoke((MethodInvoker)message.Close);
            ControllerFixture.WaitUntil(() => OnUI(() => !message.Visible), 5);
            main.Invoke((MethodInvoker)dialog.Close);

            // A screenshot that can no longer be read is an error shown like a failed upload.
            main.Invoke((MethodInvoker)open.PerformClick);
            dialog = OnUI(() => Application.OpenForms.OfType<ScreenshotDialog>().Single());
            File.Delete(fixture.Controller.Unit.ScreenshotLocation);
            main.Invoke((MethodInvoker)((Button)field("postScreenshotButton")).PerformClick);
            Assert.True(ControllerFixture.WaitUntil(() => (message = OnUI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Screeshot POST"))) != null, 10));
            Assert.False(OnUI(() => ((PictureBox)field("loadingPictureBox")).Visible));
            main.BeginInvoke((MethodInvoker)message.Close);
            ControllerFixture.WaitUntil(() => OnUI(() => !message.Visible), 5);
            main.Invoke((MethodInvoker)dialog.Close);
        }

        [Theory]
        [InlineData(1920, 1080, 640, 360)]
        [InlineData(600, 1200, 240, 480)]
        public void ScaleImage_FitsInsideKeepingAspectRatio(int width, int height, int scaledWidth, int scaledHeight)
        {
            using (Bitmap image = new Bitmap(width, height))
            using (Image scaled = IOUtils.ScaleImage(image, 640, 480))
            {
                Assert.Equal(new Size(scaledWidth, scaledHeight), scaled.Size);
            }
        }

        [Fact]
        public void ClearOldArchivedScreenshot_RemovesFoldersOverSevenDaysOld()
        {
            string old = ScreenshotArchive.archiveRootFolder + DateTime.Now.AddDays(-8).ToString("dd-MM-yyyy");
            string recent = ScreenshotArchive.archiveRootFolder + DateTime.Now.AddDays(-7).ToString("dd-MM-yyyy");
            Directory.CreateDirectory(old);
            Directory.CreateDirectory(recent);
            File.WriteAllText(Path.Combine(old, "0930.jpg"), "");

            ScreenshotArchive.ClearOldArchivedScreenshot();

            Assert.False(Directory.Exists(old));
            Assert.True(Directory.Exists(recent));
            Directory.Delete(recent);
        }
    }
}
