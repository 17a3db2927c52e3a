using System;
using Operations.DotNet;

namespace SolleLor
{
    /// <summary>
    /// A .NET Framework runtime that the manifest says software titles need. VersionString is the suffix of
    /// its installer's name, NetFx{VersionString}.exe ("472").
    /// </summary>
    public class DotNetDependency
    {
        public DotNetDependency(string versionString, Version version)
        {
            VersionString = versionString;
            Version = version;
        }

        public string VersionString { get; }
        public Version Version { get; }
    }

    /// <summary>
    /// A .NET Framework runtime to install; it counts as installed when the registry shows that release or a
    /// later one.
    /// </summary>
    public class DotNetInformation : IInstallationInfo
    {
        public DotNetInformation(DotNetDependency dependency)
        {
            VersionString = dependency.VersionString;
            Version = dependency.Version;
            ShouldInstall = GetInstalledVersion() == null;
        }

        public string VersionString { get; }
        public Version Version { get; }
        public bool ShouldInstall { get; set; }

        public Version GetInstalledVersion() => DotNetVersions.IsVersionInstalled(VersionString) ? Version : null;

        /// <summary>
        /// The software that needs the runtime does not run without it.
        /// </summary>
        public bool IsComponentRequired(PrinterModel model) => true;
    }
}
