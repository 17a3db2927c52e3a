using System.Management;

namespace SolleLor.Win32Objects
{
    internal static class WmiScope
    {
        /// <summary>
        /// The local root\cimv2 namespace, with the privileges (e.g. loading drivers) enabled.
        /// </summary>
        internal static ManagementScope Create() =>
            new ManagementScope(@"\\.\root\cimv2", new ConnectionOptions { EnablePrivileges = true });
    }
}
