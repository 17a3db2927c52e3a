/*
 * The tests check which installed titles the finish page offers to launch, and how its launch
 * command and WillLaunch notifications respond as offers are unticked. The theory gives each title
 * a name unique to the run and writes an uninstall registry entry only for the titles marked
 * installed. It then hands the titles, together with the selected PowerTouch version, to
 * FinishViewModel through a mocked printer installation info. The entries are deleted in finally.
 * The fact checks that asking about a title the page does not list throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moq;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.FinishPage;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Tests.Library;
using Torlafen.Common.Logging;
using Xunit;

namespace SolleLor.Tests.Flow
{
    public class FinishTests
    {
        /// <summary>
        /// Registry path prefix for the uninstall entries; each title's unique name is appended to
        /// form its key.
        /// </summary>
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        /// <summary>
        /// Installed: the quality tool (offered for launch), the firmware updater (never offered); ScaleTool is not installed.
        /// The PowerTouch pair: EasyPrint and PowerTouchCreate9200 each installed, not installed, or (null) not in the manifest.
        /// </summary>
        [Theory]
        [InlineData(PTCreateVersion.PowerTouch9200, true, true, "PrintQualityTool PowerTouchCreate9200")]
        [InlineData(PTCreateVersion.Easy, true, true, "PrintQualityTool EasyPrint")]
        [InlineData(PTCreateVersion.Easy, false, true, "PrintQualityTool PowerTouchCreate9200")]
        [InlineData(PTCreateVersion.PowerTouch9200, true, false, "PrintQualityTool EasyPrint")]
        [InlineData(PTCreateVersion.PowerTouch9200, null, true, "PrintQualityTool")]
        public void The_finish_page_offers_the_installed_titles_it_may_launch_and_one_of_the_PowerTouch_pair(
            PTCreateVersion selected, bool? easyPrint, bool powerTouch, string offered)
        {
            var keys = new List<TestRegistryKey>();
            // A fresh GUID in "N" form (32 hex digits, no hyphens) makes every entry name unique,
            // so runs cannot collide with each other or with real uninstall entries.
            var run = Guid.NewGuid().ToString("N");
            // Builds a title whose installed-software name matches its registry entry, so the page
            // sees it as installed only when that entry was written.
            SoftwareInformation Title(SoftwareTitle title, bool installed)
            {
                var name = $"SolleLorTest {title} {run}";
                if (installed)
                {
                    var key = new TestRegistryKey(Uninstall + name);
                    key.Key.SetValue("DisplayName", name);
                    key.Key.SetValue("DisplayVersion", "1.0");
                    // Kept so that finally can delete every entry written, in any outcome.
                    keys.Add(key);
                }

                return new SoftwareInformation(title, new Version(1, 0), new InstalledSoftwareInfo(name), new PrinterModel[0]);
            }

            // The finally block removes the entries even when an assertion fails.
            try
            {
                var titles = new List<IInstallationInfo> { Title(SoftwareTitle.PrintQualityTool, true), Title(SoftwareTitle.PerformanceFirmwareUpdater, true), Title(SoftwareTitle.ScaleTool, false) };
                if (easyPrint.HasValue)
                {
                    titles.Add(Title(SoftwareTitle.EasyPrint, easyPrint.Value));
                }

                // PowerTouchCreate9200 is always in the list; EasyPrint is in it only when
                // easyPrint has a value.
                titles.Add(Title(SoftwareTitle.PowerTouchCreate9200, powerTouch));
                var info = new Mock<IPrinterInstallationInfo>();
                info.SetupGet(i => i.PostPrinterComponents).Returns(titles);
                info.SetupGet(i => i.SelectedPTCreateVersion).Returns(selected);

                var page = new FinishViewModel(info.Object, Mock.Of<IShutdownApplication>(), Mock.Of<INavigatePages>(), new NullTracer());

                // Example: the third row selects Easy, but EasyPrint is not installed while
                // PowerTouchCreate9200 is, so the page offers "PrintQualityTool
                // PowerTouchCreate9200".
                Assert.Equal(offered, string.Join(" ", page.InstalledSoftware.Select(s => ((SoftwareLauncher)s.Value).Title)));
                // Before any offer is unticked, the command can run.
                Assert.True(page.LaunchAndCloseCommand.CanExecute(null));
                var willLaunchChanges = 0;
                // Counts only the WillLaunch notifications, so the assertion below expects exactly
                // one per offer unticked.
                page.PropertyChanged += (s, e) => willLaunchChanges += e.PropertyName == nameof(page.WillLaunch) ? 1 : 0;
                foreach (var title in page.InstalledSoftware)
                {
                    title.Should = false;
                }

                // Once every offer is unticked, nothing is left to launch and the command is
                // disabled.
                Assert.False(page.LaunchAndCloseCommand.CanExecute(null));
                Assert.Equal(page.InstalledSoftware.Count(), willLaunchChanges);
            }
            finally
            {
                keys.ForEach(k => k.Dispose());
            }
        }

        [Fact]
        public void A_title_the_finish_page_does_not_list_cannot_be_offered()
        {
            // SnmpPtCreate is not one of the titles the page decides on, so ShouldLaunch throws
            // instead of returning false.
            Assert.Throws<ArgumentOutOfRangeException>(() => FinishViewModel.ShouldLaunch(SoftwareTitle.SnmpPtCreate));
        }
    }
}
