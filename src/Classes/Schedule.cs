/*
 * Describes a command to run within a date window. With Interval 0 it runs once a day at
 * StartTime. With a positive Interval it runs every Interval seconds inside an optional daily
 * StartTime to EndTime window. Schedules are built from server JSON by buildFromJSON. RunNow
 * decides whether the schedule is due at the current local time, using LastRun. LastRun is stored
 * in the scheduleLastRuns config setting as a JSON object keyed by schedule id, not on the
 * instance, so it survives both list rebuilds and restarts.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Unity_Common_Lib;

namespace Unity.Classes
{
    class Schedule
    {

        private int id;
        private string name;
        private string command;
        private DateTime start_date;
        private DateTime end_date;
        private TimeSpan start_time;
        private TimeSpan end_time;
        /// <summary>
        /// These are DayOfWeek values, where the .NET enum numbers Sunday as 0. RunNow refuses to
        /// run on any listed day.
        /// </summary>
        private List<DayOfWeek> excluded_days;
        /// <summary>
        /// The interval is in seconds, and 0 selects the once-a-day mode. A negative value, such as
        /// the RawSchedule default of -1, matches neither branch of RunNow, so the date checks
        /// alone decide.
        /// </summary>
        private int interval;

        public int Id
        {
            get { return this.id; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public string Command
        {
            get { return this.command; }
        }

        public DateTime StartDate
        {
            get { return this.start_date; }
        }

        public DateTime EndDate
        {
            get { return this.end_date; }
        }

        public TimeSpan StartTime
        {
            get { return this.start_time; }
        }

        public TimeSpan EndTime
        {
            get { return this.end_time; }
        }

        public List<DayOfWeek> ExcludedDays
        {
            get { return this.excluded_days; }
        }

        public int Interval
        {
            get { return this.interval; }
        }


        /// <summary>
        /// Get or set the last time this schedule ran
        /// </summary>
        public DateTime LastRun
        {
            // The setting is parsed again on every read. Any failure gives MinValue, which RunNow
            // treats as never run. That includes bad JSON and a missing id, where the string cast
            // yields null and DateTime.Parse throws.
            get
            {
                string lastRunsJson;
                JObject lastRuns;
                string run;
                DateTime retVal;

                try
                {
                    lastRunsJson = Config.Settings.scheduleLastRuns;
                    lastRuns = JObject.Parse(lastRunsJson);
                    run = (string)lastRuns[this.Id.ToString()];
                    retVal = DateTime.Parse(run);
                }
                catch
                {
                    retVal = DateTime.MinValue;
                }

                return retVal;
            }
            set
            {
                try
                {
                    // The date is written with DateTime.ToString in the current culture and read
                    // back with DateTime.Parse in that culture. The default format holds whole
                    // seconds only, so sub-second precision is lost in the round trip.
                    string val = value.ToString();
                    string config = Config.Settings.scheduleLastRuns;
                    JObject lastRuns;
                    try
                    {
                        lastRuns = JObject.Parse(config);
                    }
                    catch (Exception)
                    {
                        // A record that cannot be read holds no run that could be read back, so it starts afresh
                        lastRuns = new JObject();
                    }

                    //Update the value if it already exists
                    if (lastRuns[this.Id.ToString()] != null) { lastRuns[this.Id.ToString()] = val; }
                    //Add if if it does not exist
                    else { lastRuns.Add(this.Id.ToString(), val); }

                    //Save the config file
                    Config.Settings.scheduleLastRuns = lastRuns.ToString();
                    // Failures here are logged, not thrown. The caller goes on to run the command
                    // even if the run could not be recorded.
                    Config.Settings.Save();
                }
                catch (Exception e)
                {
                    Program.Controller.Log("Unable to record the last run of schedule " + this.Id + ": " + e.Message, LOG_TYPE.ERROR);
                }
            }
        }

        public bool RunNow
        {
            get
            {
                // Local time is used throughout, so StartTime, EndTime and the dates are read as
                // local wall-clock values.
                DateTime now = DateTime.Now;
                bool retVal = false;

                // StartDate and EndDate are both inclusive, and an EndDate of MinValue means there
                // is no end. A date-only end_date parses to midnight, so that day counts only up
                // to 00:00:00.
                if (!this.ExcludedDays.Contains(now.DayOfWeek) &&
                    now >= this.StartDate)
                {
                    if (this.EndDate == DateTime.MinValue ||
                        now <= this.EndDate)
                    {
                        retVal = true;
                    }
                }

                // Example of the daily mode: StartTime is 08:00 and LastRun is yesterday at
                // 08:00:00. At 07:59 today it is not due. At 08:00 it is due, because LastRun is
                // before today's 08:00. After that run LastRun is today, so it waits until
                // tomorrow. EndTime is not consulted in this mode.
                if (retVal == true &&
                    this.Interval == 0)
                {
                    //startTime is the time of day to run: once a day, when it has not run since today's startTime
                    if (now.TimeOfDay >= this.StartTime &&
                        this.LastRun < now.Date + this.StartTime)
                    {
                        retVal = true;
                    }
                    else
                    {
                        retVal = false;
                    }
                }
                else if (retVal == true &&
                    this.Interval > 0)
                {
                    // While LastRun is MinValue the difference is huge, so a schedule that has
                    // never run is due at its first eligible check.
                    TimeSpan difference = now - this.LastRun;
                    TimeSpan intervalAsSpan = new TimeSpan(0, 0, this.Interval);

                    // A zero StartTime or EndTime means that side of the daily window is open.
                    // Example: Interval 900 with 09:00 to 17:00 runs at 09:00 and then about every
                    // 15 minutes. A run at 17:00:00 exactly is still allowed.
                    if (this.StartTime == TimeSpan.Zero ||
                        now.TimeOfDay >= this.StartTime)
                    {
                        if (this.EndTime == TimeSpan.Zero ||
                            now.TimeOfDay <= this.EndTime)
                        {
                            if (difference >= intervalAsSpan)
                            {
                                retVal = true;
                            }
                            else
                            {
                                retVal = false;
                            }
                        }
                        else
                        {
                            retVal = false;
                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                }

                return retVal;
            }
        }

        public static Schedule buildFromJSON(string json)
        {
            try
            {
                // Covert the JSON into a schedule
                RawSchedule s = (RawSchedule)Newtonsoft.Json.JsonConvert.DeserializeObject(json, typeof(RawSchedule));
                // start_date is required, because DateTime.Parse throws on the empty default and
                // the schedule is then rejected as null. An empty end_date becomes MinValue,
                // meaning there is no end.
                return new Schedule
                {
                    id = s.id,
                    name = s.name,
                    command = s.command,
                    start_date = DateTime.Parse(s.start_date),
                    end_date = !string.IsNullOrEmpty(s.end_date) ? DateTime.Parse(s.end_date) : DateTime.MinValue,
                    start_time = timeStrToTimeSpan(s.start_time),
                    end_time = timeStrToTimeSpan(s.end_time),
                    excluded_days = dayCSVToDayOfWeekList(s.excluded_days),
                    interval = s.interval
                };
            }
            catch (Exception e)
            {
                UnityController.ExceptionToConsole(e);
                return null;
            }
        }

        /// <summary>
        /// Expects exactly three colon-separated parts, hours:minutes:seconds. For example,
        /// "17:30:00" becomes 17 h 30 m. Fewer parts or non-numeric parts throw, and buildFromJSON
        /// then rejects the schedule. A blank string gives Zero, which RunNow treats as an open
        /// bound.
        /// </summary>
        private static TimeSpan timeStrToTimeSpan(string timeStr)
        {
            if (string.IsNullOrWhiteSpace(timeStr)) { return TimeSpan.Zero; }
            string[] parts = timeStr.Split(':');

            int hours = Convert.ToInt32(parts[0]);
            int minutes = Convert.ToInt32(parts[1]);
            int seconds = Convert.ToInt32(parts[2]);

            return new TimeSpan(hours, minutes, seconds);
        }

        /// <summary>
        /// Example: "0,6" gives Sunday and Saturday. Numbers are cast to DayOfWeek without a range
        /// check. A JSON null replaces the "" default, and then Length throws, which rejects the
        /// schedule.
        /// </summary>
        private static List<DayOfWeek> dayCSVToDayOfWeekList(string csv)
        {
            List<DayOfWeek> daysOfWeek = new List<DayOfWeek>();

            if (csv.Length > 0)
            {
                string[] numStrs = csv.Split(',');
                foreach (string n in numStrs)
                {
                    int val = Convert.ToInt32(n);
                    daysOfWeek.Add((DayOfWeek)val);
                }
            }

            return daysOfWeek;
        }

        /// <summary>
        /// This is the intermediate shape Newtonsoft fills by matching JSON keys to these field
        /// names. The defaults apply when a key is absent.
        /// </summary>
        private class RawSchedule
        {
            public int id = -1;
            public int interval = -1;
            public string name = "";
            public string command = "";
            public string start_date = "";
            public string end_date = "";
            public string start_time = "";
            public string end_time = "";
            public string excluded_days = "";
        }
    }
}
