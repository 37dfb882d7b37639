using Microsoft.Win32;

namespace Unity.Classes
{
    static class GlobalDeclaration
    {
        /// <summary>
        /// True when an Uninstall entry's DisplayName contains name, ignoring case, in either
        /// registry view.
        /// </summary>
        public static bool IsApplicationInstalled(string name)
        {
            return Common.GetValueInstalledProgramFromRegistry(RegistryView.Registry32, name, "DisplayName") != ""
                || Common.GetValueInstalledProgramFromRegistry(RegistryView.Registry64, name, "DisplayName") != "";
        }
    }
}
