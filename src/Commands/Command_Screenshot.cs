using System;
using Unity_Common_Lib;
using Unity.Data;
using System.Drawing;
using Unity.Classes;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

namespace Unity.Commands
{
    class Command_Screenshot : Command
    {

        public Command_Screenshot() {
            name = "Take Screenshot";
            keyword = "screenshot";
            description = keyword + " [true] - Captures a screenshot and posts it immediately if argument is true.";
            tooltip = "Taking a screenshot";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            bool originalTaskbarState = Program.Controller.TaskbarHidden;

            if (!Config.Settings.customScreenshot) {
                if ( !originalTaskbarState && Config.Settings.hideTaskbarForScreenshot ) {
                    Program.Controller.SetTaskbarVisible(false);
                }

                //controller unit
                Unit unit = Program.Controller.Unit;
                //filename to save the screenshot against
                string fileName = Program.Controller.Unit.ScreenshotLocation;
                Bitmap screenshot = Unit.takeFullScreenshot();
                int currentAttempt;
                for (currentAttempt = 0; (screenshot == null || Unit.getImageColourCount(screenshot) < Config.Settings.colourThreshold) && currentAttempt < Config.Settings.shotAttempts; currentAttempt++)
                {
                    Thread.Sleep(1000);
                    screenshot = Unit.takeFullScreenshot();                   
                }

                if (screenshot != null)
                {
                    if (!IOUtils.IsFileLocked(new FileInfo(fileName)) || !File.Exists(fileName))
                    {
                        screenshot.Save(fileName, ImageFormat.Jpeg);
                    }

                    //add the screenshot to the archive
                    ScreenshotArchive.ArchiveScreenshot(screenshot, fileName);

                    screenshot.Dispose();

                    result = "Screenshot Taken after " + currentAttempt + " failed attempts";

                    if (args.Length > 0 && args[0].Equals("true"))
                    {
                        string returnMessage;
                        LOG_TYPE returnType;

                        bool success = Program.Controller.CommandManager.ExecuteBlockingCommand(Program.Controller.CommandManager.GetCommandKeyword(typeof(Command_PostScreenshot)), out returnMessage, out returnType);

                        if (success)
                        {
                            result += '\n' + returnMessage;
                            resetTaskbar(originalTaskbarState);
                            return LOG_TYPE.SUCCESS;
                        }
                        else
                        {
                            result += '\n' + "Unknown Command or not enough arguments";
                            resetTaskbar(originalTaskbarState);
                            return LOG_TYPE.ERROR;
                        }

                    }

                    resetTaskbar(originalTaskbarState);
                    return LOG_TYPE.SUCCESS;
                }
                else
                {
                    resetTaskbar(originalTaskbarState);

                    result = "Error taking screenshot.";
                    return LOG_TYPE.ERROR;
                }
            } else {
                Program.Controller.ScreenshotCustom.TakeScreenshot();

                if (args.Length > 0 && args[0].Equals("true"))
                {
                    string returnMessage;
                    LOG_TYPE returnType;

                    bool success = Program.Controller.CommandManager.ExecuteBlockingCommand(Program.Controller.CommandManager.GetCommandKeyword(typeof(Command_PostScreenshot)), out returnMessage, out returnType);

                    if (success)
                    {
                        result = returnMessage;

                        resetTaskbar(originalTaskbarState);
                        return LOG_TYPE.SUCCESS;
                    }
                    else
                    {
                        result = '\n' + "Unknown Command or not enough arguments";

                        resetTaskbar(originalTaskbarState);
                        return LOG_TYPE.ERROR;
                    }
                }

                result = "Error taking screenshot.";

                resetTaskbar(originalTaskbarState);
                return LOG_TYPE.SUCCESS;
            }
        }

        private static void resetTaskbar(bool previouslyHidden) {
            if ( !previouslyHidden ) {
                Program.Controller.SetTaskbarVisible(true);
            }
        }
    }
}
