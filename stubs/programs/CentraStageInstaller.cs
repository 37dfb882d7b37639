// Stands in for the CentraStage agent's installer (centrastage.exe), served by the web API
// stand-in under centrastage/<location group>/: it records the agent as installed the way an
// installer does, with an Uninstall entry in the registry (Mono's registry here), which
// CentraStage.IsCentralStageInstalled looks for. Like the real ones, each location group has an
// installer of its own: setup-programs.sh compiles one per group with the group as Site.
using System;
using Microsoft.Win32;

partial class CentraStageInstaller
{
    const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\CentraStage";

    static int Main(string[] args)
    {
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallKey))
        {
            key.SetValue("DisplayName", "CentraStage");
            key.SetValue("DisplayVersion", "4.4.0.0");
            key.SetValue("Publisher", "CentraStage");
            key.SetValue("InstallDate", DateTime.Now.ToString("yyyyMMdd"));
            key.SetValue("Comments", "Site: " + Site);
        }
        Console.WriteLine("CentraStage installed for site " + Site);
        return 0;
    }
}
