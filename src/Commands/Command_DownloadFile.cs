using System;
using System.IO;
using System.Threading;
using Unity.Classes;
using Unity.Config;
using Unity_Common_Lib;

namespace Unity.Commands
{
    /// <summary>
    /// Downloads a file into the downloads folder and returns once the download has ended.
    /// </summary>
    class Command_DownloadFile : Command
    {
        public static string DOWNLOAD_STORE_PATH = Settings.DownloadsLocalPath.TrimEnd(Path.DirectorySeparatorChar);

        // Longest wait for WebUtils' callback, which never comes when the download does not start.
        private const int DownloadTimeoutMs = 10 * 60 * 1000;

        // Downloads run one after another, so two of the same file never race for its name.
        private static readonly object _downloadLock = new object();

        public Command_DownloadFile()
        {
            name = "Download File";
            keyword = "download";
            description = keyword + " url - Downloads a file into the downloads folder.";
            tooltip = "Downloading file";
        }

        public override LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            try
            {
                string url = args[0];
                string path = Path.Combine(DOWNLOAD_STORE_PATH, Path.GetFileName(url));
                bool downloaded = false;

                lock (_downloadLock)
                {
                    using (ManualResetEvent done = new ManualResetEvent(false))
                    {
                        WebUtils.DownloadFile(url, "", (param, success) =>
                        {
                            downloaded = success;
                            done.Set();
                        });

                        if (!done.WaitOne(DownloadTimeoutMs))
                        {
                            result = "Download of " + url + " did not finish";
                            return LOG_TYPE.ERROR;
                        }
                    }
                }

                if (downloaded)
                {
                    result = "Downloaded " + url + " to " + path;
                    return LOG_TYPE.SUCCESS;
                }

                result = "Unable to download " + url;
                return LOG_TYPE.ERROR;
            }
            catch (Exception e)
            {
                result = e.GetType().Name + " - " + e.Message;
                UnityController.ExceptionToConsole(e);
                return LOG_TYPE.ERROR;
            }
        }
    }
}
