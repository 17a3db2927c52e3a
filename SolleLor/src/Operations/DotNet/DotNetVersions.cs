/*
 * Answers whether a given .NET Framework version is installed by reading the local machine
 * registry, and maps the same short version strings (such as "472") to Version objects. Version
 * 3.5 is judged by the Install flag and the Version value under the v3.5 setup key. Every 4.x
 * string is judged by comparing the Release number under v4\Full with a per-version minimum. A
 * string the tables do not list throws InvalidOperationException.
 */
using System;
using Microsoft.Win32;

namespace Operations.DotNet
{
    public static class DotNetVersions
    {
        public static bool CheckVersion35()
        {
            // Example: a Version value of "3.5.21022.8" equals this minimum and passes, while
            // "3.5" parses with an undefined build, which compares lower, so it fails.
            var minVersion = new Version(3, 5, 21022, 8);
            using (var ndpKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\NET Framework Setup\NDP\v3.5"))
            {
                if (ndpKey == null)
                {
                    // This is not installed
                    return false;
                }

                var versionValue = (string)ndpKey.GetValue("Version");
                var installValue = (int)ndpKey.GetValue("Install");
                
                // .NET Version 3.5 SP1 is installed if the 'Install' registry key is set to 1
                if (installValue != 1)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(versionValue))
                {
                    return false;
                }
                
                //Just in case we're missing the version value or it's incomplete check the value
                if(!Version.TryParse(versionValue, out var currentVersion))
                {
                    return false;
                }

                return currentVersion >= minVersion;
            }
        }

        public static bool CheckVersion45X(int minRelease)
        {
            using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                if (ndpKey == null)
                {
                    // This is either not installed or an issue occurred while reading the value
                    return false;
                }

                // A missing Release value yields null and returns false; e.g. with minRelease
                // 528040, a Release of 533320 passes.
                int? releaseNum = (int?)ndpKey.GetValue("Release");
                if(!releaseNum.HasValue)
                {
                    return false;
                }

                return releaseNum.Value >= minRelease;
            }
        }

        public static bool IsVersionInstalled(string versionString)
        {
            // Each 4.x string maps to the smallest Release value accepted for it, and these
            // minimums rise in table order, so a later 4.x install also satisfies every earlier
            // string.
            return versionString switch
            {
                "35" => CheckVersion35(),
                "45" => CheckVersion45X(378389),
                "451" => CheckVersion45X(378675),
                "452" => CheckVersion45X(379893),
                "46" => CheckVersion45X(393295),
                "461" => CheckVersion45X(394254),
                "462" => CheckVersion45X(394802),
                "47" => CheckVersion45X(460798),
                "471" => CheckVersion45X(461308),
                "472" => CheckVersion45X(461808),
                "48" => CheckVersion45X(528040),
                "481" => CheckVersion45X(533320),
                _ => throw new InvalidOperationException()
            };
        }

        public static Version ParseVersion(string versionString)
        {
            // The digits become version parts, e.g. "472" becomes 4.7.2 and "48" becomes 4.8.
            return versionString switch
            {
                "35" => new Version(3, 5),
                "45" => new Version(4, 5),
                "472" => new Version(4, 7, 2),
                "48" => new Version(4, 8),
                "481" => new Version(4, 8, 1),
                _ => throw new InvalidOperationException()
            };
        }
    }
}
