/*
 * Mirrors one remote file to a local path. A feed is built from server JSON. Sync starts a
 * background thread that downloads the URI into a temp file and copies it over the store path, and
 * it starts no second thread while one is still running. OutOfDate adds the frequency in seconds
 * to the last download time. Because lastDownload starts at MinValue, a new feed is out of date at
 * once. The thread sets lastDownload even when the download fails, so a failing feed is retried
 * only after another full frequency period.
 */
using System;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net;
using System.Threading;
using Unity_Common_Lib;

namespace Unity.Classes
{
    class Feed
    {
        public static string TEMP_STORE_PATH = Program.RootPath + "temp" + Path.DirectorySeparatorChar;
        private int id;
        private string name;
        private Uri uri;
        private string store_path;
        private int update_frequency;

        private Thread syncThread;

        public int Id { get { return this.id; } }
        public string Name { get { return this.name; } }
        public Uri Uri { get { return this.uri; } }
        public string StorePath { get { return this.store_path; } }
        public int Frequency { get { return this.update_frequency; } }
        public bool OutOfDate
        {
            get
            {
                // Example: with a frequency of 60 and a last download at 12:00:00 UTC, the feed is
                // out of date from 12:01:00 UTC onward, and the comparison is inclusive.
                if (this.lastDownload + new TimeSpan(0, 0, this.Frequency) <= DateTime.UtcNow)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private DateTime lastDownload = DateTime.MinValue;

        /// <summary>
        /// FeedManager uses this to decide whether an existing instance can be kept. It compares
        /// every configured field, and the Uri is compared by its string form. This is a plain
        /// method, not an override of object.Equals, and other must not be null.
        /// </summary>
        public bool Equals(Feed other)
        {
            return this.Id == other.Id &&
                this.Name == other.Name &&
                this.Uri.ToString() == other.Uri.ToString() &&
                this.StorePath == other.StorePath &&
                this.Frequency == other.Frequency;
        }

        public void Sync()
        {
            // FeedManager polls about every 500 ms, and OutOfDate stays true until the running
            // thread sets lastDownload. Without this guard, every poll during a slow download
            // would start another thread for the same feed.
            if (this.syncThread != null && this.syncThread.IsAlive)
            {
                return;
            }

            this.syncThread = new Thread(thread_sync);
            this.syncThread.Name = "Feed Sync - " + this.Name;
            this.syncThread.Start();
        }

        private void thread_sync()
        {
            Program.Controller.Log("Syncing: " + this.Name, LOG_TYPE.INFO);

            //Download the feed
            try
            {
                // Make sure the temp folder exists before downloading
                Directory.CreateDirectory(TEMP_STORE_PATH);
                // The temp name comes from the file name of the store path without its extension.
                // For example, a store path ending in news.xml downloads to temp/feed_news.
                string downloadStorePath = TEMP_STORE_PATH + "feed_" + Path.GetFileNameWithoutExtension(this.store_path);

                //Download and overwrite, with a WebClient that is disposed afterwards, on error too
                using (WebClient downloader = new WebClient())
                {
                    downloader.DownloadFile(this.uri, downloadStorePath);
                }

                //Move the file to the correct work folder
                string targetDir = Path.GetDirectoryName(this.store_path);
                // CreateDirectory does nothing if the folder already exists, so this is safe to
                // repeat on every sync.
                Directory.CreateDirectory(targetDir);

                //Overwrite the current file
                File.Copy(downloadStorePath, this.store_path, true);

                //Remove the temp file
                File.Delete(downloadStorePath);
                Program.Controller.Log("Feed Synced: " + this.Name, LOG_TYPE.OK);
            }
            catch (Exception e)
            {
                UnityController.ExceptionToConsole(e);
                // The error is only logged. Execution then falls through to the timestamp update,
                // so the next attempt waits for the normal frequency.
                Program.Controller.Log("Error syncing feed: " + this.Name + "\n" + e.GetType().Name + " - " + e.Message, LOG_TYPE.ERR);
            }

            // Set sync date
            this.lastDownload = DateTime.UtcNow;
        }


        /// <summary>
        /// Fields missing from the JSON keep the RawFeed defaults. Any exception, such as an empty
        /// or malformed uri rejected by the Uri constructor, is written to the console and gives
        /// null. Callers then skip that entry.
        /// </summary>
        public static Feed buildFromJSON(string json)
        {
            try
            {
                // Covert the JSON into a feed
                RawFeed f = (RawFeed)Newtonsoft.Json.JsonConvert.DeserializeObject(json, typeof(RawFeed));
                return new Feed
                {
                    id = f.id,
                    name = f.name,
                    uri = new Uri(f.uri),
                    store_path = f.store_path,
                    update_frequency = f.update_frequency,
                };
            }
            catch (Exception e)
            {
                UnityController.ExceptionToConsole(e);
                return null;
            }
        }

        /// <summary>
        /// This is the intermediate shape Newtonsoft fills by matching JSON keys to these field
        /// names. The defaults apply when a key is absent.
        /// </summary>
        private class RawFeed
        {
            public int id = -1;
            public int update_frequency = -1;
            public string name = "";
            public string uri = "";
            public string store_path = "";
        }
    }
}
