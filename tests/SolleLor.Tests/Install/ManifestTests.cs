/*
 * Parses the sample store's manifest and checks what the catalogs built from it give for a model
 * and priority, then feeds malformed text to the parser. DownloadSampleAsync fetches the manifest
 * in local transfer mode and parses the received package.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Manifest;
using Torlafen.Common.Logging;
using Torlafen.WEB;
using Xunit;

namespace SolleLor.Tests.Install
{
    public class ManifestTests
    {
        private static async Task<InstallerManifest> DownloadSampleAsync()
        {
            var package = await new FileStore(Stores.Local(Stores.Sample), new NullTracer(), FileStoreTransferMode.Local)
                .GetManifestFileObject().ReceiveInLocalDirectoryAsync();
            Assert.True(package.Result);
            return new ManifestFileParser().ParseManifest(package);
        }

        [Theory]
        [InlineData(VersionPriority.Release, PrinterModel.SignatureCassetteEVO, "3.2.1.0")]
        [InlineData(VersionPriority.Beta, PrinterModel.SignatureCassetteEVO, "3.3.0.0")]
        [InlineData(VersionPriority.Beta, PrinterModel.SignatureCassette, "2.8.0.0")]
        public async Task The_sample_manifest_gives_each_model_its_driver_by_priority(VersionPriority priority, PrinterModel model, string driverVersion)
        {
            var manifest = await DownloadSampleAsync();

            var driver = new PrinterCatalog(manifest, priority).FromModel(model).DriverInstallInformation;
            Assert.Equal(model, driver.Model);
            Assert.Equal(Version.Parse(driverVersion), driver.Version);
            Assert.StartsWith(@"USBPRINT\", driver.HardwareID);

            // The titles the program installs with the model: the updater, and None, which no manifest offers.
            var titles = InstallationElements.GetSoftwareForModel(model);
            var software = new SoftwareCatalog(manifest, priority, new NullTracer());
            Assert.Equal(new Version(2, 4, 0), software.FromTitle(SoftwareTitle.PerformanceFirmwareUpdater).Version);
            Assert.Null(software.FromTitle(SoftwareTitle.None));
            // The titles for the model bring exactly one .NET dependency.
            Assert.Equal("472", Assert.Single(manifest.GetDotNetDependencies(titles)).VersionString);
        }

        /// <summary>
        /// A truncated document, an unknown model name and an empty file are each refused with
        /// InvalidDataException.
        /// </summary>
        [Theory]
        [InlineData("{ \"Printers\": [ { \"Model\": \"SignatureCassetteEVO\", ")]
        [InlineData("{ \"Printers\": [ { \"Model\": \"NoSuchPrinter\" } ] }")]
        [InlineData("")]
        public void A_broken_manifest_is_refused(string text)
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, text);
                // The package is marked as received with no error, so only the parse can fail.
                Assert.Throws<InvalidDataException>(() => new ManifestFileParser().ParseManifest(new FilePackage(true, file, FileOperationError.None)));
            }
            finally
            {
                // The temp file is removed even when the assertion fails.
                File.Delete(file);
            }
        }
    }
}
