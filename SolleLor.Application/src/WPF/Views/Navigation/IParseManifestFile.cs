/*
 * Turns a file package into an installer manifest in one call.
 */
using SolleLor.Manifest;
using Torlafen.WEB;

namespace SolleLor.Application.WPF.Views.Navigation
{
    public interface IParseManifestFile
    {
        InstallerManifest ParseManifest(FilePackage file);
    }
}
