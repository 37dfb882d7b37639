/*
 * Keeps the application's settings in one process-wide store: a dictionary on the single Settings
 * instance, layered over the Defaults table and persisted as JSON at SettingsPath. Typed static
 * properties read through GetValue, which tries the stored value, then Defaults, then the type's
 * default. They write through SetValue, which by default rewrites the whole file via Save. The
 * static constructor calls Reload, which takes config.json's entries only when a separate
 * settings.json sets configActive to true. UpdateSettingsObject pulls per-unit values and a cached
 * global list from the web API, applying unit values first and global ones after, so a global
 * value wins for the keys both handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Unity.Classes;
using Unity.Commands;
using Unity_Common_Lib;

namespace Unity.Config
{
    /// <summary>
    /// Nearly every member is static; the one object kept in Instance exists to hold _values, which
    /// every static accessor reaches through it.
    /// </summary>
    class Settings
    {
        // Paths
        public const string SettingsPath = @"C:\TELVEFEN\Unity\conf\config.json";
        /// <summary>
        /// Inserted between the web API path and a script name when UpdateGlobalSettings builds its
        /// test URL, and copied into Defaults under "apiPath".
        /// </summary>
        public static string apiPath = "api/";
        // General
        public static string commandServerHost = "central.signage-monitor.example";
        public static int commandServerPort = 7000; // DEFAULT. 7000;

        public static int screenshotPostInterval = 3600; // DEFAULT. 3600
        public static int infoPostInterval = 3600; // Should be equal to screenshotPostInterval

        public static int uptimeInterval = 2;
        public static int uptimeOfflineDuration = 5; // DEFAULT. 5 Minutes
        public static string uptimePostURL = "uptime_daily.php";

        public static int rgbTimer = 30;

        public static int centraStageForceInstall = 0;
        public static int centraStageInstallInterval = 3600;

        /// <summary>
        /// Written as seconds going by the 10-minute note; like the other plain fields here, its
        /// value is copied into Defaults at type initialization.
        /// </summary>
        public static int unitRegistrationInterval = 10*60; // 10 minutes
        public static int broadsignInterval = 15*60; // 15 minutes
        public static int centralInterval = 30*60; // 30 minutes

        /// <summary>
        /// GetJSONSettingsList copies the Defaults entry for comPort into _values before reporting,
        /// so the reported port follows Defaults rather than the loaded file.
        /// </summary>
        public static int comPort = 1;

        /// <summary>
        /// Cleared by UpdateSettingsWithCurrentVariables before it saves and posts info; nothing in
        /// this class sets it back to true.
        /// </summary>
        public static bool UpdateSettingsWithDBData = true;

        /// <summary>
        /// Set to true by Reload only after config.json's entries are loaded, and never reset to
        /// false within this class.
        /// </summary>
        public static bool LocalConfigActive = false;

        /// <summary>
        /// Built from Program.RootPath once, at type initialization, with a trailing separator; a
        /// later change to RootPath does not move these paths.
        /// </summary>
        public static string dataLocalPath = Program.RootPath + @"data" + Path.DirectorySeparatorChar;
        public static string confLocalPath = Program.RootPath + @"conf" + Path.DirectorySeparatorChar;
        public static string DownloadsLocalPath = Program.RootPath + @"downloads" + Path.DirectorySeparatorChar;
        
        public static int jobInterval = 15*60; // 15 Mins
        /// <summary>
        /// Script name requested by UpdateGlobalSettings to check that a candidate web root answers
        /// before switching to it.
        /// </summary>
        public static string infonewurl = "info_new.php";

        /// <summary>
        /// Properties of this shape read their key through GetValue, so a value set at run time or
        /// loaded from config.json wins over Defaults. A string key missing from both gives null.
        /// Each set goes through SetValue with save left true, so config.json is rewritten on every
        /// assignment.
        /// </summary>
        public static string databaseURL
        {
            get { return GetValue<string>("databaseURL"); }
            set { SetValue("databaseURL", value); }
        }

        public static string mac
        {
            get { return GetValue<string>("mac"); }
            set { SetValue("mac", value); }
        }

        public static string saveErrorURL
        {
            get { return GetValue<string>("saveErrorURL"); }
            set { SetValue("saveErrorURL", value); }
        }

        public static string whatsmyipURL
        {
            get { return GetValue<string>("whatsmyipURL"); }
            set { SetValue("whatsmyipURL", value); }
        }

        public static string timeSyncURL
        {
            get { return GetValue<string>("timeSyncURL"); }
            set { SetValue("timeSyncURL", value); }
        }

        public static string unitInfoURL
        {
            get { return GetValue<string>("unitInfoURL"); }
            set { SetValue("unitInfoURL", value); }
        }

        public static string screenshotPostURL
        {
            get { return GetValue<string>("screenshotPostURL"); }
            set { SetValue("screenshotPostURL", value); }
        }

        public static string screenshotNewPostURL
        {
            get { return GetValue<string>("screenshotNewPostURL"); }
            set { SetValue("screenshotNewPostURL", value); }
        }

        public static string jobsURL
        {
            get { return GetValue<string>("jobsURL"); }
            set { SetValue("jobsURL", value); }
        }

        public static string componentsURL
        {
            get { return GetValue<string>("componentsURL"); }
            set { SetValue("componentsURL", value); }
        }

        public static string systemOwner
        {
            get { return GetValue<string>("systemOwner"); }
            set { SetValue("systemOwner", value); }
        }

        public static string crashFilePath
        {
            get { return GetValue<string>("crashFilePath"); }
            set { SetValue("crashFilePath", value); }
        }

        public static string helpUrl
        {
            get { return GetValue<string>("helpUrl"); }
            set { SetValue("helpUrl", value); }
        }

        public static string infoPostURL
        {
            get { return GetValue<string>("infoPostURL"); }
            set { SetValue("infoPostURL", value); }
        }

        public static string webServerRoot
        {
            get { return GetValue<string>("webServerRoot"); }
            set { SetValue("webServerRoot", value); }
        }

        public static string webServerAPI
        {
            get { return GetValue<string>("webServerAPI"); }
            set { SetValue("webServerAPI", value); }
        }

        public static string internetCheckURL
        {
            get { return GetValue<string>("internetCheckURL"); }
            set { SetValue("internetCheckURL", value); }
        }

        public static string webServerRoot2
        {
            get { return GetValue<string>("webServerRoot2"); }
            set { SetValue("webServerRoot2", value); }
        }

        public static string webServerAPI2
        {
            get { return GetValue<string>("webServerAPI2"); }
            set { SetValue("webServerAPI2", value); }
        }

        public static string pluginPath
        {
            get { return GetValue<string>("pluginPath"); }
            set { SetValue("pluginPath", value); }
        }

        public static string extensionsPath
        {
            get { return GetValue<string>("extensionsPath"); }
            set { SetValue("extensionsPath", value); }
        }

        public static string centrastagePath
        {
            get { return GetValue<string>("centrastagePath"); }
            set { SetValue("centrastagePath", value); }
        }

        public static string componentsPath
        {
            get { return GetValue<string>("componentsPath"); }
            set { SetValue("componentsPath", value); }
        }

        public static string alertsPostURL
        {
            get { return GetValue<string>("alertsPostURL"); }
            set { SetValue("alertsPostURL", value); }
        }

        public static string feedURL
        {
            get { return GetValue<string>("feedURL"); }
            set { SetValue("feedURL", value); }
        }

        public static string alertThresholds
        {
            get { return GetValue<string>("alertThresholds"); }
            set { SetValue("alertThresholds", value); }
        }

        public static string scheduleURL
        {
            get { return GetValue<string>("scheduleURL"); }
            set { SetValue("scheduleURL", value); }
        }

        public static string scheduleLastRuns
        {
            get { return GetValue<string>("scheduleLastRuns"); }
            set { SetValue("scheduleLastRuns", value); }
        }

        public static string globalData
        {
            get { return GetValue<string>("globalData"); }
            set { SetValue("globalData", value); }
        }

        public static string unitLocationGroupURL
        {
            get { return GetValue<string>("unitLocationGroupURL"); }
            set { SetValue("unitLocationGroupURL", value); }
        }

        public static string registrationInfoURL
        {
            get { return GetValue<string>("registrationInfoURL"); }
            set { SetValue("registrationInfoURL", value); }
        }

        public static string rscommandsURL
        {
            get { return GetValue<string>("rscommandsURL"); }
            set { SetValue("rscommandsURL", value); }
        }

        public static string splashtopURL
        {
            get { return GetValue<string>("splashtopURL"); }
            set { SetValue("splashtopURL", value); }
        }

        // Config
        public static bool configActive
        {
            // Reads the configActive held in _values or Defaults; Reload decides whether to load
            // config.json from the configActive in settings.json instead.
            get { return GetValue<bool>("configActive"); }
            set { SetValue("configActive", value); } 
        }

        public static bool printSerialResponse
        {
            get { return GetValue<bool>("printSerialResponse"); }
            set { SetValue("printSerialResponse", value); }
        }

        public static bool hideTaskbarForScreenshot
        {
            get { return GetValue<bool>("hideTaskbarForScreenshot"); }
            set { SetValue("hideTaskbarForScreenshot", value); }
        }

        public static bool stealthStart
        {
            get { return GetValue<bool>("stealthStart"); }
            set { SetValue("stealthStart", value); }
        }

        public static bool useSerial
        {
            get { return GetValue<bool>("useSerial"); }
            set { SetValue("useSerial", value); }
        }

        public static bool log
        {
            get { return GetValue<bool>("log"); }
            set { SetValue("log", value); }
        }

        public static bool customScreenshot
        {
            get { return GetValue<bool>("customScreenshot"); }
            set { SetValue("customScreenshot", value); }
        }

        public static bool customScreenshotImage_upload
        {
            get { return GetValue<bool>("customScreenshotImage_upload"); }
            set { SetValue("customScreenshotImage_upload", value); }
        }

        public static string customScreenshot_background_rgb
        {
            get { return GetValue<string>("customScreenshot_background_rgb"); }
            set { SetValue("customScreenshot_background_rgb", value); }
        }

        public static string customScreenshot_text
        {
            get { return GetValue<string>("customScreenshot_text"); }
            set { SetValue("customScreenshot_text", value); }
        }

        public static string customScreenshot_text_colour
        {
            get { return GetValue<string>("customScreenshot_text_colour"); }
            set { SetValue("customScreenshot_text_colour", value); }
        }

        public static bool useBroadSignExternalID
        {
            get { return GetValue<bool>("useBroadSignExternalID"); }
            set { SetValue("useBroadSignExternalID", value); }
        }

        /// <summary>
        /// Int properties convert the stored value with Convert.ChangeType, so a loaded string like
        /// "3600" reads as 3600 and a key absent everywhere reads as 0.
        /// </summary>
        public static int alertsInterval
        {
            get { return GetValue<int>("alertsInterval"); }
            set { SetValue("alertsInterval", value); }
        }

        public static int pingInterval
        {
            get { return GetValue<int>("pingInterval"); }
            set { SetValue("pingInterval", value); }
        }

        public static int colourThreshold
        {
            get { return GetValue<int>("colourThreshold"); }
            set { SetValue("colourThreshold", value); }
        }

        public static int shotAttempts
        {
            get { return GetValue<int>("shotAttempts"); }
            set { SetValue("shotAttempts", value); }
        }

        public static int feedCheckInterval
        {
            get { return GetValue<int>("feedCheckInterval"); }
            set { SetValue("feedCheckInterval", value); }
        }

        public static int splashtopInterval
        {
            get { return GetValue<int>("splashtopInterval"); }
            set { SetValue("splashtopInterval", value); }
        }

        public static int customScreenshot_text_size
        {
            get { return GetValue<int>("customScreenshot_text_size"); }
            set { SetValue("customScreenshot_text_size", value); }
        }

        public static ConfigStringCollection enabledPlugins
        {
            get
            {
                // Each read parses the stored JSON text anew into a new collection; the default
                // "[]" gives an empty one, and text that is not valid JSON makes JToken.Parse
                // throw.
                var jsonArray = JToken.Parse(GetValue<string>("enabledPlugins"));
                var plugins = new ConfigStringCollection();
                foreach (var obj in jsonArray)
                {
                    var str = (string) obj;
                    plugins.Add(str);
                }
                return plugins;
            }
            set
            {
                // Stores the list as JSON array text both in _values, which saves the file, and in
                // Defaults. The indented text from JArray.ToString contains line breaks, which
                // Save strips, so ["a","b"] is written as one line.
                var jsonArray = new JArray();
                foreach (var plugin in value)
                {
                    jsonArray.Add(plugin);
                }
                SetValue("enabledPlugins", jsonArray.ToString());
                Defaults["enabledPlugins"] = jsonArray.ToString();
            }
        }

        /// <summary>
        /// lastClose has no Defaults entry, so it is read only from _values through GetValue's
        /// DateTime branch.
        /// </summary>
        public static DateTime lastClose
        {
            get { return GetValue<DateTime>("lastClose"); }
            set { SetValue("lastClose", value); }
        }

        /// <summary>
        /// Fallback layer for GetValue and the base layer of GetJSONSettingsList. It is public and
        /// mutable; the update methods below replace entries at run time as server values arrive.
        /// Entries taken from static fields hold the value those fields had at type initialization.
        /// </summary>
        public static Dictionary<string, object> Defaults = new Dictionary<string, object>()
        {
            // Config
            {"configActive", false},
            {"printSerialResponse", false},
            {"hideTaskbarForScreenshot", true},
            {"stealthStart", true},
            {"useSerial",true},
            {"log",true},
            {"customScreenshot",false},
            {"alertsInterval",3600}, //1 hour
            {"pingInterval",30}, //30 seconds
            {"infoPostInterval",infoPostInterval}, // Should be equal to screenshotPostInterval.
            {"colourThreshold",10}, //10 colours
            {"shotAttempts",5},
            {"feedCheckInterval",900},//15 min
            {"jobsURL", "jobs.php"},
            {"componentsURL", "components.php"},
            {"unitInfoURL", "unit_info.php"},
            {"infoPostURL", "info.php"},
            {"timeSyncURL", "time_sync.php"},
            {"whatsmyipURL", "whats_my_ip.php"},
            {"systemOwner", "TELVEFEN"},
            {"saveErrorURL", "save_error.php"},
            {"uptimePostURL", Settings.uptimePostURL.ToString()},
            {"alertsPostURL", "alerts.php"},
            {"crashFilePath", "crash_log.txt"},
            {"screenshotPostURL", "screenshots.php"},
            {"screenshotNewPostURL", "screenshots_new.php"},
            {"databaseURL", "data.php"},
            {"helpUrl", "documentation.php"},
            {"webServerRoot", "http://www.ping.signage-monitor.example/" },
            {"webServerAPI", "standalone/sharp/"},
            {"webServerRoot2", "http://www.api.signage-monitor.example/"},
            {"webServerAPI2", "standalone/sharp/"},
            {"internetCheckURL", "http://www.google.com"},

            {"apiPath", apiPath},

            {"pluginPath", "uploads/extensions/plugins/"},
            {"extensionsPath", "downloads/extensions/"},
            {"centrastagePath", "centrastage/"},
            {"componentsPath", "uploads/components/"},

            {"feedURL", "feeds.php"},

            {"mac", ""},
            {"scheduleLastRuns", "{}"},
            {"scheduleURL", "schedule.php"},
            {"alertThresholds", ""},
            {"enabledPlugins", "[]"},
            {"commandServerHost", Settings.commandServerHost.ToString()},
            {"commandServerPort", commandServerPort},
            {"screenshotPostInterval", screenshotPostInterval},
            {"uptimeInterval", uptimeInterval},
            {"uptimeOfflineDuration", uptimeOfflineDuration},

            {"rgbTimer", rgbTimer },
            {"centraStageForceInstall", centraStageForceInstall },
            {"centraStageInstallInterval", centraStageInstallInterval},
            {"globalData", "unit_global_data.php"},

            {"unitLocationGroupURL", "unit_loc_group.php"},
            {"registrationInfoURL", "info_reg.php"},

            {"rscommandsURL", "rs232_commands.php"},

            {"splashtopURL", "splashtop.php"},

            {"unitRegistrationInterval", unitRegistrationInterval},
            {"centralInterval", centralInterval},
            {"broadsignInterval", broadsignInterval},
            {"comPort", comPort},
            {"jobInterval", jobInterval},
            {"splashtopInterval", 60*60 }, 

            {"customScreenshot_background_rgb", "0,0,0"},
            {"customScreenshot_text", ""},
            {"customScreenshot_text_colour", "white"},
            {"customScreenshot_text_size", 100},
            {"customScreenshotImage_upload", false},

            {"useBroadSignExternalID", true},
        };

        /// <summary>
        /// Instance indexer over the same store, reached through Settings.Instance. A null key
        /// gives null on read, but on write it reaches the dictionary's ContainsKey in SetValue and
        /// throws ArgumentNullException.
        /// </summary>
        public object this[string key]
        {
            get
            {
                return key == null ? null : GetValue<object>(key);
            }
            set { SetValue(key, value); }
        }

        /// <summary>
        /// Shared by Save and Reload so file reads and writes don't overlap; SetValue and GetValue
        /// do not take it.
        /// </summary>
        private static readonly object IoLock = new object();

        /// <summary>
        /// Values set at run time or loaded from config.json; loaded ones are kept as the JToken
        /// objects from the parser. Any key absent here falls back to Defaults in GetValue.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        /// <summary>
        /// Public and assignable; each static entry point creates a new instance if it finds this
        /// null.
        /// </summary>
        public static Settings Instance = null;

        /// <summary>
        /// Runs once before the first use of Settings, after every static field initializer
        /// including Defaults. Reload here stores loaded entries with save set to false, so type
        /// initialization does not write config.json.
        /// </summary>
        static Settings()
        {
            if (Instance == null)
                Instance = new Settings();

            Reload();
        }

        /// <summary>
        /// Writes only the keys in _values, not Defaults, so keys never set or loaded stay out of
        /// config.json and keep following Defaults on read.
        /// </summary>
        public static void Save()
        {
            if (Instance == null)
                Instance = new Settings();

            lock (IoLock)
            {
                // Creates the conf folder first so the first save succeeds when it does not exist
                // yet.
                string directory = Path.GetDirectoryName(SettingsPath);
                if (directory != null) Directory.CreateDirectory(directory);
                try
                {
                    // The whole text is made first and config.json is written only once it is
                    // complete, so an exception while writing leaves the file as it was. The
                    // exception is only logged.
                    using (var sw = new StringWriter())
                    using (var jw = new JsonTextWriter(sw))
                    {
                        // start writing of config file to disk
                        jw.Formatting = Formatting.Indented;
                        jw.WriteStartObject();

                        foreach (string key in Instance._values.Keys)
                        {
                            jw.WritePropertyName(key);
                            // Every value is written as a JSON string, so true is saved as "True"
                            // and 3600 as "3600", and GetValue converts them back on read. Real CR
                            // and LF characters are dropped; a backslash is kept, so a stored path
                            // like C:\new is saved as it is.
                            jw.WriteValue(
                                Instance._values[key].ToString().Replace("\n", "").Replace("\r", ""));
                        }

                        // end config file
                        jw.WriteEndObject();
                        jw.Flush();
                        File.WriteAllText(SettingsPath, sw.ToString());
                    }
                }
                catch (Exception exception)
                {
                    // The caller of SetValue gets no signal that the file was not written, while
                    // _values already holds the new value.
                    UnityController.ExceptionToConsole(exception);
                }
            }
        }

        /// <summary>
        /// Entries of config.json are added to or replace those in _values only when config.json
        /// exists and settings.json parses with configActive true. Keys in _values that the file
        /// lacks keep their current values. Any failure in that first stage is swallowed by the
        /// empty catch.
        /// </summary>
        public static void Reload()
        {
            if (Instance == null)
                Instance = new Settings();

            lock (IoLock)
            {
                // With config.json missing, settings.json is not read either and nothing is
                // loaded; values then come from SetValue calls and Defaults.
                if (!File.Exists(SettingsPath))
                    return;
                // first check if config active.
                try
                {
                    string directory = Path.GetDirectoryName(@"C:\TELVEFEN\Unity\conf\settings.json");
                    if (directory != null)
                    {
                        using (var reader = new StreamReader(@"C:\TELVEFEN\Unity\conf\settings.json"))
                        using (var jsonReader = new JsonTextReader(reader))
                        {
                            var obj = new JsonSerializer().Deserialize(jsonReader);
                            // The parsed tree is turned back into text and reparsed as an object,
                            // so a settings.json whose root is not a JSON object throws here and
                            // loads nothing.
                            var root = JObject.Parse(obj.ToString());
                            if (root != null)
                            {
                                // A missing configActive key makes this cast throw, which the
                                // empty catch absorbs, leaving _values and LocalConfigActive
                                // unchanged.
                                var configActive = (bool) root["configActive"];
                                if (configActive)
                                {
                                    using (FileStream stream = File.Open(SettingsPath, FileMode.Open))
                                    using (var reader1 = new StreamReader(stream))
                                    using (var jsonReader1 = new JsonTextReader(reader1))
                                    {
                                        var settingsObj = (JObject)
                                            new JsonSerializer().Deserialize(jsonReader1);
                                        if (settingsObj != null)
                                            foreach (var property in settingsObj.Properties())
                                            {
                                                string name = property.Name;
                                                JToken value = property.Value;
                                                // Saving is turned off so loading does not call Save
                                                // once per entry, which would rewrite config.json
                                                // while it is still open here for reading.
                                                SetValue(name, value, false);
                                            }
                                    }

                                    // Set only after every entry has been stored; an exception
                                    // partway leaves earlier entries loaded and this flag
                                    // unchanged.
                                    LocalConfigActive = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    using (
                        FileStream stream = File.Open(SettingsPath, FileMode.Open))
                    using (var reader1 = new StreamReader(stream))
                    using (var jsonReader1 = new JsonTextReader(reader1))
                    {
                        var settingsObj = (JObject) new JsonSerializer().Deserialize(jsonReader1);
                    }
                }
                catch (Exception exception)
                {
                    UnityController.ExceptionToConsole(exception);
                }
            }
        }

        /// <summary>
        /// Add or replace, then by default rewrite the whole file, so a batch of property
        /// assignments writes config.json once per assignment. Callers that load many values pass
        /// save as false, as Reload does.
        /// </summary>
        public static void SetValue(string paramName, object value, bool save = true)
        {

            if (Instance == null)
                Instance = new Settings();

            if (Instance._values.ContainsKey(paramName))
                Instance._values[paramName] = value;
            else
                Instance._values.Add(paramName, value);

            if (save)
                Save();
        }

        /// <summary>
        /// Lookup order is _values, then Defaults, then default(T). For example, a stored JValue
        /// "45" for pingInterval reads as 45; without it Defaults gives 30; with neither, 0. An
        /// InvalidCastException is printed and default(T) returned, but other conversion errors
        /// such as FormatException for "abc" as int propagate to the caller.
        /// </summary>
        public static T GetValue<T>(string paramName)
        {

            if (Instance == null)
                Instance = new Settings();

            var value = default(T);
            try
            {
                if (typeof(T) == typeof(DateTime))
                {
                    // This branch reads _values only, so a key with no stored value throws
                    // KeyNotFoundException, which the catch below does not handle. Parsing uses
                    // the current culture, as does the ToString that Save writes with.
                    var sValue = Instance._values[paramName].ToString();
                    object date = DateTime.Parse(sValue);
                    return (T) date;
                }
                if (Instance._values.ContainsKey(paramName))
                    value = (T) Convert.ChangeType(Instance._values[paramName], typeof(T));
                else if (Defaults.ContainsKey(paramName))
                    value = (T) Convert.ChangeType(Defaults[paramName], typeof(T));
            }
            catch (InvalidCastException e)
            {
                Console.WriteLine(e.Message);
            }
            // A JArray request that found nothing, or whose conversion was caught as an invalid
            // cast, gets a new empty JArray instead of null.
            if (typeof(T) == typeof(JArray) && value == null)
            {
                var json = new JArray();
                return (T)((object)json);
            }
            return value;
        }

        /// <summary>
        /// Returns one JSON object with every known key as a string value: Defaults first, then
        /// overlaid by _values. For example, Defaults pingInterval 30 with a loaded "45" reports
        /// "45".
        /// </summary>
        public static string GetJSONSettingsList()
        {
            if (Instance == null)
                Instance = new Settings();

            try
            {
                // These three keys are forced to their Defaults value in _values, which server
                // updates keep current. GetValue sees the change too, though the file is not
                // written until the next Save.
                Instance._values["comPort"] = Settings.Defaults["comPort"];
                Instance._values["centralInterval"] = Settings.Defaults["centralInterval"];
                Instance._values["printSerialResponse"] = Settings.Defaults["printSerialResponse"];
            }
            catch (Exception)
            {

            }

            var json = new JObject();
            try
            {
                foreach (var param in Defaults.Keys)
                {
                    // Every value is reported as text, so 3600 becomes "3600" and false becomes
                    // "False".
                    json.Add(param, Defaults[param].ToString());
                }
                foreach (var param in Instance._values.Keys)
                {
                    JToken val;
                    if (json.TryGetValue(param, out val))
                        json[param] = Instance._values[param].ToString();
                    else
                        json.Add(param, Instance._values[param].ToString());
                }
            }
            catch (Exception e)
            {
                // On an error, whatever keys were added before it are still returned.
                Program.Controller.Log("Settings Error: " + e.Message, LOG_TYPE.Error);
            }
            // Removes the line breaks of indented output; breaks inside string values are already
            // escaped by JSON, so the values themselves are not altered.
            return json.ToString().Replace("\r", "").Replace("\n", "");
        }


        /**
         * Get Setting Variables From Web Server DB
         */
        public static string GetJSONSettingsDB()
        {

            // Returns the raw response, or an empty string on any failure, which makes the parse
            // in UpdateSettingsObject throw and return false. The unit ID is first looked up from
            // the server for Program.Controller.Unit.macFilter.mac.
            string res = "";
            try
            {
                var postVars = new NameValueCollection();
                postVars.Add("unitID", Convert.ToString(Unit.getUnitIDFromServer(Program.Controller.Unit.macFilter.mac)));
                Uri url = WebUtils.buildApiURL(Settings.unitInfoURL);
                res = WebUtils.postForResponse(url, postVars, false);
            }
            catch (Exception e)
            {
                Program.Controller.Log("Settings. Get Settings from DB Error: " + e.Message, LOG_TYPE.Error);
            }

            return res;
        }

        /// <summary>
        /// Cache filled by UpdateSettingsObject only while it is null, so a failed fetch is retried
        /// on the next update. GetGlobalValueForId reads only this cache.
        /// </summary>
        private static List<GlobalData> _globalData = null;

        /**
         * Global Settings Method
         */
        public static List<GlobalData> GetGlobalData()
        {
            try
            {
                // The success test is a plain substring check on the raw text; a body that
                // contains the word but is not a matching list throws in deserialization and ends
                // up returning null.
                string settingsJson = WebUtils.postForResponse(WebUtils.buildApiURL(Settings.globalData), null);
                if (settingsJson.Contains("success"))
                {
                    return JsonConvert.DeserializeObject<List<GlobalData>>(settingsJson);
                }
            }
            catch (Exception e)
            {
                Program.Controller.Log("Unable to get global settings. Exception: " + e.Message, LOG_TYPE.Error);
            }
            return null;
        }

        /// <summary>
        /// Returns the value of the first entry whose id matches exactly and whose active equals 1.
        /// An empty string means "not found", so an empty global value is treated as absent by
        /// every caller.
        /// </summary>
        public static string GetGlobalValueForId(string Id)
        {
            if (_globalData != null)
            {
                foreach (var settingData in _globalData)
                {
                    if (settingData.id == Id && settingData.active == 1)
                        return settingData.value;
                }
            }
            return "";
        }

        /// <summary>
        /// Returns true only when the response reports success and every step completes. Fields and
        /// Defaults change for keys the response carries; property keys also rewrite config.json
        /// through SetValue.
        /// </summary>
        public static bool UpdateSettingsObject()
        {
            try
            {
                if (_globalData == null)
                    _globalData = GetGlobalData();

                var jsonResponse = GetJSONSettingsDB();
                JObject response = JObject.Parse(jsonResponse);
                // A missing success key throws and returns false through the catch. A boolean true
                // prints as "True", which still matches because the comparison ignores case.
                if ((response["success"]).ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                {

                    JToken commandServerHost_json = response["commandServerHost"];
                    JToken commandServerPort_json = response["commandServerPort"];
                    JToken screenshotPostInterval_json = response["screenshotPostInterval"];
                    JToken infoPostInterval_json = response["infoPostInterval"];
                    JToken uptimeInterval_json = response["uptimeInterval"];
                    JToken uptimeOfflineDuration_json = response["uptimeOfflineDuration"];
                    JToken rgbTimer_json = response["rgbTimer"];
                    JToken centraStageForceInstall_json = response["centraStageForceInstall"];
                    JToken comPort_json = response["comPort"];
                    JToken centralInterval_json = response["centralInterval"];
                    JToken printSerialResponse_json = response["printSerialResponse"];
                    JToken enabledPlugins_json = response["enabledPlugins"];

                    JToken customScreenshot_json = response["customScreenshot"];
                    JToken customScreenshot_background_rgb_json = response["customScreenshot_background_rgb"];
                    JToken customScreenshot_text_json = response["customScreenshot_text"];
                    JToken customScreenshot_text_colour_json = response["customScreenshot_text_colour"];
                    JToken customScreenshot_text_size_json = response["customScreenshot_text_size"];
                    JToken customScreenshotImage_upload_json = response["customScreenshotImage_upload"];

                    JToken webServerRoot_json = response["webServerRoot"];
                    JToken webServerAPI_json = response["webServerAPI"];

                    JToken useBroadSignExternalID_json = response["useBroadSignExternalID"];

                    // Each key is applied only when the response contains it; an absent key leaves
                    // the current value and Defaults entry as they are.
                    if (commandServerHost_json != null)
                    {
                        commandServerHost = commandServerHost_json.ToString();
                        Defaults["commandServerHost"] = commandServerHost_json.ToString();
                    }
                    if (commandServerPort_json != null)
                    {
                        commandServerPort = Convert.ToInt32(commandServerPort_json.ToString());
                        Defaults["commandServerPort"] = Convert.ToInt32(commandServerPort_json.ToString());
                    }
                    if (screenshotPostInterval_json != null)
                    {
                        screenshotPostInterval = Convert.ToInt32(screenshotPostInterval_json.ToString());
                        Defaults["screenshotPostInterval"] = Convert.ToInt32(screenshotPostInterval_json.ToString());
                    }
                    if (infoPostInterval_json != null)
                    {
                        infoPostInterval = Convert.ToInt32(infoPostInterval_json.ToString());
                        Defaults["infoPostInterval"] = Convert.ToInt32(infoPostInterval_json.ToString());
                    }
                    if (uptimeInterval_json != null)
                    {
                        uptimeInterval = Convert.ToInt32(uptimeInterval_json.ToString());
                        Defaults["uptimeInterval"] = Convert.ToInt32(uptimeInterval_json.ToString());

                        // A global value overrides the unit's uptimeInterval, but it is only
                        // checked when the unit response includes that key. For example, unit 2
                        // with global "5" gives 5. UpdateGlobalSettings does not handle this key.
                        var uptimeIntervalJson = GetGlobalValueForId("uptimeInterval");
                        if (uptimeIntervalJson != "")
                        {
                            uptimeInterval = Convert.ToInt32(uptimeIntervalJson);
                            Defaults["uptimeInterval"] = Convert.ToInt32(uptimeIntervalJson);
                        }
                    }
                    if (uptimeOfflineDuration_json != null)
                    {
                        uptimeOfflineDuration = Convert.ToInt32(uptimeOfflineDuration_json.ToString());
                        Defaults["uptimeOfflineDuration"] = Convert.ToInt32(uptimeOfflineDuration_json.ToString());
                    }
                    if (rgbTimer_json != null)
                    {
                        rgbTimer = Convert.ToInt32(rgbTimer_json.ToString());
                        Defaults["rgbTimer"] = Convert.ToInt32(rgbTimer_json.ToString());
                    }
                    if (centraStageForceInstall_json != null)
                    {
                        centraStageForceInstall = Convert.ToInt32(centraStageForceInstall_json.ToString());
                        Defaults["centraStageForceInstall"] = Convert.ToInt32(centraStageForceInstall_json.ToString());
                    }
                    if (comPort_json != null)
                    {
                        comPort = Convert.ToInt32(comPort_json.ToString());
                        Defaults["comPort"] = Convert.ToInt32(comPort_json.ToString());
                    }
                    if (centralInterval_json != null)
                    {
                        centralInterval = Convert.ToInt32(centralInterval_json.ToString());
                        Defaults["centralInterval"] = Convert.ToInt32(centralInterval_json.ToString());
                    }
                    if (printSerialResponse_json != null)
                    {
                        printSerialResponse = Convert.ToBoolean(printSerialResponse_json.ToString());
                        Defaults["printSerialResponse"] = Convert.ToBoolean(printSerialResponse_json.ToString());
                    }

                    // Plugins listed by the server that are not yet enabled are added; plugins
                    // already enabled stay, even if the server omits them. A failure here is
                    // logged and the remaining keys still apply.
                    if (enabledPlugins_json != null)
                    {
                        try
                        {
                            string jsonString = enabledPlugins_json.ToString();
                            JArray plugins = JArray.Parse(jsonString);
                            for (int i = 0; i < plugins.Count; i++)
                            {
                                var jToken = plugins[i];
                                Program.Controller.Log("Plugin (DB): " + jToken.ToString(), LOG_TYPE.Debug);
                                if(!enabledPlugins.Contains(jToken.ToString()))
                                    enabledPlugins.AddAndSet(jToken.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            Program.Controller.Log("Unable to Load Plugins via Config! ERR: " + e.Message, LOG_TYPE.Error);
                        }
                    }

                    if (customScreenshot_json != null)
                    {
                        customScreenshot = Convert.ToBoolean(customScreenshot_json.ToString());
                        Defaults["customScreenshot"] = Convert.ToBoolean(customScreenshot_json.ToString());
                    }
                    if (customScreenshot_background_rgb_json != null)
                    {
                        customScreenshot_background_rgb = customScreenshot_background_rgb_json.ToString();
                        Defaults["customScreenshot_background_rgb"] = customScreenshot_background_rgb_json.ToString();
                    }
                    if (customScreenshot_text_json != null)
                    {
                        customScreenshot_text = customScreenshot_text_json.ToString();
                        Defaults["customScreenshot_text"] = customScreenshot_text_json.ToString();
                    }
                    if (customScreenshot_text_colour_json != null)
                    {
                        customScreenshot_text_colour = customScreenshot_text_colour_json.ToString();
                        Defaults["customScreenshot_text_colour"] = customScreenshot_text_colour_json.ToString();
                    }
                    if (customScreenshot_text_size_json != null)
                    {
                        customScreenshot_text_size = Convert.ToInt32(customScreenshot_text_size_json.ToString());
                        Defaults["customScreenshot_text_size"] = Convert.ToInt32(customScreenshot_text_size_json.ToString());
                    }
                    if (customScreenshotImage_upload_json != null)
                    {
                        // The token is passed directly; JValue implements IConvertible, so a JSON
                        // boolean converts. Defaults then takes the value read back through the
                        // property.
                        customScreenshotImage_upload = Convert.ToBoolean(customScreenshotImage_upload_json);
                        Defaults["customScreenshotImage_upload"] = customScreenshotImage_upload;
                    }

                    if (useBroadSignExternalID_json != null)
                    {
                        useBroadSignExternalID = Convert.ToBoolean(useBroadSignExternalID_json);
                        Defaults["useBroadSignExternalID"] = useBroadSignExternalID;
                        // Called only when the response carries useBroadSignExternalID, after the
                        // new value is stored.
                        Program.Controller.Unit.ChangePCNameIfBroadSignNameIsInactive();
                    }

                    // Runs after the unit values, so global values override them for the keys it
                    // handles.
                    UpdateGlobalSettings();
                }
                else
                {
                    return false;
                }
                // Once all updates are in, reloads config.json into _values when settings.json has
                // configActive true.
                Reload();
            }
            catch (Exception e)
            {
                // A failure midway leaves the keys already applied in place and skips
                // UpdateGlobalSettings and Reload.
                Program.Controller.Log("Error parsing DB config data: " + e.Message, LOG_TYPE.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads only the cached _globalData; while that is null every lookup gives an empty string
        /// and nothing changes.
        /// </summary>
        public static void UpdateGlobalSettings()
        {
            // Any conversion failure stops the remaining keys, and is logged; the keys before it
            // stay changed.
            try
            {
                var commandServerHost_json = GetGlobalValueForId("commandServerHost");
                var commandServerPort_json = GetGlobalValueForId("commandServerPort");
                var screenshotPostInterval_json = GetGlobalValueForId("screenshotPostInterval");
                var infoPostInterval_json = GetGlobalValueForId("infoPostInterval");
                var uptimeOfflineDuration_json = GetGlobalValueForId("uptimeOfflineDuration");
                var rgbTimer_json = GetGlobalValueForId("rgbTimer");
                var centraStageForceInstall_json = GetGlobalValueForId("centraStageForceInstall");
                var webServerRoot_json = GetGlobalValueForId("webServerRoot");
                var webServerAPI_json = GetGlobalValueForId("webServerAPI");
                var feedCheckInterval_json = GetGlobalValueForId("feedCheckInterval");

                if (commandServerHost_json != "")
                {
                    commandServerHost = commandServerHost_json;
                    Defaults["commandServerHost"] = commandServerHost_json;
                }
                if (commandServerPort_json != "")
                {
                    commandServerPort = Convert.ToInt32(commandServerPort_json);
                    Defaults["commandServerPort"] = Convert.ToInt32(commandServerPort_json);
                }
                if (screenshotPostInterval_json != "")
                {
                    screenshotPostInterval = Convert.ToInt32(screenshotPostInterval_json);
                    Defaults["screenshotPostInterval"] = Convert.ToInt32(screenshotPostInterval_json);
                }
                if (infoPostInterval_json != "")
                {
                    infoPostInterval = Convert.ToInt32(infoPostInterval_json);
                    Defaults["infoPostInterval"] = Convert.ToInt32(infoPostInterval_json);
                }
                if (uptimeOfflineDuration_json != "")
                {
                    uptimeOfflineDuration = Convert.ToInt32(uptimeOfflineDuration_json);
                    Defaults["uptimeOfflineDuration"] = Convert.ToInt32(uptimeOfflineDuration_json);
                }
                if (rgbTimer_json != "")
                {
                    rgbTimer = Convert.ToInt32(rgbTimer_json);
                    Defaults["rgbTimer"] = Convert.ToInt32(rgbTimer_json);
                }
                if (centraStageForceInstall_json != "")
                {
                    centraStageForceInstall = Convert.ToInt32(centraStageForceInstall_json);
                    Defaults["centraStageForceInstall"] = Convert.ToInt32(centraStageForceInstall_json);
                }
                if (webServerRoot_json != "")
                {
                    //testing new if correct. Testing /api/info_new.php as all 'unit software compatible' locations of API will have this file and it returns a small amount of 
                    //data that does not affect DB resources or performance.
                    var newWebServerRoot = webServerRoot_json.ToString();
                    if(webServerAPI_json != "")
                        newWebServerRoot += webServerAPI_json.ToString();
                    else
                        newWebServerRoot += webServerAPI.ToString();

                    // With root R and API "standalone/sharp/", the test URL is R followed by
                    // "standalone/sharp/api/info_new.php".
                    var newFullWebPath = newWebServerRoot + Settings.apiPath + Settings.infonewurl;

                    Program.Controller.Log("Changing WebServerRoot Path to: " + newWebServerRoot, LOG_TYPE.Warning);
                    Program.Controller.Log("WebServer Path used to test if valid: " + newFullWebPath, LOG_TYPE.Warning);

                    bool isNewPathValid = WebUtils.DoesFileExistsOnServer(newFullWebPath);
                    Program.Controller.Log("Settings. Is New Server Path Valid: " + isNewPathValid, LOG_TYPE.Warning);

                    // If the test fails, root and API both stay as they were. If it passes without
                    // a global API path, only the root is replaced, keeping the API path the test
                    // already used.
                    if (isNewPathValid)
                    {
                        Program.Controller.Log("Web Server Root Path changed to: " + newWebServerRoot, LOG_TYPE.Success);
                        // webServerRoot is a stored property, so this assignment also rewrites
                        // config.json.
                        webServerRoot = webServerRoot_json.ToString();
                        Defaults["webServerRoot"] = webServerRoot_json.ToString();
                        //if webServerAPI is empty after settings update. The default will be used. Or the current path determined from standalone
                        if (webServerAPI_json != "")
                        {
                            webServerAPI = webServerAPI_json.ToString();
                            Defaults["webServerAPI"] = webServerAPI_json.ToString();
                        }
                    }
                }
                if (feedCheckInterval_json != "")
                {
                    feedCheckInterval = Convert.ToInt32(feedCheckInterval_json);
                    Defaults["feedCheckInterval"] = Convert.ToInt32(feedCheckInterval_json);
                }
            }
            catch(Exception e)
            {
                Program.Controller.Log("Unable to apply the global settings. ERR: " + e.Message, LOG_TYPE.Error);
            }
        }

        /// <summary>
        /// Changes the field and its Defaults entry only; nothing is written to config.json.
        /// </summary>
        public static void ResetOptionalSettings()
        {
            centraStageForceInstall = 0;
            Defaults["centraStageForceInstall"] = 0;
        }

        /// <summary>
        /// Steps run in order: flag cleared, ConfigSettings saved, then the command keyword
        /// registered for Command_PostInfo executed. An exception is logged and the steps after it
        /// are skipped.
        /// </summary>
        public static void UpdateSettingsWithCurrentVariables()
        {
            try
            {
                UpdateSettingsWithDBData = false;
                ConfigSettings.Save();
                Program.Controller.ExecuteCommand(Program.Controller.CommandManager.GetCommandKeyword(typeof(Command_PostInfo)));
            }
            catch (Exception e)
            {
                Program.Controller.Log("Unable to Update Settings With Current Variables. ERR: " + e.Message, LOG_TYPE.Error);
            }
        }
    }
}
