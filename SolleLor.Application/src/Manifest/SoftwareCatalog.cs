using System.Linq;
using Torlafen.Common.Logging;
using SolleLor.Application.WPF;

namespace SolleLor.Manifest
{
    /// <summary>
    /// The software titles the manifest offers, one entry per title for the chosen priority.
    /// </summary>
    public class SoftwareCatalog
    {
        public SoftwareCatalog(InstallerManifest manifest, VersionPriority priority, ITrace trace)
        {
            Manifest = manifest;
            Priority = priority;
            Trace = trace;
        }

        public InstallerManifest Manifest { get; }
        public VersionPriority Priority { get; }
        private ITrace Trace { get; }

        /// <summary>
        /// Null when the manifest offers nothing for the title.
        /// </summary>
        public SoftwareInformation FromTitle(SoftwareTitle title)
        {
            var entry = InstallerManifest.Choose(Manifest.Document.Software.Where(s => s.Title == title), Priority, s => s.Priority, s => s.Version);
            if (entry == null)
            {
                Trace.Info($"The installer manifest offers no {title}. [Priority: {Priority}]");
                return null;
            }

            return new SoftwareInformation(title, entry.Version, new InstalledSoftwareInfo(entry.DisplayName), entry.RequiredFor);
        }
    }
}
