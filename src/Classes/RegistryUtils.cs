using System;
using Microsoft.Win32;
using Unity_Common_Lib;

namespace Unity.Classes
{
    /// <summary>
    /// Values under HKEY_LOCAL_MACHINE; every key is a path below it, e.g. @"SOFTWARE\Vendor\App".
    /// </summary>
    public class RegistryUtils
    {
        public enum REG_TYPE
        {
            REG_TYPE_SZ,
            REG_TYPE_DWORD
        }

        /// <summary>
        /// The value as a string (REG_TYPE_SZ) or an int (REG_TYPE_DWORD); null when the key or
        /// value is missing. The name "" reads the key's default value.
        /// </summary>
        public object Read(string key, string name, REG_TYPE type)
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key))
                {
                    object value = regKey == null ? null : regKey.GetValue(name);
                    if (value == null)
                        return null;
                    if (type == REG_TYPE.REG_TYPE_DWORD)
                        return Convert.ToInt32(value);
                    return Convert.ToString(value);
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("RegistryUtils. Unable to read " + key + ": " + ex.Message, LOG_TYPE.ERROR);
            }
            return null;
        }

        /// <summary>
        /// Creates the key when needed and stores an int as a DWORD, anything else as a string.
        /// </summary>
        public bool Write(string key, object value, string name)
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(key))
                {
                    regKey.SetValue(name, value, value is int ? RegistryValueKind.DWord : RegistryValueKind.String);
                }
                return true;
            }
            catch (Exception ex)
            {
                Program.Controller.Log("RegistryUtils. Unable to write " + key + ": " + ex.Message, LOG_TYPE.ERROR);
            }
            return false;
        }

        /// <summary>
        /// Deletes the key with everything under it; false when it does not exist.
        /// </summary>
        public bool DeleteKey(string key)
        {
            try
            {
                Registry.LocalMachine.DeleteSubKeyTree(key);
                return true;
            }
            catch (Exception ex)
            {
                Program.Controller.Log("RegistryUtils. Unable to delete " + key + ": " + ex.Message, LOG_TYPE.ERROR);
            }
            return false;
        }

        /// <summary>
        /// The string value, "" when the key or value is missing.
        /// </summary>
        public static string ReadSZ(string name, string path)
        {
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(path.TrimEnd('\\')))
            {
                return regKey == null ? "" : Convert.ToString(regKey.GetValue(name, ""));
            }
        }
    }
}
