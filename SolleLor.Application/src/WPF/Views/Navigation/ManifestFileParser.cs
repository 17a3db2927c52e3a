using Torlafen.WEB;
using SolleLor.Manifest;
using System.IO;

namespace SolleLor.Application.WPF.Views.Navigation
{
    public class ManifestFileParser : IParseManifestFile
    {
        public InstallerManifest ParseManifest(FilePackage file)
        {
            // The FilePackage is cast to its path string. It is opened for reading only, and the
            // stream is closed when the method returns, after the manifest has been read.
            using var stream = File.Open((string)file, FileMode.Open, FileAccess.Read, FileShare.Read);
            return InstallerManifest.FromStream(stream);
        }
    }
}
