using System;
using System.IO;

namespace Unity_Common_Lib
{
    /// <summary>
    /// The program's day log: one file under the Logs folder, a time-stamped line per entry.
    /// </summary>
    public static class LogMainThread
    {
        private static readonly object FileLock = new object();
        private static readonly string LogFolder = Unity.Program.RootPath + "Logs";
        private static string logFile = Path.Combine(LogFolder, "log.txt");

        public static void Init(string name)
        {
            logFile = Path.Combine(LogFolder, "log_" + name + ".txt");
        }

        public static void WriteToFile(string text)
        {
            try
            {
                lock (FileLock)
                {
                    IOUtils.writeToFile(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
