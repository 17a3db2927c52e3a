using System;
using System.Collections.Generic;
using SolleLor.Application.WPF;

namespace SolleLor.Manifest.Remote
{
    /// <summary>
    /// The manifest file as the file store serves it: JSON with a list of printer drivers, software titles
    /// and .NET runtimes. Models, titles and priorities are written as member names, versions as "1.2.3.4".
    /// A model or title may have one entry per priority.
    /// </summary>
    public class ManifestDocument
    {
        public List<PrinterEntry> Printers { get; set; } = new List<PrinterEntry>();
        public List<SoftwareEntry> Software { get; set; } = new List<SoftwareEntry>();
        public List<DotNetEntry> DotNet { get; set; } = new List<DotNetEntry>();
    }

    public class PrinterEntry
    {
        public PrinterModel Model { get; set; }
        public VersionPriority Priority { get; set; }
        public Version Version { get; set; }

        /// <summary>
        /// The hardware ID of the printer whose installed driver is replaced.
        /// </summary>
        public string HardwareID { get; set; }

        /// <summary>
        /// The file name of the driver package's INF, as the driver store knows it.
        /// </summary>
        public string InfName { get; set; }
    }

    public class SoftwareEntry
    {
        public SoftwareTitle Title { get; set; }
        public VersionPriority Priority { get; set; }
        public Version Version { get; set; }

        /// <summary>
        /// The name Windows lists the installed program under.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The models for which the title is required; for any other it is optional.
        /// </summary>
        public List<PrinterModel> RequiredFor { get; set; } = new List<PrinterModel>();
    }

    public class DotNetEntry
    {
        /// <summary>
        /// The suffix of the runtime's installer, NetFx{VersionString}.exe.
        /// </summary>
        public string VersionString { get; set; }

        public Version Version { get; set; }

        /// <summary>
        /// The titles that need this runtime.
        /// </summary>
        public List<SoftwareTitle> RequiredBy { get; set; } = new List<SoftwareTitle>();
    }
}
