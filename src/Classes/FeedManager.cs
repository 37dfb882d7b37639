/*
 * Keeps the set of feeds current and their files synced, using two background threads started by
 * the constructor. One thread fetches the feed list from the server every feedCheckInterval
 * seconds and swaps in a new id-to-feed dictionary. The other thread takes a copy of that
 * dictionary every 500 ms and calls Sync on any feed that is out of date. Both threads only swap
 * or copy the dictionary while holding its lock. A feed whose definition has not changed keeps its
 * existing instance, so its last-download time and running sync survive list refreshes. Dispose
 * clears the running flag, and each loop then exits after its current pass.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Unity_Common_Lib;
using System.Threading;
using System.Diagnostics;
using Newtonsoft.Json.Linq;

namespace Unity.Classes
{
    public class FeedManager
    {
        /// <summary>
        /// Maps feed id to feed. The dictionary is replaced as a whole by the list thread and is
        /// never edited in place.
        /// </summary>
        private Dictionary<int, Feed> feeds = new Dictionary<int, Feed>();
        private LogDelegate Log;
        /// <summary>
        /// Both loop threads read this flag, and Dispose clears it to end them.
        /// </summary>
        private bool running;

        private Thread feedListDownloadThread;
        private Thread feedDownloadThread;

        public FeedManager(LogDelegate logDelegate)
        {
            this.Log = logDelegate;

            this.running = true;

            // Get and maintain a list of feeds
            this.feedListDownloadThread = new Thread(thread_syncFeeds);
            this.feedListDownloadThread.Name = "Feed List Downloader";
            this.feedListDownloadThread.Start();

            // Maintain a collection of feeds
            this.feedDownloadThread = new Thread(thread_manageFeeds);
            this.feedDownloadThread.Name = "Feed Downloader";
            this.feedDownloadThread.Start();
        }

        /// <summary>
        /// Goes to the server and grabs the raw feed list
        /// </summary>
        /// <returns></returns>
        private static string downloadFeedList()
        {
            // Construct post
            NameValueCollection postCollection = new NameValueCollection();
            // The unit's macFilter.mac value is sent as the post field mac.
            postCollection.Add("mac", Program.Controller.Unit.macFilter.mac);

            // Return the raw response
            return WebUtils.postForResponse(WebUtils.buildApiURL(Config.Settings.feedURL), postCollection);
        }

        /// <summary>
        /// Takes the raw response from the server and builds a list of feeds off of it.
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        private int parseDownloadedFeedList(string json, out string error)
        {
            // Grab a clone of the feed list so we can compare changes
            Dictionary<int, Feed> cloneFeeds;
            // The copy lets the comparison below run without holding the lock during JSON parsing.
            lock (this.feeds)
            {
                cloneFeeds = new Dictionary<int, Feed>(this.feeds);
            }
            Dictionary<int, Feed> downloadedFeeds = new Dictionary<int, Feed>();

            try
            {
                // Build the list from the raw JSON
                JArray jArr = JArray.Parse(json);
                foreach (JObject jObj in jArr)
                {
                    string jsonStr = jObj.ToString();

                    // Covert the JSON into a feed
                    Feed f = Feed.buildFromJSON(jsonStr);

                    // Store the feed
                    if (f != null)
                    {
                        // Entries that buildFromJSON rejects are skipped. A duplicate id, or an
                        // array element that is not an object, throws instead and ends up in the
                        // catch. The method then returns -1 and the current list stays in place.
                        downloadedFeeds.Add(f.Id, f);
                    }
                }
            }
            catch (Exception e)
            {
                UnityController.ExceptionToConsole(e);
                error = e.Message;
                return -1;
            }

            // Build a new list of feeds, saving the original instance if they are identical, that way people can sync feeds keeping a timer
            Dictionary<int, Feed> newFeeds = new Dictionary<int, Feed>();
            // Only ids in the download end up in the new list, so feeds the server no longer sends
            // are dropped. Example: old ids {1,2} and downloaded ids {2,3}, with 2 unchanged, give
            // {2 (the old instance), 3 (new)}.
            foreach (int key in downloadedFeeds.Keys)
            {
                Feed downloaded = downloadedFeeds[key];

                if (cloneFeeds.ContainsKey(key))
                {
                    Feed cloned = cloneFeeds[key];

                    // Keeping the old instance preserves its lastDownload. A changed feed gets a
                    // fresh instance whose lastDownload is MinValue, so it syncs on the manager's
                    // next pass.
                    if (cloned.Equals(downloaded))
                    {
                        // Store the equivalent clone
                        newFeeds.Add(key, cloned);
                    }
                    else
                    {
                        // Store the newer downloaded feed
                        newFeeds.Add(key, downloaded);
                    }
                }
                else
                {
                    // Store a newly downloaded feed
                    newFeeds.Add(key, downloaded);
                }
            }

            // Update the List of Feeds
            lock (this.feeds)
            {
                this.feeds = newFeeds;
            }
            error = null;
            // An empty array gives 0. That is a success and leaves the manager with no feeds.
            return newFeeds.Count;
        }

        public void Dispose()
        {
            this.running = false;
        }

        /// <summary>
        /// Returns the number of feeds now held, or -1 with error set. Network failures are caught
        /// here, and parse failures are caught inside parseDownloadedFeedList. It can also be
        /// called from outside the loop, and then whichever call swaps the dictionary last wins.
        /// </summary>
        public int ForceSync(out string error)
        {
            try
            {
                Program.Controller.Log("Forcing Feeds to Download ...", LOG_TYPE.DEBUG);
                // Download and parse the feed list
                string raw_response = downloadFeedList();
                return parseDownloadedFeedList(raw_response, out error);
            }
            catch (Exception e)
            {
                error = e.Message;
                return -1;
            }
        }

        private void thread_syncFeeds()
        {
            Stopwatch time = new Stopwatch();

            // The loop wakes every 200 ms instead of sleeping the whole interval, so Dispose takes
            // effect within about 200 ms unless a download is still in progress.
            while (this.running)
            {
                // Check if we have finished
                //      If we have not started, start
                //      if we have passed the required amount of time, refresh anyways
                if (!time.IsRunning ||
                    time.ElapsedMilliseconds >= Config.Settings.feedCheckInterval * 1000)
                {
                    string err = null;
                    if (this.ForceSync(out err) < 0)
                    {
                        this.Log("Unable to sync the feed list: " + err, LOG_TYPE.ERROR);
                    }

                    // Start or restart the timer
                    if (time.IsRunning)
                    {
                        // The timer restarts only after the sync finishes, so the interval counts
                        // from the end of the previous sync. Example: with feedCheckInterval 300
                        // and a sync taking 2 s, refreshes start about 302 s apart.
                        time.Restart();
                    }
                    else
                    {
                        time.Start();
                    }
                }

                // Give resources to other threads
                Thread.Sleep(200);
            }
        }

        private void thread_manageFeeds()
        {
            Dictionary<int, Feed> feeds;

            while (this.running)
            {
                // Create a snapshot of the feeds list to avoid concurrent locking
                lock (this.feeds)
                {
                    // Working on a copy means Sync calls and their logging never run inside the
                    // lock. It also keeps the loop unaffected if the list thread swaps the
                    // dictionary part-way through.
                    feeds = new Dictionary<int, Feed>(this.feeds);
                }

                // Check and Run any feeds currently expired
                foreach (Feed f in feeds.Values)
                {
                    if (f.OutOfDate)
                    {
                        // Sync returns immediately. A feed that is still syncing is skipped by
                        // Sync's own guard.
                        f.Sync();
                    }
                }

                // Give resources to other threads
                Thread.Sleep(500);
            }
        }
    }
}
