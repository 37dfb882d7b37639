/*
 * Records when this unit goes offline and comes back online, and uploads that record once a day. A
 * one-shot timer runs update about once a minute. Each run reads the last day and status from the
 * cache file, then compares the current time with the last-run time saved in the timestamp file.
 * When the gap reaches Settings.uptimeOfflineDuration minutes, it appends an offline mark with its
 * length and an online mark, then saves the current time as the new last-run time. In the hour
 * that starts at Settings.uptimeInterval the whole cache is posted, and after a success only
 * today's line is kept.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using Unity_Common_Lib;
using Unity.Config;
using Microsoft.VisualBasic.Devices;
using Newtonsoft.Json.Linq;

namespace Unity.Classes
{
    /// <summary>
    /// The state is shared by the timer callback and its helpers. The order within each run
    /// matters: ProcessLogFile sets _lastStatusTime, then processDaylightSavings sets
    /// _timestampFileDate and _timestampFileBlank, and ProcessWriteFiles depends on both.
    /// </summary>
    class UnitUptimeTracker
    {
        private const string SubDirectory = @"C:\TELVEFEN\Unity\unit_uptime";
        /// <summary>
        /// Each line starts with a yyyy/MM/dd date, followed by comma-separated marks. A mark is
        /// either ,0.HH:mm:ss.N (offline from that time for N minutes) or ,1.HH:mm:ss (back online
        /// at that time).
        /// </summary>
        private const string LogtimeFile = @"C:\TELVEFEN\Unity\unit_uptime\uptimeCache.txt";
        /// <summary>
        /// Holds the time of the last run, written with Convert.ToString(DateTime.Now) and read
        /// back with Convert.ToDateTime, so both sides use the current culture. It is overwritten,
        /// not appended, on each run that passes the time check.
        /// </summary>
        private const string TimestampFile = @"C:\TELVEFEN\Unity\unit_uptime\timestampLog.txt";
        private const string _DaylightSavingsFile = "daylightsavingLog.txt";

        private Timer _timer;

        private bool _lastStatus;
        /// <summary>
        /// Date of the last non-empty cache line, set to midnight. A new dated line is needed only
        /// when this differs from today.
        /// </summary>
        private DateTime _lastStatusTime;
        /// <summary>
        /// Last-run time read from the timestamp file, reloaded at the start of every
        /// ProcessWriteFiles call. It is year 1 when the file is blank.
        /// </summary>
        private DateTime _timestampFileDate;
        /// <summary>
        /// True when the timestamp file had no lines, or none that could be read, for example on
        /// first run. The next entry is then written as online only, with no offline part.
        /// </summary>
        private bool _timestampFileBlank;
        private int _uploadCounter;
        /// <summary>
        /// Set after a successful upload so that only one upload happens per daily window. It is
        /// cleared on any run outside the window.
        /// </summary>
        private bool _uploadStatus;

        /// <summary>
        /// Zero means the unit ID is not known yet. Upload will not post until it becomes nonzero.
        /// </summary>
        private int _unitID = 0;

        /// <summary>
        /// Constructing the tracker starts the timer at once, so the first check runs on a
        /// thread-pool thread straight away.
        /// </summary>
        public UnitUptimeTracker()
        {
            Program.Controller.Log("Initializing UnitUptime, : " + Settings.uptimeInterval);
            UnitTrackerMinute();
        }

        public void UnitTrackerMinute()
        {
            try
            {
                Directory.CreateDirectory(SubDirectory);
                // Due time 0 runs the first check at once, and only once. Each run then calls
                // Change(60000, Timeout.Infinite), which makes the timer fire once, 60 seconds
                // after that run ends, so a slow run never overlaps the next one.
                _timer = new Timer(update, null, 0, Timeout.Infinite);
            }
            catch (Exception ex)
            {
                Program.Controller.Log("Unit Uptime Constructor Exception: " + ex.Message, LOG_TYPE.ERROR);
            }
        }

        #region Dispose Resources

        /// <summary>
        /// Stops further timer runs. A run already in progress is not waited for.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("UnitUptimeTracker. Unable to Dispose resources : " + ex.Message, LOG_TYPE.ERROR);
            }


        }

        #endregion

        /// <summary>
        /// Timer callback. Both file steps log their own exceptions, and the timer is re-armed only
        /// after they return, which keeps runs about 60 seconds apart.
        /// </summary>
        private void update(Object param)
        {
            // The lookup is retried on every run until a nonzero ID comes back.
            if (_unitID == 0)
            {
                _unitID = Unit.getUnitIDFromServer(Program.Controller.Unit.macFilter.mac);
            }
            ProcessLogFile();
            ProcessWriteFiles();
            _timer.Change(60000, Timeout.Infinite);
        }

        /// <summary>
        /// Loads _lastStatus and _lastStatusTime from the cache. The date comes from the first
        /// column of the last non-empty line. The status comes from the last status column read in
        /// any line, where "1" means online. A date that does not parse makes Convert.ToInt32
        /// throw; this is logged and the fields keep their old values.
        /// </summary>
        private void ProcessLogFile()
        {
            string[] timestamp = new string[3];
            bool status = false;
            bool isContent = false;
            bool statusBreakdown = false;
            try
            {
                //Create the File if it doesn't exist
                if (!File.Exists(LogtimeFile))
                    File.Create(LogtimeFile).Dispose();

                // A cache holding a blank or NUL-only line is reset to empty before it is parsed.
                RemoveFileIfCorrupt(LogtimeFile);
                using (StreamReader sr = new StreamReader(LogtimeFile))
                {
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (!string.Equals(line, ""))
                        {
                            isContent = false;
                            statusBreakdown = false;
                            // Column 0 is the date; every later column is a status mark whose
                            // first dot-separated part is 0 or 1.
                            var row = line.Split(',');
                            for (var j = 0; j < row.Length; j++)
                            {
                                isContent = true;
                                var column = row[j];
                                if (j > 0)
                                {
                                    var statusParts = column.Split('.');

                                    if (!statusParts[0].Equals(""))
                                    {
                                        statusBreakdown = true;
                                        for (var k = 0; k < statusParts.Length; k++)
                                        {
                                            if (k == 0)
                                            {
                                                status = (statusParts[k] == "1") ? true : false;
                                            }
                                            else if (k == 1)
                                            {
                                                var timeParts = statusParts[k].ToString().Split(':');
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    timestamp = column.Split('/');
                                }
                            }
                        }
                    }

                }
                // isContent is true once any non-empty line was read. With an empty cache, the
                // previous values of _lastStatus and _lastStatusTime stay in place.
                if (isContent)
                {
                    if (!statusBreakdown)
                    {
                        _lastStatus = status;
                        _lastStatusTime = new DateTime(Convert.ToInt32(timestamp[0].ToString()), Convert.ToInt32(timestamp[1].ToString()), Convert.ToInt32(timestamp[2].ToString()), 0, 0, 0);
                    }
                    else
                    {
                        _lastStatus = status;
                        _lastStatusTime = new DateTime(Convert.ToInt32(timestamp[0].ToString()), Convert.ToInt32(timestamp[1].ToString()), Convert.ToInt32(timestamp[2].ToString()), 0, 0, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("Uptime 'ProcessLogFile' Error: " + ex.Message, LOG_TYPE.ERROR);
            }
        }

        /// <summary>
        /// Writes offline/online marks when the time since the last run is long enough, saves the
        /// new last-run time, and handles the daily upload. The first block runs when the cache's
        /// last day is not today and starts new dated lines. The later block appends to the current
        /// line for a gap within the same day.
        /// </summary>
        private void ProcessWriteFiles()
        {
            // This must run first, since it loads _timestampFileDate and sets _timestampFileBlank
            // for everything below.
            processDaylightSavings();
            try
            {
                if (DateTime.Now.CompareTo(_timestampFileDate) != 0)
                {
                    DateTime timeNow = DateTime.Now;
                    TimeSpan ts = timeNow.Subtract(_timestampFileDate);
                    bool entryWritten = false;
                    // The last cache line belongs to an earlier day, so the entries written here
                    // may need new dated lines.
                    if (DateTime.Now.Date.CompareTo(_lastStatusTime.Date) != 0)
                    {
                        // These are TimeSpan components, not totals. With a duration of 15, a gap
                        // of 0:20 passes through Minutes, and a gap of 1:05 passes through Hours
                        // even though Minutes is 5.
                        if (ts.Days > 0 || ts.Hours > 0 || ts.Minutes >= Settings.uptimeOfflineDuration)
                        {
                            string formattedLogEntry1 = null;
                            string formattedLogEntry2 = null;

                            // With an empty cache, the first entry must not begin with a newline,
                            // or RemoveFileIfCorrupt would find a blank first line.
                            if (ReadLogFile().Equals(""))
                            {
                                // Known last-run time: write the offline mark under the stored
                                // day, then open today's line for the online mark if the day
                                // changed.
                                if (!_timestampFileBlank)
                                {
                                    formattedLogEntry1 = _timestampFileDate.ToString("yyyy") + "/" + _timestampFileDate.ToString("MM") + "/" + _timestampFileDate.ToString("dd");
                                    formattedLogEntry1 = formattedLogEntry1 + ",0." + _timestampFileDate.ToString("HH") + ":" + _timestampFileDate.ToString("mm") + ":" + _timestampFileDate.ToString("ss");

                                    // Example: stored time 23:50, now 00:30 the next day. The
                                    // offline mark goes on the stored day's line and the online
                                    // mark on a new line for today.
                                    if (DateTime.Now.Date.CompareTo(_timestampFileDate.Date) != 0)
                                    {
                                        formattedLogEntry2 = Environment.NewLine + DateTime.Now.ToString("yyyy") + "/" + DateTime.Now.Date.ToString("MM") + "/" + DateTime.Now.Date.ToString("dd");
                                    }
                                }
                                else
                                {
                                    // No stored time, so there is no gap to record; only today's
                                    // date and the online mark are written.
                                    formattedLogEntry2 = DateTime.Now.ToString("yyyy") + "/" + DateTime.Now.Date.ToString("MM") + "/" + DateTime.Now.Date.ToString("dd");
                                }

                                // When the stored day equals today, formattedLogEntry2 is still
                                // null here, so the online mark continues the same line.
                                formattedLogEntry2 = formattedLogEntry2 + ",1." + DateTime.Now.ToString("HH") + ":" + DateTime.Now.ToString("mm") + ":" + DateTime.Now.ToString("ss");

                                // The offline length is added as a third dot-separated part of the
                                // 0 mark.
                                if (!_timestampFileBlank)
                                {
                                    var before = _timestampFileDate.ToString("yyyy") + "/" + _timestampFileDate.ToString("MM") + "/" + _timestampFileDate.ToString("dd") + " " + _timestampFileDate.ToString("HH") + ":" + _timestampFileDate.ToString("mm") + ":" + _timestampFileDate.ToString("ss");
                                    var after = DateTime.Now.ToString("yyyy") + "/" + DateTime.Now.Date.ToString("MM") + "/" + DateTime.Now.Date.ToString("dd") + " " + DateTime.Now.ToString("HH") + ":" + DateTime.Now.ToString("mm") + ":" + DateTime.Now.ToString("ss");
                                    // Rebuilding and parsing the strings drops the sub-second
                                    // part. The total minutes are then rounded to nearest by
                                    // Convert.ToInt32: stored 10:00:00 and now 10:25:40 give
                                    // 25.67, written as 26.
                                    DateTime bef = DateTime.Parse(before);
                                    DateTime aft = DateTime.Parse(after);

                                    TimeSpan offlineTime = aft.Subtract(bef);

                                    formattedLogEntry1 = formattedLogEntry1 + "." + Convert.ToInt32(offlineTime.TotalMinutes);
                                }

                                // A null entry, such as formattedLogEntry1 when the stored time is
                                // blank, writes nothing, since TextWriter.Write ignores a null
                                // string.
                                Save(LogtimeFile, formattedLogEntry1, true);
                                Save(LogtimeFile, formattedLogEntry2, true);
                            }
                            else
                            {
                                // The cache already has content, so a new day's line must start
                                // with a newline.
                                if (_timestampFileBlank)
                                {
                                    formattedLogEntry2 = Environment.NewLine + DateTime.Now.ToString("yyyy") + "/" + DateTime.Now.Date.ToString("MM") + "/" + DateTime.Now.Date.ToString("dd") + ",1." + DateTime.Now.ToString("HH") + ":" + DateTime.Now.ToString("mm") + ":" + DateTime.Now.ToString("ss");
                                }
                                else
                                {
                                    // ReadTimeStampFile is read again here. If the cache's last
                                    // day differs from the stored day, the offline mark opens its
                                    // own line for the stored day; otherwise it continues the last
                                    // line.
                                    if (_lastStatusTime.Date.CompareTo(ReadTimeStampFile().Date) != 0)
                                    {
                                        formattedLogEntry1 = Environment.NewLine + _timestampFileDate.ToString("yyyy") + "/" + _timestampFileDate.ToString("MM") + "/" + _timestampFileDate.ToString("dd");
                                    }

                                    formattedLogEntry1 = formattedLogEntry1 + ",0." + _timestampFileDate.ToString("HH") + ":" + _timestampFileDate.ToString("mm") + ":" + _timestampFileDate.ToString("ss");

                                    if (DateTime.Now.Date.CompareTo(_timestampFileDate.Date) != 0)
                                    {
                                        formattedLogEntry2 = Environment.NewLine + DateTime.Now.ToString("yyyy") + "/" + DateTime.Now.Date.ToString("MM") + "/" + DateTime.Now.Date.ToString("dd");
                                    }

                                    formattedLogEntry2 = formattedLogEntry2 + ",1." + DateTime.Now.ToString("HH") + ":" + DateTime.Now.ToString("mm") + ":" + DateTime.Now.ToString("ss");

                                    var before = _timestampFileDate.ToString("yyyy") + "/" + _timestampFileDate.ToString("MM") + "/" + _timestampFileDate.ToString("dd") + " " + _timestampFileDate.ToString("HH") + ":" + _timestampFileDate.ToString("mm") + ":" + _timestampFileDate.ToString("ss");
                                    var after = DateTime.Now.ToString("yyyy") + "/" + DateTime.Now.Date.ToString("MM") + "/" + DateTime.Now.Date.ToString("dd") + " " + DateTime.Now.ToString("HH") + ":" + DateTime.Now.ToString("mm") + ":" + DateTime.Now.ToString("ss");
                                    DateTime bef = DateTime.Parse(before);
                                    DateTime aft = DateTime.Parse(after);

                                    TimeSpan offlineTime = aft.Subtract(bef);

                                    formattedLogEntry1 = formattedLogEntry1 + "." + Convert.ToInt32(offlineTime.TotalMinutes);
                                }

                                Save(LogtimeFile, formattedLogEntry1, true);
                                Save(LogtimeFile, formattedLogEntry2, true);
                            }

                            entryWritten = true;
                        }
                    }
                    // This is a same-day gap: the offline and online marks are appended to the
                    // current line. ts.Days is not checked here, so gaps of a day or more are left
                    // to the branch above. With no stored timestamp there is no gap to measure.
                    if (!entryWritten && !_timestampFileBlank && (ts.Hours > 0 || ts.Minutes >= Settings.uptimeOfflineDuration))
                    {
                        string formattedLogEntry1 = null;

                        // The cache was emptied, for example after an upload that found no line
                        // for today, so the stored date starts the line again.
                        if (ReadLogFile().Equals(""))
                        {
                            formattedLogEntry1 = _timestampFileDate.ToString("yyyy") + "/" + _timestampFileDate.ToString("MM") + "/" + _timestampFileDate.ToString("dd");
                        }
                        formattedLogEntry1 = formattedLogEntry1 + ",0." + _timestampFileDate.ToString("HH") + ":" + _timestampFileDate.ToString("mm") + ":" + _timestampFileDate.ToString("ss");
                        // The online mark has no date because it continues the line the offline
                        // mark is on.
                        string formattedLogEntry3 = ",1." + DateTime.Now.ToString("HH") + ":" + DateTime.Now.ToString("mm") + ":" + DateTime.Now.ToString("ss");

                        var before = _timestampFileDate.ToString("yyyy") + "/" + _timestampFileDate.ToString("MM") + "/" + _timestampFileDate.ToString("dd") + " " + _timestampFileDate.ToString("HH") + ":" + _timestampFileDate.ToString("mm") + ":" + _timestampFileDate.ToString("ss");
                        var after = DateTime.Now.ToString("yyyy") + "/" + DateTime.Now.Date.ToString("MM") + "/" + DateTime.Now.Date.ToString("dd") + " " + DateTime.Now.ToString("HH") + ":" + DateTime.Now.ToString("mm") + ":" + DateTime.Now.ToString("ss");
                        DateTime bef = DateTime.Parse(before);
                        DateTime aft = DateTime.Parse(after);

                        TimeSpan offlineTime = aft.Subtract(bef);

                        formattedLogEntry1 = formattedLogEntry1 + "." + Convert.ToInt32(offlineTime.TotalMinutes);
                        Save(LogtimeFile, formattedLogEntry1, true);
                        Save(LogtimeFile, formattedLogEntry3, true);
                    }
                // Saving now as the last-run time on every run means a normal run sees a gap of
                // about one minute. Only a stop longer than the offline duration produces marks.
                Save(TimestampFile, Convert.ToString(DateTime.Now), false);
                }
                // The window is the whole hour starting at Settings.uptimeInterval: with 2 it runs
                // from 02:00 to 03:00 inclusive. With 23 the end is TimeSpan(24,0,0), one full
                // day, so the window still ends at midnight.
                var startHour = Settings.uptimeInterval;
                var endHour = Settings.uptimeInterval + 1;
                if (TimeBetween(DateTime.Now, new TimeSpan(startHour, 0, 0), new TimeSpan(endHour, 0, 0)))
                {
                    if (!_uploadStatus)
                    {
                        Program.Controller.Log("Uploading Uptime...");
                        // On failure _uploadStatus stays false, so the upload is tried again on
                        // every run until the window closes.
                        if (Upload(ref _uploadCounter))
                        {
                                _uploadStatus = true;
                                _uploadCounter = 0;

                        }
                        else
                        {
                            _uploadCounter = -1;
                        }
                    }
                }
                else
                {
                    // Clearing the flag outside the window lets the next day's window upload
                    // again.
                    _uploadStatus = false;
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("Uptime 'ProcessWriteFiles' Error: " + ex.Message, LOG_TYPE.ERROR);
            }
        }
        /// <summary>
        /// Tests whether the time of day lies between start and end, inclusive.
        /// </summary>
        private bool TimeBetween(DateTime datetime, TimeSpan start, TimeSpan end)
        {
            var now = datetime.TimeOfDay;

            // A normal range inside one day, for example 02:00 to 03:00.
            if (start < end)
                return start <= now && now <= end;
            // A range that wraps past midnight. With start 22:00 and end 02:00, 23:00 and 01:00
            // match but 12:00 does not. When start equals end, every time matches.
            return !(end < now && now < start);
        }

        /// <summary>
        /// Loads the stored last-run time. It then overwrites that time with now when the clock has
        /// just moved into daylight saving and the jump would otherwise look like downtime.
        /// </summary>
        private void processDaylightSavings()
        {
            try
            {
                var timeZone = TimeZoneInfo.Local;
                _timestampFileDate = ReadTimeStampFile();
                if (timeZone.SupportsDaylightSavingTime)
                {
                    // The current instant is in daylight saving time while the stored time,
                    // treated as local, is not.
                    if (timeZone.IsDaylightSavingTime(DateTime.UtcNow) && !timeZone.IsDaylightSavingTime(_timestampFileDate))
                    {
                        var later = DateTime.Now > ReadTimeStampFile() ? DateTime.Now : ReadTimeStampFile();
                        var earlier = DateTime.Now > ReadTimeStampFile() ? ReadTimeStampFile() : DateTime.Now;
                        var difference = later.Subtract(earlier);
                        // DateTime comparison and subtraction ignore Kind, so differencetime is
                        // the size of the gap between the UTC and local clock readings.
                        var latertime = DateTime.UtcNow > DateTime.Now ? DateTime.UtcNow : DateTime.Now;
                        var earliertime = DateTime.UtcNow > DateTime.Now ? DateTime.Now : DateTime.UtcNow;
                        var differencetime = latertime.Subtract(earliertime);
                        // Reset when that UTC gap is under an hour and at most the offline
                        // duration, or when the stored time is under a day away and at most 1:01
                        // away. Example: stored 01:59:30, clock springs forward to 03:00:30. The
                        // difference is 1:01:00 (Hours 1, Minutes 1), so the stored time is reset.
                        if ((differencetime.Days <= 0 && differencetime.Hours <= 0 && differencetime.Minutes <= Settings.uptimeOfflineDuration) || (((difference.Days <= 0 && difference.Hours <= 1 && (difference.Hours < 1 || difference.Minutes <= 1)))))
                        {
                            // Writing now to the file means ProcessWriteFiles then sees almost no
                            // gap, and no offline mark is written for the clock change.
                            _timestampFileDate = DateTime.Now;
                            Save(TimestampFile, Convert.ToString(_timestampFileDate), false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("Uptime 'processDaylightSavings' Error: " + ex.Message, LOG_TYPE.ERROR);
            }
        }
        /// <summary>
        /// Posts the whole cache as form fields and returns true only on a "success" response.
        /// uploadCounter is set to -1 when no unit ID is known yet.
        /// </summary>
        private bool Upload(ref int uploadCounter)
        {
            try
            {
                // The server receives the unit ID, the raw cache text, and the offline threshold
                // used to produce it.
                var postvars = new NameValueCollection();
                postvars.Add("uid", Convert.ToString(_unitID));
                postvars.Add("Content", ReadLogFile());
                postvars.Add("OfflineDuration", Settings.uptimeOfflineDuration.ToString());

                string response = null;
                try
                {
                    // Without a unit ID nothing is posted. response stays null, which leads to the
                    // error log below and a false result.
                    if (_unitID != 0)
                    {
                        response = WebUtils.postForResponse(Program.Controller.UPTIME_URL, postvars);
                        Program.Controller.Log("Unit uptime response: " + response);
                    }
                    else
                    {
                        // The ID is fetched here so that a later retry within the window can post.
                        _unitID = Unit.getUnitIDFromServer( Program.Controller.Unit.macFilter.mac );
                        uploadCounter = -1;
                    }
                }
                catch (Exception ex)
                {
                    UnityController.ExceptionToConsole(ex);
                }

                // The response is compared without regard to case. A null response from a failed
                // post matches neither case.
                if (string.Equals(response, "success", StringComparison.OrdinalIgnoreCase))
                {
                    ClearFileDataIfUploadSuccessfull();
                    Program.Controller.Log("Uptime POSTed", LOG_TYPE.INFO);
                    return true;
                }
                else if (string.Equals(response, "error:-1", StringComparison.OrdinalIgnoreCase))
                {
                    Program.Controller.Log("Log File is corrupt. Emptying Log File...", LOG_TYPE.DIAG);
                    // On this response the whole cache is emptied, including today's line, and
                    // false is still returned.
                    ClearFile(LogtimeFile);
                }
                else
                {
                    Program.Controller.Log("Unit: " + Program.Controller.Unit.unitId + ", Uptime upload error", LOG_TYPE.ERROR);
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("Uptime 'Upload' Error: " + ex.Message, LOG_TYPE.ERROR);
            }
            return false;
        }

        /// <summary>
        /// The last line in the file wins. An empty or unreadable file gives default(DateTime),
        /// year 1, and sets _timestampFileBlank so the callers can tell.
        /// </summary>
        private DateTime ReadTimeStampFile()
        {
            DateTime tsTime = new DateTime();
            try
            {
                //Create the File if it doesn't exist
                if (!File.Exists(TimestampFile))
                    File.Create(TimestampFile).Dispose();

                RemoveFileIfCorrupt(TimestampFile);
                using (var sr = new StreamReader(TimestampFile))
                {
                    string line = null;
                    var isTimestampPresent = false;
                    while ((line = sr.ReadLine()) != null)
                    {
                        isTimestampPresent = true;
                        tsTime = Convert.ToDateTime(line);
                    }
                    if (!isTimestampPresent)
                    {
                        _timestampFileBlank = true;
                    }
                    else
                    {
                        _timestampFileBlank = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("Uptime 'ReadTimeStampFile' Error: " + ex.Message, LOG_TYPE.ERROR);
                // An unreadable timestamp tells no more than an empty file.
                _timestampFileBlank = true;
            }
            return tsTime;
        }

        /// <summary>
        /// Returns the whole cache text. An empty string means nothing has been recorded since the
        /// last clear.
        /// </summary>
        private static string ReadLogFile()
        {
            return File.ReadAllText(LogtimeFile);
        }

        /// <summary>
        /// Treats a file as corrupt if any line is empty or whitespace once NUL characters are
        /// removed, as a file padded with zero bytes would be. Such a file is deleted and recreated
        /// empty. Read errors are logged and leave the file as it is.
        /// </summary>
        private bool RemoveFileIfCorrupt(string filename)
        {
            bool isFileCorrupted = false;
            try
            {
                using (var sr = new StreamReader(filename))
                {
                    string line = null;
                    while ((line = sr.ReadLine()) != null)
                    {
                        try
                        {
                            // The thrown FormatException is caught just below and only marks the
                            // file. Reading goes on to the end.
                            if (string.IsNullOrWhiteSpace(line.Replace('\0'.ToString(), "")))
                            {
                                throw new FormatException("Empty string");
                            }
                        }
                        catch (FormatException)
                        {
                            isFileCorrupted = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("Uptime 'RemoveFileIfCorrupt' Error: " + ex.Message, LOG_TYPE.ERROR);
            }
            // Deletion happens after the reader is disposed, so the file is no longer open.
            if (isFileCorrupted)
            {
                File.Delete(filename);
                if (!File.Exists(filename))
                    File.Create(filename).Dispose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps only today's line in the cache after a successful upload, so marks later today can
        /// still continue that line. The last line containing today's date wins. If there is none,
        /// the cache ends up empty.
        /// </summary>
        private void ClearFileDataIfUploadSuccessfull()
        {
            string line;
            string ToWrite = "";
            string todayDate = DateTime.Now.ToString("yyyy") + "/" + DateTime.Now.Date.ToString("MM") + "/" + DateTime.Now.Date.ToString("dd");
            using (StreamReader file = new StreamReader(LogtimeFile))
            {
                while ((line = file.ReadLine()) != null)
                {
                    // Matching is by substring of the yyyy/MM/dd date, which appears at the start
                    // of a day's line.
                    if (line.Contains(todayDate))
                    {
                        ToWrite = line;
                    }
                }
            }
            // Both writes overwrite the file. The result is exactly ToWrite, with no trailing
            // newline.
            Save(LogtimeFile, "", false);
            Save(LogtimeFile, ToWrite, false);
        }

        /// <summary>
        /// Overwrites or appends the text depending on appendFile. Errors opening or writing the
        /// file are logged or printed rather than thrown, so a failed write does not stop the
        /// caller.
        /// </summary>
        private static void Save(string fileName, string writeString, bool appendFile)
        {
            try
            {
                using (StreamWriter sr = new StreamWriter(fileName, appendFile))
                {
                    try
                    {
                        sr.Write(writeString);
                    }
                    catch (Exception ex)
                    {
                        UnityController.ExceptionToConsole(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("Uptime 'Save' Error: " + ex.Message, LOG_TYPE.ERROR);
            }
        }

        /// <summary>
        /// Empties the file if it exists. A missing file is left missing.
        /// </summary>
        private static void ClearFile(string filename)
        {
            try
            {
                if (File.Exists(filename))
                {
                    File.WriteAllText(filename, string.Empty);
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("UnitUptimeTracker.cs. Unable to Clear File. Exception: " + ex.Message, LOG_TYPE.ERROR);
            }

        }


    }

}
