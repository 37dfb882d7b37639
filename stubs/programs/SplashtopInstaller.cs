// Stands in for the Splashtop Streamer installer (SplashtopStreamer.exe), served by the web API
// stand-in at the address splashtop.php gives. Without arguments it installs: stops a running
// SRServer, writes SRServer.exe (the idle program, carried as a resource) and a copy of itself as
// uninstall.exe into InstallDir, adds the Uninstall entry to the registry (Mono's registry here)
// and starts SRServer. With /uninstall it stops SRServer and removes the files and the entry.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

class SplashtopInstaller
{
    const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Splashtop Streamer";
    const string InstallDir = "/opt/splashtop/";
    const string ServerName = "SRServer";

    [DllImport("libc")]
    static extern int chmod(string path, int mode);

    static void StopServer()
    {
        // Not waited for: a killed server that is no child of ours stays a zombie until reaped.
        foreach (Process p in Process.GetProcessesByName(ServerName))
        {
            p.Kill();
        }
    }

    static int Main(string[] args)
    {
        StopServer();
        if (args.Length > 0 && args[0] == "/uninstall")
        {
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
            if (Directory.Exists(InstallDir)) Directory.Delete(InstallDir, true);
            Console.WriteLine("Splashtop Streamer uninstalled");
            return 0;
        }

        Directory.CreateDirectory(InstallDir);
        string server = InstallDir + ServerName + ".exe";
        // Unlinked first, so a server still ending does not keep the file busy.
        File.Delete(server);
        using (Stream res = Assembly.GetExecutingAssembly().GetManifestResourceStream(ServerName))
        using (FileStream file = File.Create(server))
        {
            res.CopyTo(file);
        }
        chmod(server, Convert.ToInt32("755", 8));
        File.Copy(Assembly.GetExecutingAssembly().Location, InstallDir + "uninstall.exe", true);

        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallKey))
        {
            key.SetValue("DisplayName", "Splashtop Streamer");
            key.SetValue("DisplayVersion", "3.5.0.0");
            key.SetValue("Publisher", "Splashtop Inc.");
            key.SetValue("InstallLocation", InstallDir);
            key.SetValue("UninstallString", InstallDir + "uninstall.exe /uninstall");
        }

        Process.Start(new ProcessStartInfo(server) { UseShellExecute = false });
        Console.WriteLine("Splashtop Streamer installed in " + InstallDir);
        return 0;
    }
}
