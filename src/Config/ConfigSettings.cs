/*
 * Loads and stores the program's settings as JSON in a fixed settings file, and merges plugin
 * names from a second file. Update picks the source. When the local config flag is set, or the
 * database refresh fails, values come from the file through UpdateFromSettingsFile. Otherwise the
 * refreshed values are written out by Save. UpdateFromSettingsFile copies each key into both a
 * live Settings field and the Defaults dictionary, and Save writes only Defaults, so values read
 * from the file survive the next save. IsConfigFileActive sets the local config flag that Update
 * checks, and GetValueFromConfigFile reads single keys on demand.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Unity.Config
{
    internal class ConfigSettings
    {   
        /// <summary>
        /// Absolute Windows path. Every read here and the Save write use this one file, and Save
        /// creates its directory when it is absent.
        /// </summary>
        public const string SettingsPath = @"C:\TELVEFEN\Unity\conf\settings.json";
        /// <summary>
        /// Read only by UpdatePluginsFromPath; nothing in this class writes to it.
        /// </summary>
        public const string EnabledPluginsPath = @"C:\TELVEFEN\Unity\conf\enabled_plugins.json";

        /// <summary>
        /// Taken only by Save, so two concurrent saves write one after the other. The read methods
        /// open the file without taking it.
        /// </summary>
        private static readonly object IoLock = new object();

        /// <summary>
        /// Refreshes settings from the database or the settings file and persists them. Any
        /// exception that escapes the steps below is swallowed by the outer catch without logging,
        /// so callers see no failure.
        /// </summary>
        public static void Update()
        {
            try
            {
                // Local mode skips the database, the start log entry and any save.
                // Settings.LocalConfigActive is set by IsConfigFileActive when the file has
                // configActive true.
                if (Settings.LocalConfigActive)
                {
                    UpdateFromSettingsFile();
                    return;
                }

                // Logged only on the database path, never in local mode.
                Program.Controller.Log("ConfigSettings. Update()");

                // First run with no file: the current Defaults are written to create it. Nothing
                // is fetched or read back in this call.
                if (!File.Exists(SettingsPath))
                {
                    ConfigSettings.Save();
               }
                else
                {

                    // A true result is taken as success, and the refreshed values are then saved
                    // over the file.
                    var configResponse = Settings.UpdateSettingsObject();

                    if(configResponse == true)
                    {
                        // Save writes the whole Defaults dictionary, replacing the previous file
                        // contents.
                        ConfigSettings.Save();
                    }
                    else
                    {
                        try
                        {
                           // Database fallback: the file written by an earlier save supplies the
                           // values instead.
                           Program.Controller.Log("Unable to get values from DB", Unity_Common_Lib.LOG_TYPE.ERROR);

                           // UpdateFromSettingsFile catches and logs its own read errors, so an
                           // exception reaching this catch comes from the logging calls rather
                           // than from parsing the file.
                           UpdateFromSettingsFile();
                        }
                        catch(Exception e)
                        {
                            Program.Controller.Log("Config Settings Update Error: " + e.Message, Unity_Common_Lib.LOG_TYPE.ERROR);
                        }

                    }



                
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads each known key from settings.json and, for every key present, sets both the live
        /// Settings field and the matching Defaults entry, so that a later Save writes the same
        /// value back. Keys that are absent leave both untouched. A key whose value cannot be cast
        /// to the expected bool, int or string throws, which ends the whole read at that point,
        /// skips the plugin file as well, and is logged by the outer catch.
        /// </summary>
        public static void UpdateFromSettingsFile()
        {
           
                // A missing or locked settings file throws when the reader opens. That ends in the
                // logged catch at the bottom of this method.
                string path = Path.GetDirectoryName(SettingsPath);

                try
                {
                   if (path != null)
                    {
                        using (StreamReader stream = new StreamReader(SettingsPath))
                        using (JsonTextReader reader = new JsonTextReader(stream))
                        {
                            JsonSerializer serializer = new JsonSerializer();
                            // Deserialize yields null for an empty file, so the ToString call
                            // throws. A top-level value that is not a JSON object makes
                            // JObject.Parse throw. Both end in the catch below.
                            Object values = serializer.Deserialize(reader);
                            JObject data = JObject.Parse(values.ToString());

                            if (data != null)
                            {
                                // This is a presence test only. A key written as JSON null still
                                // passes it, because the indexer returns a null-typed token rather
                                // than C# null. Such a value throws on the bool and int casts and
                                // gives a null string on the string casts.
                                if (data["printSerialResponse"] != null)
                                {
                                    Settings.printSerialResponse = (Boolean)data["printSerialResponse"];
                                    // Mirroring into Defaults is what lets Save keep this value; a
                                    // value set only on the Settings field would not be written on
                                    // the next save.
                                    Settings.Defaults["printSerialResponse"] = Settings.printSerialResponse;
                                }


                                if (data["hideTaskbarForScreenshot"] != null)
                                {
                                    Settings.hideTaskbarForScreenshot = (Boolean)data["hideTaskbarForScreenshot"];
                                    Settings.Defaults["hideTaskbarForScreenshot"] = Settings.hideTaskbarForScreenshot;
                                }


                                if (data["stealthStart"] != null)
                                {
                                    Settings.stealthStart = (Boolean)data["stealthStart"];
                                    Settings.Defaults["stealthStart"] = Settings.stealthStart;
                                }


                                if (data["useSerial"] != null)
                                {
                                    Settings.useSerial = (Boolean)data["useSerial"];
                                    Settings.Defaults["useSerial"] = Settings.useSerial;
                                }

                                if (data["log"] != null)
                                {
                                    Settings.log = (Boolean)data["log"];
                                    Settings.Defaults["log"] = Settings.log;
                                }


                                if (data["customScreenshot"] != null)
                                {
                                    Settings.customScreenshot = (Boolean)data["customScreenshot"];
                                    Settings.Defaults["customScreenshot"] = Settings.customScreenshot;
                                }


                                if (data["alertsInterval"] != null)
                                {
                                    // Example: 30 in the file sets alertsInterval to 30 and
                                    // Defaults["alertsInterval"] to a boxed int 30, which Save
                                    // writes back as the number 30.
                                    Settings.alertsInterval = (int)data["alertsInterval"];
                                    Settings.Defaults["alertsInterval"] = Settings.alertsInterval;
                                }


                                if (data["pingInterval"] != null)
                                {
                                    Settings.pingInterval = (int)data["pingInterval"];
                                    Settings.Defaults["pingInterval"] = Settings.pingInterval;
                                }


                                if (data["infoPostInterval"] != null)
                                {
                                    Settings.infoPostInterval = (int)data["infoPostInterval"];
                                    Settings.Defaults["infoPostInterval"] = Settings.infoPostInterval;
                                }


                                if (data["comPort"] != null)
                                {
                                    // No range check is applied here, so 0 or a negative value is
                                    // stored exactly as given.
                                    Settings.comPort = (int)data["comPort"];
                                    Settings.Defaults["comPort"] = Settings.comPort;
                                }

                                if (data["colourThreshold"] != null)
                                {
                                    Settings.colourThreshold = (int)data["colourThreshold"];
                                    Settings.Defaults["colourThreshold"] = Settings.colourThreshold;
                                }


                                if (data["shotAttempts"] != null)
                                {
                                    Settings.shotAttempts = (int)data["shotAttempts"];
                                    Settings.Defaults["shotAttempts"] = Settings.shotAttempts;
                                }


                                if (data["feedCheckInterval"] != null)
                                {
                                    Settings.feedCheckInterval = (int)data["feedCheckInterval"];
                                    Settings.Defaults["feedCheckInterval"] = Settings.feedCheckInterval;
                                }


                                if (data["jobsURL"] != null)
                                {
                                    // String casts also accept numeric or boolean JSON values as
                                    // their text, so 8080 becomes "8080". An object or array value
                                    // throws.
                                    Settings.jobsURL = (String)data["jobsURL"];
                                    Settings.Defaults["jobsURL"] = Settings.jobsURL;
                                }


                                if (data["unitInfoURL"] != null)
                                {
                                    Settings.unitInfoURL = (String)data["unitInfoURL"];
                                    Settings.Defaults["unitInfoURL"] = Settings.unitInfoURL;
                                }


                                if (data["infoPostURL"] != null)
                                {
                                    Settings.infoPostURL = (String)data["infoPostURL"];
                                    Settings.Defaults["infoPostURL"] = Settings.infoPostURL;
                                }


                                if (data["timeSyncURL"] != null)
                                {
                                    Settings.timeSyncURL = (String)data["timeSyncURL"];
                                    Settings.Defaults["timeSyncURL"] = Settings.timeSyncURL;
                                }


                                if (data["whatsmyipURL"] != null)
                                {
                                    Settings.whatsmyipURL = (String)data["whatsmyipURL"];
                                    Settings.Defaults["whatsmyipURL"] = Settings.whatsmyipURL;
                                }


                                if (data["systemOwner"] != null)
                                {
                                    Settings.systemOwner = (String)data["systemOwner"];
                                    Settings.Defaults["systemOwner"] = Settings.systemOwner;
                                }


                                if (data["saveErrorURL"] != null)
                                {
                                    Settings.saveErrorURL = (String)data["saveErrorURL"];
                                    Settings.Defaults["saveErrorURL"] = Settings.saveErrorURL;
                                }


                                // Read under the key that Save writes it as.
                                if (data["uptimePostURL"] != null)
                                {
                                    Settings.uptimePostURL = (String)data["uptimePostURL"];
                                    Settings.Defaults["uptimePostURL"] = Settings.uptimePostURL;
                                }


                                if (data["alertsPostURL"] != null)
                                {
                                    Settings.alertsPostURL = (String)data["alertsPostURL"];
                                    Settings.Defaults["alertsPostURL"] = Settings.alertsPostURL;
                                }

                                if (data["screenshotPostURL"] != null)
                                {
                                    Settings.screenshotPostURL = (String)data["screenshotPostURL"];
                                    Settings.Defaults["screenshotPostURL"] = Settings.screenshotPostURL;
                                }

                                if (data["databaseURL"] != null)
                                {
                                    Settings.databaseURL = (String)data["databaseURL"];
                                    Settings.Defaults["databaseURL"] = Settings.databaseURL;
                                }

                                if (data["helpUrl"] != null)
                                {
                                    Settings.helpUrl = (String)data["helpUrl"];
                                    Settings.Defaults["helpUrl"] = Settings.helpUrl;
                                }

                                if (data["webServerRoot"] != null)
                                {
                                    Settings.webServerRoot = (String)data["webServerRoot"];
                                    Settings.Defaults["webServerRoot"] = Settings.webServerRoot;
                                }

                                if (data["webServerAPI"] != null)
                                {
                                    Settings.webServerAPI = (String)data["webServerAPI"];
                                    Settings.Defaults["webServerAPI"] = Settings.webServerAPI;
                                }

                                if (data["webServerRoot2"] != null)
                                {
                                    Settings.webServerRoot2 = (String)data["webServerRoot2"];
                                    Settings.Defaults["webServerRoot2"] = Settings.webServerRoot2;
                                }

                                if (data["webServerAPI2"] != null)
                                {
                                    Settings.webServerAPI2 = (String)data["webServerAPI2"];
                                    Settings.Defaults["webServerAPI2"] = Settings.webServerAPI2;
                                }

                                if (data["internetCheckURL"] != null)
                                {
                                    Settings.internetCheckURL = (String)data["internetCheckURL"];
                                    Settings.Defaults["internetCheckURL"] = Settings.internetCheckURL;
                                }

                                if (data["pluginPath"] != null)
                                {
                                    // Only the path string is stored here. The plugin names
                                    // themselves come from the enabledPlugins key and the second
                                    // file.
                                    Settings.pluginPath = (String)data["pluginPath"];
                                    Settings.Defaults["pluginPath"] = Settings.pluginPath;
                                }

                                if (data["feedURL"] != null)
                                {
                                    Settings.feedURL = (String)data["feedURL"];
                                    Settings.Defaults["feedURL"] = Settings.feedURL;
                                }


                                if (data["mac"] != null)
                                {
                                    Settings.mac = (String)data["mac"];
                                    Settings.Defaults["mac"] = Settings.mac;
                                }

                                if (data["activeMAC"] != null)
                                {
                                    // This value is stored on the controller's unit MAC filter
                                    // rather than on Settings, so Program.Controller.Unit must
                                    // exist when the file is read. If it does not, the access
                                    // throws and every key after this one is skipped.
                                    Program.Controller.Unit.macFilter.activeMAC = (String)data["activeMAC"];
                                    Settings.Defaults["activeMAC"] = Program.Controller.Unit.macFilter.activeMAC;
                                }

                                if (data["scheduleLastRuns"] != null)
                                {
                                    Settings.scheduleLastRuns = (String)data["scheduleLastRuns"];
                                    Settings.Defaults["scheduleLastRuns"] = Settings.scheduleLastRuns;
                                }


                                if (data["scheduleURL"] != null)
                                {
                                    Settings.scheduleURL = (String)data["scheduleURL"];
                                    Settings.Defaults["scheduleURL"] = Settings.scheduleURL;
                                }


                                if (data["alertThresholds"] != null)
                                {
                                    Settings.alertThresholds = (String)data["alertThresholds"];
                                    Settings.Defaults["alertThresholds"] = Settings.alertThresholds;
                                }


                                // Unlike the other keys, the plugin list is only added to
                                // Settings.enabledPlugins and is never mirrored into Defaults, so
                                // Save does not write it.
                                if (data["enabledPlugins"] != null)
                                {
                                    // This has its own catch so that a bad plugin list is logged
                                    // and the keys after it are still read.
                                    try
                                    {
                                        // The value must be a JSON string that itself holds array
                                        // text, such as ["A","B"]. A real JSON array here makes
                                        // the string cast throw into the catch below.
                                        String arrayJSON = (String)data["enabledPlugins"];
                                        JArray arr = JArray.Parse(arrayJSON);

                                        for (int j = 0; j < arr.Count; j++)
                                        {
                                            // For a string element, ToString gives the bare text,
                                            // so element "A" is logged, compared and stored as A
                                            // without quotes.
                                            JToken pluginJSON = arr[j];
                                            Program.Controller.Log("Plugin (Config): " + pluginJSON.ToString());

                                            // Names already present are skipped, so reading the
                                            // same file twice adds nothing. Names are only added
                                            // here and never removed.
                                            if (!Settings.enabledPlugins.Contains(pluginJSON.ToString()))
                                            {
                                                // AddAndSet also reassigns Settings.enabledPlugins
                                                // to the collection it was called on.
                                                Settings.enabledPlugins.AddAndSet(pluginJSON.ToString());
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Program.Controller.Log("Unable to Load Plugins via Config! ERR: " + e.Message, Unity_Common_Lib.LOG_TYPE.ERROR);
                                    }
                                } 

                                if (data["commandServerHost"] != null)
                                {
                                    Settings.commandServerHost = (String)data["commandServerHost"];
                                    Settings.Defaults["commandServerHost"] = Settings.commandServerHost;
                                }

                                if (data["commandServerPort"] != null)
                                {
                                    Settings.commandServerPort = (int)data["commandServerPort"];
                                    Settings.Defaults["commandServerPort"] = Settings.commandServerPort;
                                }

                                if (data["screenshotPostInterval"] != null)
                                {
                                    Settings.screenshotPostInterval = (int)data["screenshotPostInterval"];
                                    Settings.Defaults["screenshotPostInterval"] = Settings.screenshotPostInterval;
                                }

                                if (data["uptimeInterval"] != null)
                                {
                                    Settings.uptimeInterval = (int)data["uptimeInterval"];
                                    Settings.Defaults["uptimeInterval"] = Settings.uptimeInterval;
                                }

                                if (data["uptimeOfflineDuration"] != null)
                                {
                                    Settings.uptimeOfflineDuration = (int)data["uptimeOfflineDuration"];
                                    Settings.Defaults["uptimeOfflineDuration"] = Settings.uptimeOfflineDuration;
                                }


                                if (data["apiPath"] != null)
                                {
                                    Settings.apiPath = (String)data["apiPath"];
                                    Settings.Defaults["apiPath"] = Settings.apiPath;
                                }

                                if (data["componentsPath"] != null)
                                {
                                    Settings.componentsPath = (String)data["componentsPath"];
                                    Settings.Defaults["componentsPath"] = Settings.componentsPath; 
                                }

                                if (data["rgbTimer"] != null)
                                {
                                    Settings.rgbTimer = (int)data["rgbTimer"];
                                    Settings.Defaults["rgbTimer"] = Settings.rgbTimer;
                                }

                                if (data["unitRegistrationInterval"] != null)
                                {
                                    Settings.unitRegistrationInterval = (int)data["unitRegistrationInterval"];
                                    Settings.Defaults["unitRegistrationInterval"] = Settings.unitRegistrationInterval;
                                }


                            // Same pattern as the other int keys: the value is written to the live
                            // field first, then mirrored into Defaults.
                            if (data["centralInterval"] != null)
                            {
                                Settings.centralInterval = (int)data["centralInterval"];
                                Settings.Defaults["centralInterval"] = Settings.centralInterval;
                            }

                            if (data["jobInterval"] != null)
                            {
                                Settings.jobInterval = (int)data["jobInterval"];
                                Settings.Defaults["jobInterval"] = Settings.jobInterval;
                            }

                            if (data["customScreenshot_background_rgb"] != null)
                                {
                                    Settings.customScreenshot_background_rgb = (String)data["customScreenshot_background_rgb"];
                                    Settings.Defaults["customScreenshot_background_rgb"] = Settings.customScreenshot_background_rgb;
                                }

                                if (data["customScreenshot_text"] != null)
                                {
                                    Settings.customScreenshot_text = (String)data["customScreenshot_text"];
                                    Settings.Defaults["customScreenshot_text"] = Settings.customScreenshot_text;
                                }

                                if (data["customScreenshot_text_colour"] != null)
                                {
                                    Settings.customScreenshot_text_colour = (String)data["customScreenshot_text_colour"];
                                    Settings.Defaults["customScreenshot_text_colour"] = Settings.customScreenshot_text_colour;
                                }

                                if (data["customScreenshot_text_size"] != null)
                                {
                                    Settings.customScreenshot_text_size = (int)data["customScreenshot_text_size"];
                                    Settings.Defaults["customScreenshot_text_size"] = Settings.customScreenshot_text_size;
                                }


                                if (data["customScreenshotImage_upload"] != null)
                                {
                                    Settings.customScreenshotImage_upload = (Boolean)data["customScreenshotImage_upload"];
                                    Settings.Defaults["customScreenshotImage_upload"] = Settings.customScreenshotImage_upload;
                                }

                                if (data["useBroadSignExternalID"] != null)
                                {
                                    Settings.useBroadSignExternalID = (Boolean)data["useBroadSignExternalID"];
                                    Settings.Defaults["useBroadSignExternalID"] = Settings.useBroadSignExternalID;

                                    // Runs on every read where the key exists, whatever its value,
                                    // and only after the new flag has been stored.
                                    Program.Controller.Unit.ChangePCNameIfBroadSignNameIsInactive();
                                }
                            }
                        }
                    }

                    // Reached only when the settings read did not throw. Plugin names from the
                    // second file are merged into the same list, after any names from the settings
                    // key.
                    UpdatePluginsFromPath();
                }
                catch (Exception e)
                {
                    // Read failures are logged and swallowed. Fields set before the failing key
                    // keep their new values, so a partial read is possible.
                    Program.Controller.Log("Unable to read the settings file. ERR: " + e.Message, Unity_Common_Lib.LOG_TYPE.ERROR);
                }
            
        }

        /// <summary>
        /// Writes every Defaults entry as one indented JSON object, in the dictionary's enumeration
        /// order. Values held only in Settings fields, such as the plugin list, are not written.
        /// </summary>
        public static void Save()
        {
            lock (IoLock)
            {
                string path = Path.GetDirectoryName(SettingsPath);
                try
                {

                    if (path != null)
                    {
                        // Creates the conf directory on the first save; the call does nothing when
                        // the directory already exists.
                        Directory.CreateDirectory(path);
                    }

                    // FileMode.Create truncates any existing file, so the output holds only the
                    // entries written below.
                    using (FileStream stream = File.Open(SettingsPath, FileMode.Create))
                    using (StreamWriter writer = new StreamWriter(stream))
                    using (JsonTextWriter jsonWriter = new JsonTextWriter(writer))
                    {
                        jsonWriter.Formatting = Formatting.Indented;
                        jsonWriter.WriteStartObject();

                        foreach (String key in Settings.Defaults.Keys)
                        {
                            jsonWriter.WritePropertyName(key);
                            // WriteValue takes the boxed object, so bools, ints and strings keep
                            // their JSON types, and a null entry is written as JSON null.
                            jsonWriter.WriteValue(Settings.Defaults[key]);
                        }

                        jsonWriter.WriteEndObject();
                        jsonWriter.Flush();
                    }

                }
                catch (Exception e)
                {
                    // Errors are reported to the console and not rethrown, so callers such as
                    // Update cannot tell that a save failed.
                    UnityController.ExceptionToConsole(e);
                }
            }
        }

        /// <summary>
        /// Merges plugin names from the enabled plugins file into Settings.enabledPlugins. It uses
        /// the same format as the settings key: a string holding array text. A missing or malformed
        /// file is ignored without logging.
        /// </summary>
        public static void UpdatePluginsFromPath()
        {
            try
            {
                string path = Path.GetDirectoryName(EnabledPluginsPath);

                if (path != null)
                {
                    using (StreamReader stream = new StreamReader(EnabledPluginsPath))
                    using (JsonTextReader reader = new JsonTextReader(stream))
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        // Same empty-file and non-object behaviour as the settings read, but here
                        // those errors are dropped silently by the outer catch.
                        Object values = serializer.Deserialize(reader);
                        JObject data = JObject.Parse(values.ToString());

                        // A file without the enabledPlugins key adds nothing and is not an error.
                        if (data != null && data["enabledPlugins"] != null)
                        {
                            // The inner catch logs a value that is not a string or not array text.
                            // The outer catch silently covers file and parse errors.
                            try
                            {
                                String arrayJSON = (String)data["enabledPlugins"];
                                JArray arr = JArray.Parse(arrayJSON);

                                for (int j = 0; j < arr.Count; j++)
                                {
                                    JToken pluginJSON = arr[j];
                                    Program.Controller.Log("Plugin (Enabled Plugins File): " + pluginJSON.ToString());

                                    // Duplicate names, including ones already added from the
                                    // settings file, are skipped.
                                    if (!Settings.enabledPlugins.Contains(pluginJSON.ToString()))
                                    {
                                        Settings.enabledPlugins.AddAndSet(pluginJSON.ToString());
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Program.Controller.Log("Unable to Load Plugins via Plugins-Path! ERR: " + e.Message, Unity_Common_Lib.LOG_TYPE.ERROR);
                            }
                           
                        }


                    }
                }
            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// Reports whether the settings file asks for local configuration. When it does, it sets
        /// Settings.LocalConfigActive so that Update reads only the file. It never clears the flag,
        /// so a false result leaves an earlier true in place.
        /// </summary>
        public static bool IsConfigFileActive()
        {
            try
            {
                string path = Path.GetDirectoryName(SettingsPath);

                if (path != null)
                {
                    // A missing file throws here, so having no file gives false.
                    using (StreamReader stream = new StreamReader(SettingsPath))
                    using (JsonTextReader reader = new JsonTextReader(stream))
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        Object values = serializer.Deserialize(reader);
                        JObject data = JObject.Parse(values.ToString());

                        // A missing configActive key, or a JSON null value for it, makes the bool
                        // cast throw. The empty catch turns that into false, the same result as a
                        // missing or unreadable file.
                        if (data != null)
                        {
                            //see if configActive is true
                            bool configActive = (bool)data["configActive"];

                            if (configActive == true)
                            {
                                Settings.LocalConfigActive = true;

                                return true;

                            }
                            
                        }
                    }

                }
            }
            catch (Exception)
            {
            }

            // Reached when configActive is false and after every caught error.
            return false;
        }

        /// <summary>
        /// Reads the file fresh on each call and returns the raw token for key, leaving the
        /// conversion to the caller. A missing key, a missing file and a parse error all give null
        /// and cannot be told apart. A key holding JSON null gives a null-typed token, not null.
        /// </summary>
        public static JToken GetValueFromConfigFile(String key)
        {

           try
            {
                string path = Path.GetDirectoryName(SettingsPath);

                if (path != null)
                {
                    using (StreamReader stream = new StreamReader(SettingsPath))
                    using (JsonTextReader reader = new JsonTextReader(stream))
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        Object values = serializer.Deserialize(reader);
                        JObject data = JObject.Parse(values.ToString());

                        if (data != null)
                        {
                            return data[key];

                        }
                    }

                }
            }
            catch (Exception)
            {
            }
            
            return null;
        }

        public void config_interval(object param)
        {
        }

    }
}
