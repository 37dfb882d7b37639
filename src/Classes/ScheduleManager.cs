/*
 * Holds the schedule list from the server and runs commands that are due. The constructor does not
 * download anything itself. It runs the command registered for Command_SyncSchedule through the
 * command manager and starts the loop thread only from that command's completion callback, and
 * only when it reports success. The loop wakes every 250 ms, copies the dictionary under its lock,
 * and runs each schedule whose RunNow is true. LastRun is written before each command is
 * dispatched.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Unity_Common_Lib;
using Newtonsoft.Json.Linq;
using System.Threading;
using Unity.Commands;

namespace Unity.Classes
{
    public class ScheduleManager
    {

        /// <summary>
        /// Maps schedule id to schedule. The dictionary is replaced as a whole by
        /// parseDownloadedScheduleList and never edited in place.
        /// </summary>
        private Dictionary<int, Schedule> schedules = new Dictionary<int, Schedule>();
        private LogDelegate Log;

        private bool running = false;
        private Thread scheduleManagerThread;

        public ScheduleManager(LogDelegate logDelegate)
        {
            this.Log = logDelegate; // Save the log delegate

            // Get a list of schedules so we can maintain a list
            Program.Controller.CommandManager.ExecuteCommand(Program.Controller.CommandManager.GetCommandKeyword(typeof(Command_SyncSchedule)), new CommandCompleteDelegate(this.startManager));
        }

        /// <summary>
        /// Completion callback for the initial sync command. The result is always logged. On
        /// failure the loop never starts and running stays false.
        /// </summary>
        private void startManager(bool success, string result, LOG_TYPE type)
        {
            this.Log.Invoke(result, type);
            if (success)
            {
                // Start the scheduler
                this.running = true;
                this.scheduleManagerThread = new Thread(thread_manageSchedules);
                this.scheduleManagerThread.Name = "Schedule Manager";
                this.scheduleManagerThread.Start();
            }
            else
            {
                this.running = false;
            }
        }

        /// <summary>
        /// Goes to the server and gets the most recent version of the schedule list
        /// </summary>
        public bool DownloadScheduleList()
        {
            try
            {
                // Construct post
                NameValueCollection postCollection = new NameValueCollection();
                postCollection.Add("mac", Program.Controller.Unit.macFilter.mac);

                // Make a request to the API
                string response = WebUtils.postForResponse(WebUtils.buildApiURL(Config.Settings.scheduleURL), postCollection);

                // Get the response content
                JObject responseObject = JObject.Parse(response);
                // A missing success key makes the cast throw. The catch below then returns false,
                // as it does for a server-reported failure.
                if ((bool)responseObject["success"])
                {
                    return this.parseDownloadedScheduleList((JArray)responseObject["response"]);
                }
                else
                {
                    throw new Exception("Failed to get Schedule data from server: " + responseObject["error"]);
                }
            }
            catch (Exception e)
            {
                UnityController.ExceptionToConsole(e);
                return false;
            }
        }

        /// <summary>
        /// Takes a raw JArray response from the UnityAPI and rebuilds the schedule list from scratch
        /// </summary>
        /// <param name="scheduleJArray"></param>
        private bool parseDownloadedScheduleList(JArray scheduleJArray)
        {
            // Unlike feeds, every schedule gets a new instance on each download. Nothing is lost,
            // because LastRun is kept in config and not on the object.
            Dictionary<int, Schedule> newSchedules = new Dictionary<int, Schedule>();

            try
            {
                foreach (JObject jObj in scheduleJArray)
                {
                    string jsonStr = jObj.ToString();

                    // Covert the JSON into a schedule
                    Schedule sched = Schedule.buildFromJSON(jsonStr);

                    // Store the schedule
                    if (sched != null)
                    {
                        // A duplicate id throws, which fails the whole parse and keeps the
                        // previous list.
                        newSchedules.Add(sched.Id, sched);
                    }
                }

                // Update the list safely to account for the previous lists being used
                lock (this.schedules)
                {
                    this.schedules = newSchedules;
                }

                return true;
            }
            catch (Exception e)
            {
                UnityController.ExceptionToConsole(e);
                return false;
            }
        }


        public void Dispose()
        {
            this.running = false;
        }

        private void thread_manageSchedules()
        {
            CommandCompleteDelegate onCommandComplete = new CommandCompleteDelegate(delegate_CommandComplete);
            Dictionary<int, Schedule> schedules;

            while (this.running)
            {

                // Copy the schedule list in a safe way
                lock (this.schedules)
                {
                    schedules = new Dictionary<int, Schedule>(this.schedules);
                }

                // Run through any expired schedules
                foreach (Schedule sched in schedules.Values)
                {
                    // RunNow reads the LastRun setting from config on every check.
                    if (sched.RunNow)
                    {
                        // LastRun is recorded before the command runs, so the next 250 ms pass
                        // already sees it as done. A failed command is not retried until its next
                        // due time.
                        this.Log.Invoke("Running scheduled command: " + sched.Command, LOG_TYPE.INFO);

                        // Update the last time ran
                        sched.LastRun = DateTime.Now;

                        // Run the stored command
                        Program.Controller.CommandManager.ExecuteCommand(sched.Command, onCommandComplete);
                    }
                }

                // Run every 250 ms
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Only the result is logged, at the level the command reports. The success flag is not
        /// used.
        /// </summary>
        private void delegate_CommandComplete(bool success, string result, LOG_TYPE type)
        {
            this.Log.Invoke(result, type);
        }
    }
}
