using System;
using System.IO;
using System.Linq;

namespace SolleLor.Devices
{
    /// <summary>
    /// Reads which version of a driver package the Windows driver store holds, from the DriverVer line of
    /// the package's INF in each of its FileRepository folders ("{inf name}_{arch}_{hash}").
    /// </summary>
    public class InstalledDriverInfo
    {
        public InstalledDriverInfo(string infName, string driverStorePath = null)
        {
            InfName = infName;
            DriverStorePath = driverStorePath ??
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "DriverStore", "FileRepository");
        }

        public string InfName { get; }

        public string DriverStorePath { get; }

        /// <summary>
        /// The highest version of the package in the store, or null when the store has none.
        /// </summary>
        public Version GetInstalledVersion()
        {
            if (string.IsNullOrEmpty(InfName) || !Directory.Exists(DriverStorePath))
            {
                return null;
            }

            return Directory.GetDirectories(DriverStorePath, InfName + "_*")
                .Select(folder => Path.Combine(folder, InfName))
                .Where(File.Exists)
                .Select(ReadDriverVer)
                .Where(version => version != null)
                .DefaultIfEmpty()
                .Max();
        }

        /// <summary>
        /// Reads "DriverVer = mm/dd/yyyy,w.x.y.z" from an INF.
        /// </summary>
        private static Version ReadDriverVer(string infPath)
        {
            foreach (var line in File.ReadLines(infPath))
            {
                var text = line.Split(';')[0];
                var equals = text.IndexOf('=');
                if (equals < 0 || !text.Substring(0, equals).Trim().Equals("DriverVer", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var parts = text.Substring(equals + 1).Split(',');
                return parts.Length > 1 && Version.TryParse(parts[1].Trim(), out var version) ? version : null;
            }

            return null;
        }
    }
}
