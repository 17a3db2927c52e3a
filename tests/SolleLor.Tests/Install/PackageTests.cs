/*
 * Drives the software installer view model over a temporary local store to check the steps it
 * builds: download, extract, then run the installer. The cases are a package with no runnable
 * program, a missing package and a token cancelled before the start. Each asserts which steps
 * finished, failed or never ran. The last test wires the three driver steps into an OperationHost
 * by hand and checks the weighted total progress as the file store reports into them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolleLor.Application.ViewModel;
using SolleLor.Application.WPF.Views.InstallPages;
using Torlafen.Common.Logging;
using Torlafen.WEB;
using Xunit;

namespace SolleLor.Tests.Install
{
    public class PackageTests
    {
        /// <summary>
        /// Builds an installer for EasyPrint 1.0 that fetches its package from a local store at the
        /// given folder.
        /// </summary>
        private static SoftwareInstallerViewModel EasyPrintInstaller(string store) =>
            new SoftwareInstallerViewModel(
                new SoftwareInformation(SoftwareTitle.EasyPrint, new Version(1, 0), new InstalledSoftwareInfo("none"), new PrinterModel[0]),
                new FileStore(Stores.Local(store), new NullTracer(), FileStoreTransferMode.Local), new NullTracer());

        [Fact]
        public async Task A_software_package_is_fetched_and_extracted_before_its_installer_runs()
        {
            using (var store = new TempFolder())
            {
                // EasyPrint goes through the EXE installer, which finds no program in this package and starts nothing.
                store.AddPackage("Software/EasyPrint/1.0.zip");
                var installer = EasyPrintInstaller(store.Path);

                Assert.False(await installer.InstallAndVerify());

                var steps = installer.Operations.ToList();
                // Operations lists the steps in run order, so index 0 is the download and index 2
                // the install.
                Assert.Equal(new[] { typeof(DownloadOperation), typeof(ExtractOperation), typeof(InstallSoftwareOperation) }, steps.Select(s => s.GetType()));
                Assert.Equal(ActionState.Finished, steps[0].State);
                Assert.Equal(ActionState.Finished, steps[1].State);
                Assert.Equal(ActionState.Failed, steps[2].State);
                // Download and extract finish, but the installer step finds no program in the
                // extracted readme-only package and fails with this message.
                Assert.StartsWith("No installer found", ((InstallSoftwareOperation)steps[2]).ErrorMessage);
                Assert.Equal(ActionState.Failed, installer.InstallerState);
                Assert.False(installer.IsVerified);
                // Progress percentages follow timed animations, so they may reach 1 only after
                // InstallAndVerify has returned.
                await Stores.Until(() => steps[0].ProgressPercentage == 1 && steps[1].ProgressPercentage == 1);
            }
        }

        [Fact]
        public async Task A_missing_package_fails_the_download()
        {
            using (var store = new TempFolder())
            {
                var installer = EasyPrintInstaller(store.Path);

                Assert.False(await installer.InstallAndVerify());

                var download = (DownloadOperation)installer.Operations.First();
                Assert.Equal(ActionState.Failed, download.State);
                Assert.Equal(FileOperationError.NotFound, download.Error);
                // After a failed download the extract step is never started and stays Ready.
                Assert.Equal(ActionState.Ready, installer.Operations.ElementAt(1).State);
                Assert.Equal(ActionState.Failed, installer.InstallerState);
            }
        }

        [Fact]
        public async Task A_cancelled_fetch_ends_the_install()
        {
            using (var store = new TempFolder())
            {
                store.AddPackage("Software/EasyPrint/1.0.zip");
                var installer = EasyPrintInstaller(store.Path);

                // A token that is already cancelled makes InstallAndVerify throw instead of
                // returning false, and the download step records Cancelled.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => installer.InstallAndVerify(new CancellationToken(true)));

                Assert.Equal(ActionState.Cancelled, installer.Operations.First().State);
                Assert.False(installer.IsVerified);
            }
        }

        [Fact]
        public async Task A_driver_package_moves_the_weighted_progress_of_its_steps()
        {
            // The steps DriverInstallerViewModel makes for a driver: download 20, extract 20, install 5.
            var download = new DownloadOperation(20);
            var extract = new ExtractOperation(20);
            var install = new InstallDriverOperation(PrinterModel.SignatureCassetteEVO, 5);
            // The weights are 20, 20 and 5, for a total of 45. The host's total progress weighs
            // each step's share by these numbers.
            var host = new OperationHost(download, extract, install);
            var store = new FileStore(Stores.Local(Stores.Sample), new NullTracer(), FileStoreTransferMode.Local);

            string folder = await store.GetDriverUpdateObject(PrinterModel.SignatureCassetteEVO, new Version(3, 2, 1, 0))
                .ReceiveInLocalDirectoryAsync(download, extract, CancellationToken.None);

            Assert.True(File.Exists(Path.Combine(folder, "readme.txt")));
            // After the receive, extract is still the active step, because install hasn't reported
            // yet.
            Assert.Same(extract, host.ActiveOperation);
            // With download and extract done, the total is (20 + 20) / 45 = 40/45, about 0.889.
            await Stores.Until(() => Math.Abs(host.TotalProgress - 40.0 / 45) < 1e-9);

            // A newer-version report completes the install step, which brings the total to 45/45 =
            // 1, and records the version the report carried.
            install.Report(new InstallDriverProgress(InstallDriverEvent.InstalledNewerVersion, new Version(3, 3)));
            Assert.Equal(new Version(3, 3), install.InstalledVersion);
            await Stores.Until(() => host.TotalProgress == 1);
        }
    }
}
