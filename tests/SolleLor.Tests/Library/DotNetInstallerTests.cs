/*
 * Tests the .NET Framework helpers. Installing from a folder without the matching installer fails
 * with a reported error. File suffixes map to framework versions, and unknown suffixes throw.
 * Whether a version counts as installed depends on the Release value under the v4 Full setup key,
 * which the last test writes through TestRegistryKey and removes on dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Operations.DotNet;
using Xunit;

namespace SolleLor.Tests.Library
{
    public class DotNetInstallerTests
    {
        private class ListProgress : IProgress<InstallSoftwareProgress>
        {
            public List<InstallSoftwareProgress> Reports { get; } = new List<InstallSoftwareProgress>();
            public void Report(InstallSoftwareProgress value) => Reports.Add(value);
        }

        [Fact]
        public async Task A_missing_framework_installer_reports_failure()
        {
            var progress = new ListProgress();

            // The temp folder holds no installer for this suffix, so the install must fail and
            // report why.
            var result = await DotNetInstaller.InstallAsync(Path.GetTempPath(), "472-missing", progress);

            Assert.False(result);
            // Only the last report is checked; any earlier reports aren't asserted.
            var last = progress.Reports[progress.Reports.Count - 1];
            Assert.Equal(InstallSoftwareEvent.Failed, last.InstallEvent);
            Assert.False(string.IsNullOrEmpty(last.ErrorMessage));
        }

        [Theory]
        [InlineData("35", "3.5")]
        [InlineData("472", "4.7.2")]
        [InlineData("481", "4.8.1")]
        public void Version_strings_are_file_suffixes(string suffix, string version)
        {
            Assert.Equal(Version.Parse(version), DotNetVersions.ParseVersion(suffix));
        }

        [Fact]
        public void Unknown_version_strings_throw()
        {
            // Both the parse and the installed check reject suffixes outside the known list, here
            // 451 and 99.
            Assert.Throws<InvalidOperationException>(() => DotNetVersions.ParseVersion("451"));
            Assert.Throws<InvalidOperationException>(() => DotNetVersions.IsVersionInstalled("99"));
        }

        [Fact]
        public void A_release_at_or_above_the_minimum_counts_as_installed()
        {
            using (var key = new TestRegistryKey(@"Software\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                // The value 461808 counts for 472 but not for 48, so each suffix has its own
                // minimum release and 48's lies above this value.
                key.Key.SetValue("Release", 461808);
                Assert.True(DotNetVersions.IsVersionInstalled("472"));
                Assert.False(DotNetVersions.IsVersionInstalled("48"));

                // 4.8.1's lowest documented release, on Windows 11 2022 Update.
                key.Key.SetValue("Release", 533320);
                Assert.True(DotNetVersions.IsVersionInstalled("481"));
            }
        }
    }
}
