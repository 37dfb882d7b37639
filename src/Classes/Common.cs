using System;
using System.IO;
using Microsoft.Win32;

namespace Unity.Classes
{
    static class Common
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Overwrites the file with data, creating its folder first. Errors go to the caller.
        /// </summary>
        public static void SaveDataToFile(string data, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, data);
        }

        /// <summary>
        /// e.g. "20240305093015123". It holds no underscore, as WebUtils cuts names at the last one.
        /// </summary>
        public static string GetTimestamp(DateTime dateTime)
        {
            return dateTime.ToString("yyyyMMddHHmmssfff");
        }

        /// <summary>
        /// valueName of the first Uninstall entry whose DisplayName contains displayName, ignoring
        /// case; "" when there is none.
        /// </summary>
        public static string GetValueInstalledProgramFromRegistry(RegistryView view, string displayName, string valueName)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            using (RegistryKey uninstall = baseKey.OpenSubKey(UninstallKey))
            {
                if (uninstall == null)
                    return "";

                foreach (string entryName in uninstall.GetSubKeyNames())
                {
                    using (RegistryKey entry = uninstall.OpenSubKey(entryName))
                    {
                        string name = entry == null ? null : entry.GetValue("DisplayName") as string;
                        if (name != null && name.IndexOf(displayName, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            return Convert.ToString(entry.GetValue(valueName, ""));
                        }
                    }
                }
            }
            return "";
        }
    }
}
