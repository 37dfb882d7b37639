// Stands in for UnityBootstrap.exe, the updater that Command_UpdateCheck starts from
// Program.RootPath + "bin" with "mode=update wait=<pid>": it waits for that process to end
// (the program exits to be updated) and records both steps in bootstrap.log in its working folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

class UnityBootstrap
{
    static void Log(string line)
    {
        File.AppendAllText("bootstrap.log", DateTime.Now.ToString("s") + " " + line + Environment.NewLine);
    }

    static int Main(string[] args)
    {
        Dictionary<string, string> options = new Dictionary<string, string>();
        foreach (string arg in args)
        {
            int eq = arg.IndexOf('=');
            if (eq > 0) options[arg.Substring(0, eq)] = arg.Substring(eq + 1);
        }
        string mode, wait;
        options.TryGetValue("mode", out mode);
        options.TryGetValue("wait", out wait);
        Log("started: mode=" + mode + " wait=" + wait);
        if (mode != "update")
        {
            Log("unknown mode");
            return 1;
        }
        int pid;
        if (int.TryParse(wait, out pid))
        {
            try
            {
                Process.GetProcessById(pid).WaitForExit();
            }
            catch (ArgumentException)
            {
                // Already gone.
            }
            Log("process " + pid + " exited");
        }
        Log("update: nothing newer to install");
        return 0;
    }
}
