/*
 * Tests the component choice and install pages against a Moq printer whose components each test
 * builds. Title makes a software entry whose display name is unique to this test instance. When
 * given an installed version, it also writes an Uninstall registry entry under that name, so the
 * pages see the title as installed at that version. Tests that register keys dispose them in
 * finally. Printer wraps the components with a fixed model and driver, and the install tests point
 * FileStore at the sample folder or an empty local folder so fetching succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Moq;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.ComponentPages;
using SolleLor.Application.WPF.Views.InstallPages;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Devices;
using SolleLor.Tests.Library;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF.Command.Generic;
using Torlafen.WEB;
using Xunit;

namespace SolleLor.Tests.Install
{
    /// <summary>
    /// The pages that take an IPrinterInstallationInfo, which names the printer SDK's types: this file joins the
    /// build with the printer SDK stand-in.
    /// </summary>
    public class ComponentPagesTests
    {
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// Suffix that keeps this instance's registry names apart from those of other runs and test
        /// instances.
        /// </summary>
        private readonly string _run = Guid.NewGuid().ToString("N");
        private readonly List<TestRegistryKey> _installed = new List<TestRegistryKey>();

        private SoftwareInformation Title(SoftwareTitle title, string release, string installed, params PrinterModel[] requiredFor)
        {
            var name = $"SolleLorTest {title} {_run}";
            // A null installed version writes no key, so the title counts as not installed.
            if (installed != null)
            {
                var key = new TestRegistryKey(Uninstall + name);
                key.Key.SetValue("DisplayName", name);
                key.Key.SetValue("DisplayVersion", installed);
                _installed.Add(key);
            }

            return new SoftwareInformation(title, Version.Parse(release), new InstalledSoftwareInfo(name), requiredFor);
        }

        private static Mock<IPrinterInstallationInfo> Printer(params IInstallationInfo[] components)
        {
            var info = new Mock<IPrinterInstallationInfo>();
            info.SetupGet(i => i.Model).Returns(PrinterModel.SignatureCassetteEVO);
            info.SetupGet(i => i.DriverComponent).Returns(new DeviceDriverInformation(PrinterModel.SignatureCassetteEVO, new Version(3, 2, 1, 0),
                @"USBPRINT\Test", new InstalledDriverInfo("test.inf", "no driver store")));
            info.SetupGet(i => i.PostPrinterComponents).Returns(components);
            // SetupProperty lets the page store a chosen PTCreate edition and lets the test read
            // it back.
            info.SetupProperty(i => i.SelectedPTCreateVersion);
            return info;
        }

        [Fact]
        public void Components_are_grouped_as_required_optional_or_up_to_date()
        {
            try
            {
                var upToDate = Title(SoftwareTitle.PrinterUtility, "1.0", "1.0", PrinterModel.SignatureCassetteEVO);
                var outdated = Title(SoftwareTitle.ScaleTool, "2.0", "1.0", PrinterModel.SignatureCassetteEVO);
                var optional = Title(SoftwareTitle.PS4Tool, "1.0", null, PrinterModel.SignatureSlide);
                var dotNet = new DotNetInformation(new DotNetDependency("35", new Version(3, 5)));
                var info = Printer(upToDate, outdated, optional, dotNet);

                var page = new ChooseComponentsViewModel(info.Object, new NullTracer(), Mock.Of<INavigatePages>());

                // Required holds the driver, ScaleTool (release 2.0 against installed 1.0) and the
                // .NET dependency. PS4Tool, required only for another model and not installed, is
                // optional. PrinterUtility, installed at its release 1.0, is up to date and not
                // scheduled.
                Assert.Equal(new IInstallationInfo[] { info.Object.DriverComponent, outdated, dotNet }, page.RequiredComponents.Select(c => c.Component));
                Assert.Equal(new IInstallationInfo[] { optional }, page.OptionalComponents.Select(c => c.Component));
                Assert.Equal(new IInstallationInfo[] { upToDate }, page.UpToDateComponents.Select(c => c.Component));
                Assert.False(upToDate.ShouldInstall);
                Assert.True(page.HasChosenComponentsToInstall);
            }
            finally
            {
                _installed.ForEach(k => k.Dispose());
            }
        }

        /// <summary>
        /// Pro and Standard fold into one last row, and the edition picked is the one not
        /// installed. Pro installed alone picks Standard; Standard installed alone picks Pro. With
        /// both installed at 1.0 the row is up to date, picks Pro and schedules nothing.
        /// </summary>
        [Theory]
        [InlineData("1.0", null, PTCreateVersion.Standard, false)]
        [InlineData(null, "1.0", PTCreateVersion.Pro, false)]
        [InlineData("1.0", "1.0", PTCreateVersion.Pro, true)]
        public void The_PTCreate_editions_make_one_row_that_picks_the_outdated_one(string proInstalled, string standardInstalled, PTCreateVersion selected, bool upToDate)
        {
            try
            {
                var pro = Title(SoftwareTitle.SnmpPtCreatePro, "1.0", proInstalled);
                var standard = Title(SoftwareTitle.SnmpPtCreate, "1.0", standardInstalled);
                var info = Printer(pro, standard);

                var row = Assert.IsType<PTCreateVersionViewModel>(new ChooseComponentsViewModel(info.Object, new NullTracer(), Mock.Of<INavigatePages>())
                    .AllComponentVMs.Last());

                Assert.Equal(selected, info.Object.SelectedPTCreateVersion);
                Assert.Equal(upToDate, row.IsUpToDate);
                // Either the row or the Standard entry is scheduled exactly when the row is not up
                // to date.
                Assert.Equal(!upToDate, row.ShouldInstall || standard.ShouldInstall);
            }
            finally
            {
                _installed.ForEach(k => k.Dispose());
            }
        }

        [Fact]
        public void A_PTCreate_edition_without_its_pair_is_not_shown()
        {
            // With Pro alone and no Standard, no software row is made at all.
            var page = new ChooseComponentsViewModel(Printer(Title(SoftwareTitle.SnmpPtCreatePro, "1.0", null)).Object, new NullTracer(), Mock.Of<INavigatePages>());

            Assert.DoesNotContain(page.AllComponentVMs, c => c.Component is SoftwareInformation);
        }

        [Fact]
        public async Task A_driver_package_is_fetched_and_extracted_before_the_driver_store_step()
        {
            var driver = Printer().Object.DriverComponent;
            var installer = new DriverInstallerViewModel(driver, new FileStore(Stores.Local(Stores.Sample), new NullTracer(), FileStoreTransferMode.Local), new NullTracer());

            // The sample package holds no INF, so the driver store step refuses it before starting pnputil.
            Assert.False(await installer.InstallAndVerify());

            // The first two operations finish, and the third, the driver store step, fails with
            // the no-INF message, leaving the installer Failed.
            Assert.Equal(new List<ActionState> { ActionState.Finished, ActionState.Finished, ActionState.Failed }, installer.Operations.Select(o => o.State).ToList());
            Assert.StartsWith("No driver INF found", installer.Operations.Last().ErrorMessage);
            Assert.Equal(ActionState.Failed, installer.InstallerState);
        }

        [Fact]
        public async Task A_failed_driver_install_offers_its_retry_as_it_ends()
        {
            using (var store = new TempFolder())
            {
                var page = new InstallComponentsViewModel(Printer().Object, new FileStore(Stores.Local(store.Path), new NullTracer(), FileStoreTransferMode.Local), new NullTracer(), Mock.Of<INavigatePages>());
                var offered = new List<bool>();
                // The retry command's CanExecute is recorded at each raise of CanExecuteChanged,
                // so the test can see the state the last raise left.
                page.RetryCommand.CanExecuteChanged += (s, e) => offered.Add(page.RetryCommand.CanExecute(null));

                Assert.False(await page.InstallDriver());

                // The raise can come after InstallDriver returns, so the test waits for at least
                // one before checking that the last value was true.
                await Stores.Until(() => offered.Count > 0);
                Assert.True(offered.Last());
            }
        }

        [Fact]
        public async Task A_failed_install_can_be_retried()
        {
            using (var store = new TempFolder())
            {
                var info = Printer(new SoftwareInformation(SoftwareTitle.TransactionTerminal, new Version(1, 0), new InstalledSoftwareInfo("none"), new PrinterModel[0]));
                // The driver is left out so the page's software path runs alone.
                info.Object.DriverComponent.ShouldInstall = false;
                var pages = new Mock<INavigatePages>();
                var page = new InstallComponentsViewModel(info.Object, new FileStore(Stores.Local(store.Path), new NullTracer(), FileStoreTransferMode.Local), new NullTracer(), pages.Object);

                // The empty store has no package, so the first operation fails and the retry is
                // enabled.
                Assert.False(await page.InstallSoftware());
                var installer = Assert.Single(page.PostPrinterInstallers);
                Assert.Equal(ActionState.Failed, installer.Operations.First().State);
                Assert.True(page.RetryCommand.CanExecute(null));

                // The package arrives; the retry fetches and extracts it, and the EXE installer finds no program in it.
                store.AddPackage("Software/TransactionTerminal/1.0.zip");
                // Now fetch and extract finish and the third step fails. The retry stays enabled,
                // and the page never moves on by itself after a failure.
                Assert.False(await ((AsyncCommand<object, bool>)page.RetryCommand).ExecuteAsync(null));

                Assert.Equal(new List<ActionState> { ActionState.Finished, ActionState.Finished, ActionState.Failed }, installer.Operations.Select(o => o.State).ToList());
                Assert.True(page.RetryCommand.CanExecute(null));
                pages.Verify(p => p.NextPage(It.IsAny<bool>()), Times.Never);
            }
        }
    }
}
