/*
 * Reads the installed Flash plugin and ActiveX versions from the registry as strings. Each lookup
 * tries the WOW6432Node key first and falls back to the plain SOFTWARE key when that value is null
 * or empty. Any exception is logged and turned into an empty string.
 */
using System;
using Microsoft.Win32;
using Unity.Classes;
using Unity_Common_Lib;

namespace Unity.Extension
{
    class Flash
    {
        public static string GetFlashVersion()
        {
            try
            {
                string flashVersion = RegistryUtils.ReadSZ("CurrentVersion", @"SOFTWARE\WOW6432Node\Macromedia\FlashPlayer\");
                if (string.IsNullOrEmpty(flashVersion)) { flashVersion = RegistryUtils.ReadSZ("CurrentVersion", @"SOFTWARE\Macromedia\FlashPlayer\"); }
                // Normalises comma separators to dots, so "1,2,3" becomes "1.2.3".
                flashVersion = flashVersion.Replace(',', '.');
                return flashVersion;
            }
            catch (Exception e)
            {
                Program.Controller.Log("Unable to get Flash Version. ERR: " + e.Message, LOG_TYPE.ERROR);
            }
            return "";
        }
        public static string GetFlashActiveXVersion()
        {
            try {
                // Reads "Version" rather than "CurrentVersion" and, unlike the plugin version,
                // returns the string without replacing commas.
                string flashVersionX = RegistryUtils.ReadSZ("Version", @"SOFTWARE\WOW6432Node\Macromedia\FlashPlayerActiveX\");
                if (string.IsNullOrEmpty(flashVersionX)) { flashVersionX = RegistryUtils.ReadSZ("Version", @"SOFTWARE\Macromedia\FlashPlayerActiveX\"); }
                return flashVersionX;
            }
            catch (Exception e)
            {
                Program.Controller.Log("Unable to get Flash Active X Version. ERR: " + e.Message, LOG_TYPE.ERROR);
            }
            return "";
        }
    }
}
