/*
 * Builds an offline installer in a target folder in a fixed order. It copies the manifest into the
 * store folder, reads that copy, copies every package chosen from it, then copies this program's
 * folder and writes the configuration last. Any failed copy or thrown exception is logged and ends
 * the run with false, so a folder that holds the configuration had every step succeed. GetPackages
 * resolves all packages before the first one is copied.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torlafen.Common.Logging;
using Torlafen.WEB;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Manifest;

namespace SolleLor.Application.WPF.OfflineMode
{
    /// <summary>
    /// Makes a folder that installs the chosen models without reaching the file store: a copy of this
    /// program, a store folder with the manifest and every package those models take (their drivers and the
    /// supplemental models' drivers, their software titles and the .NET runtimes those need, as the priority
    /// chooses them), and the configuration that points the copy at that folder.
    /// </summary>
    public class OfflineInstallerCreator
    {
        /// <summary>
        /// Used both as the store folder under the target and as the relative path saved in the
        /// configuration. CopyProgram also skips a folder of this name, so a copy made from an
        /// offline installer leaves its old store behind.
        /// </summary>
        public const string StoreFolderName = "OfflineFiles";

        public OfflineInstallerCreator(ImmutableArray<PrinterModel> models, string targetFilepath, IFileStoreLocations sourceLocations,
            FileStoreTransferMode sourceTransferMode, VersionPriority priority)
        {
            Models = models;
            TargetFilepath = targetFilepath;
            SourceLocations = sourceLocations;
            SourceTransferMode = sourceTransferMode;
            Priority = priority;
        }

        public ImmutableArray<PrinterModel> Models { get; }
        public string TargetFilepath { get; }
        public IFileStoreLocations SourceLocations { get; }
        public FileStoreTransferMode SourceTransferMode { get; }
        public VersionPriority Priority { get; }
        private ITrace Trace { get; } = TracerST.Instance;

        /// <summary>
        /// False, after logging why, when the manifest or a package could not be copied.
        /// </summary>
        public async Task<bool> CreateOfflineInstallerAsync()
        {
            Trace.Info($"Creating offline installer. [Target: {TargetFilepath}] [Models: {string.Join(", ", Models)}]");
            try
            {
                var source = new FileStore(SourceLocations, Trace, SourceTransferMode);
                var storeFolder = Path.Combine(TargetFilepath, StoreFolderName);
                // The packages are chosen from the copied manifest, so they match the manifest
                // that the offline copy will read.
                var manifestCopy = await source.GetManifestFileObject().CopyToStoreAsync(storeFolder);
                if (!manifestCopy.Result)
                {
                    Trace.Warning($"Offline installer not created: the manifest could not be copied. [Error: {manifestCopy.Error}]");
                    return false;
                }

                InstallerManifest manifest;
                using (var stream = File.OpenRead(manifestCopy.DestinationPath))
                {
                    // A manifest that cannot be read throws InvalidDataException here, which the
                    // catch below turns into false.
                    manifest = InstallerManifest.FromStream(stream);
                }

                // Stops at the first failed copy, and packages already copied stay in the store
                // folder.
                foreach (var package in GetPackages(source, manifest))
                {
                    var copy = await package.CopyToStoreAsync(storeFolder);
                    if (!copy.Result)
                    {
                        Trace.Warning($"Offline installer not created: a package could not be copied. [Package: {package}] [Error: {copy.Error}]");
                        return false;
                    }
                }

                CopyProgram(Path.GetDirectoryName(typeof(OfflineInstallerCreator).Assembly.Location));
                new OfflineInstallerConfiguration(StoreFolderName).Save(TargetFilepath);
                Trace.Info("Offline installer created.");
                return true;
            }
            catch (Exception e)
            {
                Trace.Warning(ExceptionMessage.Handled(e, "Offline installer not created."));
                return false;
            }
        }

        private IFileStoreObject[] GetPackages(IFileStore source, InstallerManifest manifest)
        {
            var printers = new PrinterCatalog(manifest, Priority);
            var software = new SoftwareCatalog(manifest, Priority, Trace);
            var titles = Models.SelectMany(model => InstallationElements.GetSoftwareForModel(model)).Distinct().ToList();

            // Distinct gives a supplemental model shared by two chosen models one driver. A model
            // that has no driver in the manifest throws KeyNotFoundException when ToArray below
            // runs, which ends the whole run.
            var drivers = Models.Concat(Models.SelectMany(model => InstallationElements.GetSupplementalModels(model))).Distinct()
                .Select(model => printers.FromModel(model).DriverInstallInformation)
                .Select(driver => source.GetDriverUpdateObject(driver.Model, driver.Version));
            // Titles the manifest does not offer are skipped after FromTitle logs them.
            var titlePackages = titles.Select(software.FromTitle).Where(info => info != null)
                .Select(info => source.GetSoftwareUpdateObject(info.Title, info.Version));
            // Runtimes are looked up for every title in the list, including the titles skipped
            // above. Distinct copies a runtime listed under two entries with the same
            // VersionString only once.
            var runtimes = manifest.GetDotNetDependencies(titles).Select(d => d.VersionString).Distinct()
                .Select(source.GetDotNetUpdateObject);
            return drivers.Concat(titlePackages).Concat(runtimes).ToArray();
        }

        /// <summary>
        /// Copies the program's folder, leaving out the target and any offline store of its own.
        /// </summary>
        private void CopyProgram(string programFolder)
        {
            // Trimming the separator and comparing with the target plus a separator matches files
            // inside the target but not in a sibling folder: with target C:\Out, C:\Out\a.dll is
            // skipped and C:\Out2\a.dll is copied.
            var target = Path.GetFullPath(TargetFilepath).TrimEnd(Path.DirectorySeparatorChar);
            foreach (var file in Directory.GetFiles(programFolder, "*", SearchOption.AllDirectories))
            {
                // For program folder C:\App, the file C:\App\x\y.dll gives x\y.dll.
                var relative = file.Substring(programFolder.Length).TrimStart(Path.DirectorySeparatorChar);
                if (Path.GetFullPath(file).StartsWith(target + Path.DirectorySeparatorChar) ||
                    relative == OfflineInstallerConfiguration.FileName ||
                    relative.StartsWith(StoreFolderName + Path.DirectorySeparatorChar))
                {
                    continue;
                }

                var destination = Path.Combine(TargetFilepath, relative);
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                // Overwrites, so running again into the same target replaces the earlier files.
                File.Copy(file, destination, true);
            }
        }
    }
}
