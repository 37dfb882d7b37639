/*
 * Keeps a rolling archive of screenshots under data/screenshotArchive in the program root.
 * ArchiveScreenshot writes a scaled copy into a folder named for the current day.
 * ClearOldArchivedScreenshot parses those same folder names back into dates and deletes folders
 * more than seven days old, so the folder name format ties the two together. CreateArchiveFolder
 * makes the root folder; if it is missing, the cleanup's listing throws and only a log line
 * results.
 */
using System;
using System.IO;
using System.Drawing;
using System.Globalization;
using Unity.Classes;
using Unity_Common_Lib;
using System.Linq;

namespace Unity.Data
{
    public class ScreenshotArchive
    {
        private static string archiveFolder = "data" + Path.DirectorySeparatorChar + "screenshotArchive" + Path.DirectorySeparatorChar;
        public static string archiveRootFolder = Program.RootPath + archiveFolder;

        public static void ArchiveScreenshot(Bitmap screenshot, string screenshotLocation)
        {
            try
            {
                DateTime dt = DateTime.Now;
                // Folder name is day-month-year with a two-digit day and month, the format that
                // ParseExact expects below.
                string folderName = archiveRootFolder + dt.Day.ToString("00") + "-" + dt.Month.ToString("00") + "-" + dt.Year;
                Directory.CreateDirectory(folderName);
                // File name is hour and minute, e.g. 09:05 gives "0905.jpg", so a second
                // screenshot in the same minute uses the same path.
                string archiveScreenshotLocation = folderName + Path.DirectorySeparatorChar + dt.Hour.ToString("00") + dt.Minute.ToString("00") + ".jpg";

                // Scaled to 800 by 600 and saved at quality 70; the using block disposes only the
                // scaled copy, and the caller keeps the original.
                using (Image scaledScreenshot = IOUtils.ScaleImage(screenshot, 800, 600))
                {
                    IOUtils.changeQuality(archiveScreenshotLocation, scaledScreenshot, 70);
                }
            }
            catch (Exception e)
            {
                Program.Controller.Log("Unable to archive screenshot!. Exception: " + e.Message, Unity_Common_Lib.LOG_TYPE.ERROR);
            }
        }

        public static void CreateArchiveFolder()
        {
            Directory.CreateDirectory(archiveRootFolder);
        }

        // Removes the directories which are over 7 days old
        public static void ClearOldArchivedScreenshot()
        {
            try
            {
                string[] dirArray = Directory.GetDirectories(archiveRootFolder).Select(d => new DirectoryInfo(d).Name).ToArray();
                DateTime dtFull = DateTime.Now;

                for (int aI = 0; aI < dirArray.Count(); aI++)
                {
                    string date = dirArray[aI];
                    string dDate = date + " " + "00:00:00";
                    // Any folder name outside the dd-MM-yyyy format throws here, which ends the
                    // whole pass in the catch below and leaves later folders unchecked.
                    DateTime ddDate = DateTime.ParseExact(dDate, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                    // Folder dates are taken as midnight and the day count is truncated: a folder
                    // nine and a half days old gives 9 and is removed, while one seven days and
                    // some hours old gives 7 and is kept.
                    int elapsedDays = (int)(dtFull - ddDate).TotalDays;

                    if (elapsedDays > 7)
                    {
                        // Directory.Delete below is not recursive, so the files are removed first;
                        // a subfolder inside would make it throw.
                        string directoryPath = archiveRootFolder + date;

                        Program.Controller.Log("directoryPath: " + directoryPath, Unity_Common_Lib.LOG_TYPE.INFO);

                        // First clear all files
                        Array.ForEach(Directory.GetFiles(directoryPath), File.Delete);

                        //Second clear all directories
                        Directory.Delete(directoryPath);
                    }
                }
            }
            catch(Exception e)
            {
                Program.Controller.Log("Error Clearing Archived Directories. Exception: " + e.Message, Unity_Common_Lib.LOG_TYPE.ERROR);
            }
        }
    }
}
