/*
 * Checks building an offline installer and recognising one. The first test has the options view
 * model copy a chosen part of the sample store into a target folder. It then makes that folder the
 * current directory, loads the configuration and reads back, through a local FileStore, what was
 * copied and what was left out. The second shows that a folder with no configuration loads as
 * null. Both tests change the process-wide current directory, so the collection disables parallel
 * runs and each test restores the previous directory in finally.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Threading.Tasks;
using SolleLor.Application.WPF;
using SolleLor.Application.WPF.OfflineMode;
using SolleLor.Application.WPF.Views.CreateOfflineInstaller;
using SolleLor.Application.WPF.Views.Navigation;
using Torlafen.Common.Logging;
using Torlafen.WEB;
using Torlafen.WEB.Locations;
using Xunit;

namespace SolleLor.Tests.Install
{
    /// <summary>These tests change the process's current directory, as Startup does before it loads the configuration.</summary>
    [CollectionDefinition(nameof(WorkingDirectory), DisableParallelization = true)]
    public class WorkingDirectory
    {
    }

    /// <summary>
    /// Being in a collection with DisableParallelization set keeps these tests from running
    /// alongside any other collection.
    /// </summary>
    [Collection(nameof(WorkingDirectory))]
    public class OfflineInstallerTests
    {
        [Fact]
        public async Task An_offline_installer_made_from_a_local_store_serves_the_chosen_models_from_its_folder()
        {
            using (var folder = new TempFolder())
            {
                // Both models are offered, but only SignatureCassetteEVO is selected below.
                // Release priority limits which versions are copied.
                var options = new OfflineInstallerOptionsVM(Stores.Local(Stores.Sample), FileStoreTransferMode.Local,
                    ImmutableArray.Create(PrinterModel.SignatureCassetteEVO, PrinterModel.SignatureSlide), VersionPriority.Release);
                options.SelectedPrinterModels = ImmutableArray.Create(PrinterModel.SignatureCassetteEVO);
                options.TargetFilepath = Path.Combine(folder.Path, "Offline");

                // CreateOfflineInstallerAsync reports success as a bool and writes everything
                // under TargetFilepath.
                Assert.True(await options.CreateOfflineInstallerAsync());

                var previous = Directory.GetCurrentDirectory();
                try
                {
                    // TryLoadAsync and the relative exe check both resolve against the current
                    // directory, so it must point at the new installer first.
                    Directory.SetCurrentDirectory(options.TargetFilepath);
                    var configuration = await OfflineInstallerConfiguration.TryLoadAsync();
                    Assert.True(File.Exists("SolleLor.Application.exe"));

                    // The loaded configuration's relative path becomes a network location, so the
                    // copied store is read in Local mode.
                    var store = new FileStore(new TorlafenFileStoreLocations { NetworkLocation = configuration.RelativePath }, new NullTracer(), FileStoreTransferMode.Local);
                    Assert.NotNull(new ManifestFileParser().ParseManifest(await store.GetManifestFileObject().ReceiveInLocalDirectoryAsync()));
                    Assert.True((await store.GetDriverUpdateObject(PrinterModel.SignatureCassetteEVO, new Version(3, 2, 1, 0)).ReceiveInLocalDirectoryAsync()).Result);
                    Assert.True((await store.GetSoftwareUpdateObject(SoftwareTitle.PerformanceFirmwareUpdater, new Version(2, 4, 0)).ReceiveInLocalDirectoryAsync()).Result);
                    // Besides the driver and software packages, the .NET update with suffix 472 is
                    // copied too.
                    Assert.True((await store.GetDotNetUpdateObject("472").ReceiveInLocalDirectoryAsync()).Result);

                    // Neither a model left out nor a version of another priority is copied.
                    Assert.Equal(FileOperationError.NotFound, (await store.GetDriverUpdateObject(PrinterModel.SignatureSlide, new Version(2, 8, 0, 0)).ReceiveInLocalDirectoryAsync()).Error);
                    // Here only Result is checked, so any failure kind passes for the version of
                    // the other priority.
                    Assert.False((await store.GetDriverUpdateObject(PrinterModel.SignatureCassetteEVO, new Version(3, 3, 0, 0)).ReceiveInLocalDirectoryAsync()).Result);
                }
                finally
                {
                    // The directory is restored before TempFolder is disposed, so later tests
                    // don't resolve paths inside the deleted folder.
                    Directory.SetCurrentDirectory(previous);
                }
            }
        }

        [Fact]
        public async Task A_program_folder_without_the_configuration_is_not_an_offline_installer()
        {
            using (var folder = new TempFolder())
            {
                var previous = Directory.GetCurrentDirectory();
                try
                {
                    Directory.SetCurrentDirectory(folder.Path);
                    // A folder without the configuration yields null rather than an exception.
                    Assert.Null(await OfflineInstallerConfiguration.TryLoadAsync());
                }
                finally
                {
                    Directory.SetCurrentDirectory(previous);
                }
            }
        }
    }
}
