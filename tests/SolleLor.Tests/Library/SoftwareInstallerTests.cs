/*
 * Tests the base installer's check after its program runs, the EXE installer's handling of a
 * folder with nothing to run, and how installed software is found by display name among uninstall
 * entries in the registry. RanInstaller replaces only the run step, so InstallAsync's check is
 * tested against entries that each test writes. Each entry goes under the Uninstall key with a
 * fresh GUID name and is removed again on dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SolleLor.Implementations;
using Torlafen.Common.Logging;
using Xunit;

namespace SolleLor.Tests.Library
{
    public class SoftwareInstallerTests
    {
        /// <summary>
        /// The trailing backslash lets an entry name be appended directly.
        /// </summary>
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        /// <summary>An installer whose program "runs" as the test says, so the base class's verification is what is tested.</summary>
        private class RanInstaller : SoftwareInstaller
        {
            private readonly bool _ran;
            public RanInstaller(InstalledSoftwareInfo info, bool ran) : base("Test", info, new NullTracer()) => _ran = ran;
            /// <summary>
            /// The file path, progress and token are ignored. The result only says whether the run
            /// counts as successful.
            /// </summary>
            protected override Task<bool> RunInstallerAsync(string filePath, IProgress<InstallSoftwareProgress> progress, CancellationToken cancellationToken) => Task.FromResult(_ran);
        }

        private class ListProgress<T> : IProgress<T>
        {
            public List<T> Reports { get; } = new List<T>();
            public void Report(T value) => Reports.Add(value);
        }

        [Theory]
        [InlineData("2.3.4.9", true, InstallSoftwareEvent.Succeeded)]
        [InlineData("2.3.5.0", false, InstallSoftwareEvent.Failed)]
        [InlineData(null, false, InstallSoftwareEvent.Failed)]
        public async Task Verifies_major_minor_and_build_of_the_installed_version(string installed, bool expected, InstallSoftwareEvent reported)
        {
            var name = "SolleLorTest" + Guid.NewGuid().ToString("N");
            using (var key = new TestRegistryKey(Uninstall + name))
            {
                key.Key.SetValue("DisplayName", name);
                if (installed != null)
                {
                    key.Key.SetValue("DisplayVersion", installed);
                }

                var progress = new ListProgress<InstallSoftwareProgress>();
                var result = await new RanInstaller(new InstalledSoftwareInfo(name), true).InstallAsync("unused", new Version(2, 3, 4), progress);

                Assert.Equal(expected, result);
                // Exactly one progress report is made, the outcome of the check, with no start
                // event from this installer.
                Assert.Equal(reported, Assert.Single(progress.Reports).InstallEvent);
            }
        }

        [Fact]
        public async Task A_failed_installer_is_not_verified()
        {
            var progress = new ListProgress<InstallSoftwareProgress>();
            Assert.False(await new RanInstaller(new InstalledSoftwareInfo("none"), false).InstallAsync("unused", new Version(1, 0), progress));
            // When the run fails, InstallAsync returns false before any check and reports nothing.
            Assert.Empty(progress.Reports);
        }

        [Fact]
        public async Task Exe_installer_reports_a_folder_without_an_installer_as_failed()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var progress = new ListProgress<InstallSoftwareProgress>();

            var result = await new ExeInstaller("Test", new InstalledSoftwareInfo("none"), string.Empty, new NullTracer()).InstallAsync(folder, new Version(1, 0), progress);

            Assert.False(result);
            // Start is reported before the search for a program, so the failure follows a start
            // event.
            Assert.Equal(new[] { InstallSoftwareEvent.Start, InstallSoftwareEvent.Failed }, progress.Reports.ConvertAll(p => p.InstallEvent).ToArray());
        }

        [Fact]
        public void Installed_software_reads_path_and_version_from_its_uninstall_entry()
        {
            var name = "SolleLorTest" + Guid.NewGuid().ToString("N");
            using (var key = new TestRegistryKey(Uninstall + name))
            {
                key.Key.SetValue("DisplayName", name);
                key.Key.SetValue("DisplayVersion", "5.1.2");
                key.Key.SetValue("InstallLocation", @"C:\Program Files\Test");

                var info = new InstalledSoftwareInfo(name);
                Assert.Equal(new Version(5, 1, 2), info.GetInstalledVersion());
                Assert.Equal(@"C:\Program Files\Test", info.InstallationPath);
            }

            // Once the key is removed, the same name has no entry and the version is null.
            Assert.Null(new InstalledSoftwareInfo(name).GetInstalledVersion());
        }
    }
}
