using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Unity;
using Unity_Common_Lib;
using Unity.Classes;

namespace Unity.Commands {
    class Command_PostScreenshot : Command
    {

        public Command_PostScreenshot() {
            name = "POST Latest Screenshot";
            keyword = "post_screen";
            description = keyword + " - POSTs the latest screenshot to the server";
            tooltip = "POSTing latest screenshot";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            Unit unit = Program.Controller.Unit;

            NameValueCollection collection = new NameValueCollection();

            collection.Add("mac", unit.macFilter.mac);

            String resizedScreen = "screenshotUpload.jpg";
            try {
                String scPath = Program.Controller.Unit.ScreenshotLocation;
                if (Config.Settings.customScreenshot) {
                    scPath = Classes.Visuals.ScreenshotCustom.Screenshot_Filename;
                }

                Program.Controller.Log("Screenshot Selected: " + scPath, LOG_TYPE.INFO);

                using (FileStream scStream = new FileStream(scPath, FileMode.Open))
                using (Bitmap bmp1 = new Bitmap(scStream)) {
                    using (Image image = IOUtils.ScaleImage(bmp1, 640, 480)) {
                        IOUtils.changeQuality(resizedScreen, image, 70);
                    }
                }

                Uri address = WebUtils.buildApiURL2(Config.Settings.screenshotNewPostURL);

                Program.Controller.Log("Screenshot Upload URL: " + address, LOG_TYPE.INFO);

                string returned = WebUtils.HttpUploadFile(address, resizedScreen, "uploaded_file", "image/jpeg", collection);

                //Check for error here
                if (returned.StartsWith("Error")) {
                    result = "Error POSTing Screenshot - " + returned.Replace("Error: ","");
                    return LOG_TYPE.ERROR;
                }

                result = "Screenshot POSTed";
                return LOG_TYPE.SUCCESS;
            }
            catch (FileNotFoundException e)
            {
                UnityController.ExceptionToConsole(e);
                result = "No screenshot image found, please use the '" + Program.Controller.CommandManager.GetCommandKeyword(typeof(Command_Screenshot)) + "' command to take one";
                return LOG_TYPE.WARN;
            }
            catch (Exception e)
            {
                UnityController.ExceptionToConsole(e);
                result = "Error sending screenshot: " + e.Message;
                return LOG_TYPE.ERROR;
            }

        }
    }
}
