using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolleLor.Application.ViewModel;
using SolleLor.Application.WPF.Views.InstallPages;
using SolleLor.Devices;
using SolleLor.Implementations;
using Torlafen.Common.Logging;
using Xunit;

namespace SolleLor.Tests.Install
{
    public class DriverInstallerTests
    {
        /// <summary>Stands for the Windows step: "installs" by putting the package's INF into the test's driver store.</summary>
        private class StoreStrategy : IDriverInstallStrategy
        {
            private readonly string _store;
            /// <summary>
            /// Null means the step reports success but writes no INF, so the failure in that row
            /// comes from the check afterwards.
            /// </summary>
            private readonly string _driverVer;

            public StoreStrategy(string store, string driverVer)
            {
                _store = store;
                _driverVer = driverVer;
            }

            public Task<bool> InstallAsync(string fileLocation, IProgress<InstallDriverProgress> progress, CancellationToken token)
            {
                token.ThrowIfCancellationRequested();
                if (_driverVer != null)
                {
                    // The folder is named like a Windows driver store entry (INF name,
                    // architecture, unique suffix), so repeated installs into one store do not
                    // collide.
                    var folder = Directory.CreateDirectory(Path.Combine(_store, "test.inf_amd64_" + Guid.NewGuid().ToString("N"))).FullName;
                    // The version after the comma in DriverVer is the value the rows compare
                    // against the 3.2.1 target.
                    File.WriteAllText(Path.Combine(folder, "test.inf"), $"[Version]\nClass=Printer ; printers\nDriverVer = 01/02/2024,{_driverVer}\n");
                }

                return Task.FromResult(true);
            }
        }

        [Theory]
        [InlineData("3.2.1.0", true, InstallDriverEvent.Succeeded, ActionState.Finished)]
        [InlineData("3.4.0.0", true, InstallDriverEvent.InstalledNewerVersion, ActionState.Finished)]
        [InlineData("3.1.0.0", false, InstallDriverEvent.RejectedNewerVersion, ActionState.Failed)]
        [InlineData(null, false, InstallDriverEvent.Failed, ActionState.Failed)]
        public async Task The_installed_driver_is_verified_against_the_target_version(string storeVersion, bool expected, InstallDriverEvent reported, ActionState state)
        {
            using (var store = new TempFolder())
            {
                var operation = new InstallDriverOperation(PrinterModel.SignatureCassetteEVO, 5);
                var installer = new DriverInstaller(new InstalledDriverInfo("test.inf", store.Path), new StoreStrategy(store.Path, storeVersion), new NullTracer());

                // The first argument is a file location that this strategy ignores.
                Assert.Equal(expected, await installer.InstallAsync("unused", new Version(3, 2, 1), operation));

                Assert.Equal(reported, operation.InstallState);
                Assert.Equal(state, operation.State);
            }
        }

        [Fact]
        public async Task A_cancelled_driver_install_is_not_verified()
        {
            var operation = new InstallDriverOperation(PrinterModel.SignatureCassetteEVO, 5);
            var installer = new DriverInstaller(new InstalledDriverInfo("test.inf", "none"), new StoreStrategy("none", "1.0.0.0"), new NullTracer());

            // With the token already cancelled, the call returns false and the version check has
            // no INF to judge.
            Assert.False(await installer.InstallAsync("unused", new Version(1, 0), operation, new CancellationToken(true)));

            Assert.Equal(InstallDriverEvent.Cancelled, operation.InstallState);
            Assert.Equal(ActionState.Failed, operation.State);
        }
    }
}
