using System;
using System.Diagnostics;

namespace Unity
{
    static class MinMaxWindow
    {
        /// <summary>
        /// Minimises the main window of every process with this name (no ".exe"), or restores it
        /// when it is already minimised, so two calls put it back as it was.
        /// </summary>
        public static void ToggleMinimized(string processName)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                IntPtr handle = process.MainWindowHandle;
                if (handle != IntPtr.Zero)
                {
                    NativeMethods.ShowWindow(handle, NativeMethods.IsIconic(handle) ? NativeMethods.SW_RESTORE : NativeMethods.SW_MINIMIZE);
                }
            }
        }
    }
}
