/*
 * Tracks the BroadSign player name and version for this unit. A timer created in the constructor
 * runs broadSignNameCheck at once and then again after each interval of broadsignInterval seconds.
 * When the name read from BroadSign's player id file differs from the stored one, the unit's
 * BroadSign and PC names are updated, the PostInfo command is run and the main form is refreshed.
 * getBroadSignName looks for the file under a fixed set of install folders, cleans its first line
 * into a file-name-safe id and returns the empty string whenever it cannot. GetBroadSignVersion
 * reads the installed version from the registry entry named by BROADSIGN_APP_NAME.
 */
using System;
using Unity.Classes;
using Unity.Config;
using Unity_Common_Lib;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Unity.Extension
{
    class BroadSign
    {
        /// <summary>
        /// Display name that GetBroadSignVersion looks up among the installed programs in the
        /// registry.
        /// </summary>
        public static string BROADSIGN_APP_NAME = "BroadSign Player";

        // Timer to run broadsign check
        private System.Threading.Timer _timer;

        public BroadSign()
        {
            try
            {
                Program.Controller.Log("BroadSign Name: " + Program.Controller.Unit.BroadSignName, LOG_TYPE.INFO);
                // A due time of 0 runs the first check on a thread-pool thread right away; an
                // exception here is logged and leaves _timer null, so no checks run.
                _timer = new Timer(update, null, 0, Settings.broadsignInterval * 1000);
            }
            catch (Exception e)
            {
                Program.Controller.Log("BroadSign.cs Constructor Exception: " + e.Message, LOG_TYPE.ERROR);
            }
        }

        public void Dispose()
        {
            try
            {
                // Null when the constructor failed to make the timer.
                if(_timer != null)
                {
                    _timer.Dispose();
                }
            }
            catch(Exception e)
            {
                Program.Controller.Log("BroadSign.cs Unable to Dispose resources : " + e.Message, LOG_TYPE.ERROR);
            }
        }

        private void update(object param)
        {
            try
            {
                broadSignNameCheck();
                // Re-arms the timer as one-shot after each check, so later runs start one interval
                // after the previous check ends rather than on a fixed beat.
                _timer.Change(Settings.broadsignInterval * 1000, -1); // To stop rogue ticking
            }
            catch(Exception e)
            {
                Program.Controller.Log("BroadSign.cs Interval Exception: " + e.Message, LOG_TYPE.ERROR);
            }
        }

        // Returns Name string.Empty if unable to read BroadSignName
        public static string getBroadSignName()
        {
            try
            {
                string broadsignNameFile = "share/bsp/display_unit_external_id.txt";
                string rootPath = string.Empty;

                // On Windows the first existing folder from the list below wins; on Linux only one
                // fixed install folder is checked.
                if (!Program.Linux)
                {
                    string[] searChLocations = {
                    @"C:\Documents and Settings\All Users\Application Data\BroadSign\bsp\",
                    @"C:\Documents and Settings\" + Environment.UserName + @"\Application Data\BroadSign\bsp\",
                    @"C:\ProgramData\BroadSign\bsp\",
                    @"C:\Users\" + Environment.UserName + @"\AppData\Roaming\BroadSign\bsp\",
                };

                    foreach (string path in searChLocations)
                    {
                        if (System.IO.Directory.Exists(path))
                        {
                            rootPath = path;
                            break;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(broadsignNameFile))
                    {
                        // The relative path is switched to backslashes so it joins the Windows
                        // folder paths.
                        broadsignNameFile = broadsignNameFile.Replace('/', '\\');
                    }
                }
                else
                {
                    rootPath = @"/opt/broadsign/suite/bsp/";
                    if (!System.IO.Directory.Exists(rootPath))
                        rootPath = string.Empty;
                }

                // No install folder was found: the FileNotFoundException is caught below and
                // turned into an empty name.
                if (string.IsNullOrWhiteSpace(rootPath) || string.IsNullOrWhiteSpace(broadsignNameFile))
                {
                    throw new FileNotFoundException("BroadSign does not appear to be installed");
                }

                broadsignNameFile = rootPath + broadsignNameFile;

                if (System.IO.File.Exists(broadsignNameFile))
                {
                    string[] fileLines = File.ReadAllLines(broadsignNameFile);

                    // Only the first line is used; an empty file makes this index throw, and the
                    // general catch turns that into an empty name.
                    string playerId = fileLines[0];
                    playerId = playerId.Trim();
                    // Example: "  Store 12 Lobby\r" is trimmed to "Store 12 Lobby" and becomes
                    // "Store_12_Lobby"; any CR or LF left after the trim becomes a null char,
                    // which CleanFileName then strips.
                    playerId = playerId.Replace(' ', '_');
                    playerId = playerId.Replace('\n', '\0');
                    playerId = playerId.Replace('\r', '\0');

                    playerId = CleanFileName(playerId);

                    // An id under two characters is rejected and, through the general catch, ends
                    // as an empty name.
                    if (playerId.Length < 2)
                    {
                        throw new InvalidDataException("BroadSign Player ID is not a valid unit name, reverting to PC name");
                    }

                    Program.Controller.Log("Using BroadSign Player Name \"" + playerId + "\" as Unit name", LOG_TYPE.INFO);
                    return playerId;
                }
                Program.Controller.Log("Using PC Name as Unit name", LOG_TYPE.INFO);
                // Thrown only to reach the catch that returns the empty string.
                throw new FileNotFoundException("BroadSign player ID file doesn't exist");
            }
            catch (FileNotFoundException fe)
            {
                Console.WriteLine(fe.Message);
                return string.Empty;
            }
            catch (Exception e)
            {
                UnityController.ExceptionToConsole(e);
                return string.Empty;
            }
        }

        public static string GetBroadSignVersion()
        {
            try
            {
                // Tries the 32-bit registry view first, then the 64-bit one when that gives an
                // empty string; any exception gives the empty string.
                string version = Common.GetValueInstalledProgramFromRegistry(Microsoft.Win32.RegistryView.Registry32, BroadSign.BROADSIGN_APP_NAME, "DisplayVersion");

                if (version == "")
                {
                    version = Common.GetValueInstalledProgramFromRegistry(Microsoft.Win32.RegistryView.Registry64, BroadSign.BROADSIGN_APP_NAME, "DisplayVersion");
                }

                Program.Controller.Log("BroadSign Version: " + version, LOG_TYPE.INFO);
                return version;
            }
            catch (Exception e)
            {
                Program.Controller.Log("Unable to get BroadSign Version. ERR: " + e.Message, Unity_Common_Lib.LOG_TYPE.ERROR);
            }

            return "";
        }

        /// <summary>
        /// Strips every character the platform forbids in file names from the given string, one
        /// character at a time.
        /// </summary>
        private static string CleanFileName(string fileName) => Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c.ToString(), string.Empty));

        private void broadSignNameCheck()
        {
            try
            {
                // Each tick reads the file again; the names are compared with plain string
                // equality, so a change of case alone also counts.
                string broadsignName = Program.Controller.Unit.BroadSignName;
                string newBroadsignName = BroadSign.getBroadSignName();

                // An empty new name also counts as a change: losing the player file gives the unit
                // the PC name back.
                if (broadsignName != newBroadsignName)
                {
                    // Broadsign Name has been changed
                    Program.Controller.Unit.BroadSignName = newBroadsignName;
                    // If there has been a change update the postInfo
                    // Update broadsign name & update name change also.
                    Program.Controller.Unit.PCName = newBroadsignName != string.Empty ? newBroadsignName : Environment.MachineName;
                    // The PostInfo command's keyword is looked up by its type, and the command is
                    // then run through the controller's normal command execution.
                    Program.Controller.ExecuteCommand(Program.Controller.CommandManager.GetCommandKeyword(typeof(Commands.Command_PostInfo)));

                    // Update MF
                    Program.Controller.MainForm.UpdateUnitInfo();
                }
            }
            catch(Exception e)
            {
                Program.Controller.Log("broadSignNameCheck() Exception: " + e.Message, LOG_TYPE.ERROR);
            }
        }
    }
}
