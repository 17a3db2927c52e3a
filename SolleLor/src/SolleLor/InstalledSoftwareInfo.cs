using System;
using System.Linq;
using Microsoft.Win32;

namespace SolleLor
{
    /// <summary>
    /// Reads an installed program from the Windows uninstall entries by its display name.
    /// </summary>
    public class InstalledSoftwareInfo
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        public InstalledSoftwareInfo(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }

        /// <summary>
        /// The program to start: the executable its uninstall entry shows as its icon, else its install folder;
        /// null when the program is not installed.
        /// </summary>
        public string InstallationPath
        {
            get
            {
                var icon = FindEntryValue("DisplayIcon")?.Split(',')[0].Trim().Trim('"');
                return icon != null && icon.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? icon : FindEntryValue("InstallLocation");
            }
        }

        /// <summary>
        /// The installed version, or null when the program is not installed.
        /// </summary>
        public Version GetInstalledVersion() =>
            Version.TryParse(FindEntryValue("DisplayVersion"), out var version) ? version : null;

        private string FindEntryValue(string valueName)
        {
            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var uninstall = root.OpenSubKey(UninstallKey))
                {
                    if (uninstall == null)
                    {
                        continue;
                    }

                    foreach (var name in uninstall.GetSubKeyNames())
                    {
                        using (var entry = uninstall.OpenSubKey(name))
                        {
                            if (string.Equals(entry?.GetValue("DisplayName") as string, DisplayName, StringComparison.OrdinalIgnoreCase))
                            {
                                return entry.GetValue(valueName) as string;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
