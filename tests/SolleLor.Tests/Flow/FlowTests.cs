/*
 * Drives the installer's page flow view model through whole runs and checks where each step lands.
 * The FlowBed helpers build a flow for a vendor and a manifest store, pick a printer and report
 * the current page. Most tests compare Where's text, in which a page name may carry < followed by
 * the page that Back returns to, so one string records both directions. The tests for the
 * registration, network and hand-entry pages wait on those pages' background polling and scanning
 * through WaitUntil.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Moq;
using SolleLor.Application.ViewModel;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views;
using SolleLor.Application.WPF.Views.ComponentPages;
using SolleLor.Application.WPF.Views.FinishPage;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Application.WPF.Views.PrinterInstall;
using SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages;
using SolleLor.Application.WPF.Views.RegistrationPages;
using SolleLor.Application.WPF.Views.SetupPages;
using SolleLor.Devices;
using SolleLor.Tests.Install;
using SolleLor.Tests.Printers;
using Torlafen.Common.UI.WPF.Command.Generic;
using Torlafen.WEB;
using Xunit;
using static SolleLor.Tests.Flow.FlowBed;
using static SolleLor.Tests.Printers.PrinterTestBed;

namespace SolleLor.Tests.Flow
{
    /// <summary>The pages read the printer SDK stand-in's devices, so these tests run with the printer tests, one at a time.</summary>
    [Collection(PrinterDevices.Name)]
    public class FlowTests
    {
        [Fact]
        public async Task The_flow_starts_on_Select_with_the_manifest_and_goes_on_only_once_a_printer_is_picked()
        {
            // The sample store's manifest loads, yet neither direction is open until a printer is
            // picked: Next is disabled, and calling NextPage directly throws rather than doing
            // nothing.
            var flow = await StartAsync(Vendor.Torlafen, Stores.Sample);

            Assert.Equal(InstallerPage.Select, flow.CurrentPageEnum);
            Assert.Same(flow.SelectPrinter, flow.CurrentPage);
            Assert.NotNull(flow.Manifest);
            Assert.False(flow.NextPageCommand.CanExecute(null));
            Assert.False(flow.PreviousPageCommand.CanExecute(null));
            Assert.Throws<InvalidOperationException>(() => flow.NextPage(false));

            Pick(flow, PrinterModel.SignatureCassetteEVO);
            Assert.True(flow.NextPageCommand.CanExecute(null));
            // A flow built with no printer models, and nulls for several of its services, also
            // throws InvalidOperationException as it is constructed.
            Assert.Throws<InvalidOperationException>(() => new ApplicationFlowViewModel(null, true, null, null,
                new PrinterModel[0], default, Vendor.Torlafen, null, Trace, flow.FileStore));
        }

        /// <summary>
        /// Each row walks one vendor, registration setting and model to Finish. Torlafen shows
        /// Setup after Select while Syranex skips it and adds SyranexWorkstationInstall before
        /// Finish. Registration adds SelectConnectionType and Register, and the Advantage4 and
        /// Discovery3400 rows add BartenderInstall after the USB page. A page with no &lt; has no
        /// way back.
        /// </summary>
        [Theory]
        [InlineData(Vendor.Torlafen, true, PrinterModel.SignatureCassetteEVO,
            "Select Setup<Select Choose<Setup SelectConnectionType UsbPrinterInstallation<SelectConnectionType Register Finish<Register")]
        [InlineData(Vendor.Torlafen, false, PrinterModel.SignatureCassette,
            "Select Setup<Select Choose<Setup UsbPrinterInstallation Finish")]
        [InlineData(Vendor.Syranex, true, PrinterModel.SignatureSlideEVO,
            "Select Choose<Select SelectConnectionType UsbPrinterInstallation<SelectConnectionType Register SyranexWorkstationInstall<Register Finish<SyranexWorkstationInstall")]
        [InlineData(Vendor.Syranex, false, PrinterModel.SignatureSlide,
            "Select Choose<Select UsbPrinterInstallation SyranexWorkstationInstall Finish<SyranexWorkstationInstall")]
        [InlineData(Vendor.Syranex, true, PrinterModel.Advantage4,
            "Select Choose<Select SelectConnectionType UsbPrinterInstallation<SelectConnectionType BartenderInstall Register<BartenderInstall SyranexWorkstationInstall<Register Finish<SyranexWorkstationInstall")]
        [InlineData(Vendor.PrivateLabel, false, PrinterModel.Discovery3400,
            "Select Choose<Select UsbPrinterInstallation BartenderInstall Finish<BartenderInstall")]
        public async Task Each_page_leads_on_and_back_by_vendor_registration_BarTender_and_Ethernet(Vendor oem, bool registration, PrinterModel model, string path)
        {
            Reset();
            // The shutdown service is a Moq object, so the call made by Finish's close can be
            // counted.
            var shutdown = new Mock<IShutdownApplication>();
            using (var store = StoreWithBarTenderModels())
            {
                var flow = await StartAsync(oem, store.Path, registration, shutdown: shutdown.Object);

                // Walk's string for the model must match the row's path entry by entry, so an
                // added, missing or reordered page fails here.
                Assert.Equal(path, Walk(flow, model));

                // The Finish page offers the way back that the flow has, and closes the program.
                Assert.Equal(flow.PeekPreviousPage != null, flow.Finish.PreviousPageCommand.CanExecute(null));
                flow.Finish.CloseCommand.Execute(null);
                shutdown.Verify(s => s.Shutdown(), Times.Once);
            }
        }

        /// <summary>
        /// Against an empty folder the manifest fails to load with NotFound, and a
        /// missing-connection page is put in the path before Choose. Torlafen reaches it after
        /// Setup, and Syranex reaches it straight from Select.
        /// </summary>
        [Theory]
        [InlineData(Vendor.Torlafen, "Select Setup<Select MissingConnection", "Choose<Setup")]
        [InlineData(Vendor.Syranex, "Select MissingConnection", "Choose<Select")]
        public async Task Without_a_manifest_the_missing_connection_page_stands_before_Choose_until_a_retry_loads_it(Vendor oem, string path, string after)
        {
            using (var store = new TempFolder())
            {
                var flow = await StartAsync(oem, store.Path);
                Assert.Null(flow.Manifest);
                Assert.Equal(FileOperationError.NotFound, flow.ManifestError);

                Pick(flow, PrinterModel.SignatureCassetteEVO);
                var pages = new List<string> { Where(flow) };
                // Next is pressed at most four times, stopping once the missing-connection page
                // shows. The cap keeps a flow that never reaches that page from looping, and the
                // path assertion then reports where it went instead. For Torlafen it takes two
                // presses: Select, then Setup, then MissingConnection.
                for (var i = 0; i < 4 && flow.CurrentPageEnum != InstallerPage.MissingConnection; i++)
                {
                    flow.NextPageCommand.Execute(null);
                    pages.Add(Where(flow));
                }

                Assert.Equal(path, string.Join(" ", pages));
                // The page names itself as next, so Next cannot leave it while the manifest is
                // missing.
                Assert.Equal(InstallerPage.MissingConnection, flow.PeekNextPage);

                // Copying the sample manifest into the empty store gives the retry something to
                // load.
                File.Copy(Path.Combine(Stores.Sample, FileStore.ManifestFileName), Path.Combine(store.Path, FileStore.ManifestFileName));
                var missing = Assert.IsType<MissingConnectionViewModel>(flow.CurrentPage);
                // Awaiting ExecuteAsync directly, rather than calling Execute, makes the test wait
                // for the reload to finish; the command reports true here.
                Assert.True(await ((AsyncCommand<object, bool>)missing.RetryCommand).ExecuteAsync(null));

                // After the retry the flow is on Choose, and its back step skips the
                // missing-connection page, going to Setup or Select as in a flow that loaded at
                // once. The earlier pick survives the reload.
                Assert.Equal(after, Where(flow));
                Assert.NotNull(flow.Manifest);
                Assert.Same(flow.ChooseComponents, flow.CurrentPage);
                Assert.Equal(PrinterModel.SignatureCassetteEVO, flow.SelectedPrinterInstallation.Model);
            }
        }

        /// <summary>
        /// PeekNextPage follows what is scheduled at the moment it is read, so changing a
        /// component's ShouldInstall changes the next page at once.
        /// </summary>
        [Fact]
        public async Task The_install_pages_come_only_for_scheduled_components_and_lead_on_when_nothing_is_scheduled()
        {
            Reset();
            var flow = await StartAsync(Vendor.Torlafen, Stores.Sample);
            Pick(flow, PrinterModel.SignatureCassetteEVO);
            // NavigateToPage jumps straight to a page, so the test needs no walk through Setup.
            flow.NavigateToPage(InstallerPage.Choose);
            Assert.Equal(InstallerPage.InstallDriver, flow.PeekNextPage);
            Unschedule(flow);
            // After Unschedule the driver page drops out of Next, and SelectConnectionType follows
            // Choose.
            Assert.Equal(InstallerPage.SelectConnectionType, flow.PeekNextPage);

            // With nothing scheduled the driver page starts no installer; it leads where Choose leads, and not back.
            flow.NavigateToPage(InstallerPage.InstallDriver);
            Assert.Equal("InstallDriver", Where(flow));
            Assert.Equal(InstallerPage.SelectConnectionType, flow.PeekNextPage);

            flow.NavigateToPage(InstallerPage.UsbPrinterInstallation);
            // The USB page's polling is stopped so it does not run on while the test changes the
            // schedule.
            flow.UsbPrinterInstallation.StopPolling();
            // The sample model carries exactly one post-printer software component, which Single
            // asserts. Turning it on puts InstallSoftware next; turning it off goes straight to
            // Register.
            var updater = flow.SelectedPrinterInstallation.PostPrinterComponents.OfType<SoftwareInformation>().Single();
            updater.ShouldInstall = true;
            Assert.Equal(InstallerPage.InstallSoftware, flow.PeekNextPage);
            updater.ShouldInstall = false;
            Assert.Equal(InstallerPage.Register, flow.PeekNextPage);

            // With nothing scheduled the software page is done at once and moves on by itself.
            Assert.DoesNotContain(Components(flow), c => c.ShouldInstall);
            flow.NavigateToPage(InstallerPage.InstallSoftware);
            Assert.Equal("Register", Where(flow));
            // Moving on leaves the registration page, whose serial-number polling runs only while
            // it is shown.
            flow.NextPage(false);
        }

        [Fact]
        public async Task A_scheduled_PTCreate_puts_its_edition_page_after_Choose()
        {
            // The manifest's models come with no PTCreate title, so the printer here is the test's own.
            var info = new Mock<IPrinterInstallationInfo>();
            info.SetupGet(i => i.Model).Returns(PrinterModel.SignatureCassette);
            // The driver is not scheduled, so Choose has nothing to install but the PTCreate pair.
            info.SetupGet(i => i.DriverComponent).Returns(new DeviceDriverInformation(PrinterModel.SignatureCassette, new Version(1, 0), @"USBPRINT\Test",
                new InstalledDriverInfo("test.inf", "no driver store")) { ShouldInstall = false });
            info.SetupGet(i => i.PostPrinterComponents).Returns(new[] { SoftwareTitle.SnmpPtCreatePro, SoftwareTitle.SnmpPtCreate }
                .Select(t => new SoftwareInformation(t, new Version(1, 0), new InstalledSoftwareInfo("SolleLorTest none " + t), new PrinterModel[0])).ToList());
            var flow = await StartAsync(Vendor.Torlafen, Stores.Sample, info: info.Object);
            Pick(flow, PrinterModel.SignatureCassette);
            flow.NavigateToPage(InstallerPage.Choose);

            // One Next from Choose lands on the edition page that the Choose page built for the
            // pair.
            flow.NextPage(false);

            Assert.Same(flow.ChooseComponents.AllComponentVMs.OfType<PTCreateVersionViewModel>().Single(), flow.CurrentPage);
            Assert.Equal("PTCreateLicense<Choose", Where(flow));
            // From the edition page the flow goes on to the USB page. Back returns to Choose,
            // whose own back step is unchanged.
            Assert.Equal(InstallerPage.UsbPrinterInstallation, flow.PeekNextPage);
            flow.PreviousPage(false);
            Assert.Equal("Choose<Setup", Where(flow));
        }

        /// <summary>
        /// Each row gives a model, the downloads address its Setup page must show, and a second
        /// model whose Setup page must show a different address.
        /// </summary>
        [Theory]
        [InlineData(PrinterModel.SignatureCassetteEVO, "vendor.example/CassetteDownloads", PrinterModel.SignatureSlideEVO)]
        [InlineData(PrinterModel.SignatureSlide, "vendor.example/SlidePrinterDownloads", PrinterModel.SignatureCassette)]
        public async Task The_setup_page_links_the_models_downloads_goes_back_to_Select_and_continues_to_Choose(PrinterModel model, string downloads,
            PrinterModel other)
        {
            var flow = await StartAsync(Vendor.Torlafen, Stores.Sample);
            Pick(flow, model);
            flow.NextPageCommand.Execute(null);
            var setup = Assert.IsType<SetupPrinterVM>(flow.CurrentPage);
            Assert.Equal(downloads, setup.DownloadsPageLocation);

            // Setup's Return goes back to Select, which has no back step, and the following Next
            // builds a new Setup page rather than reusing the old one.
            setup.ReturnCommand.Execute(null);
            Assert.Equal("Select", Where(flow));
            flow.NextPageCommand.Execute(null);
            Assert.NotSame(setup, flow.CurrentPage);

            // After the window's Previous, another model gets its own Setup page.
            flow.PreviousPageCommand.Execute(null);
            Pick(flow, other);
            flow.NextPageCommand.Execute(null);
            Assert.Equal(other, Assert.IsType<SetupPrinterVM>(flow.CurrentPage).Model);
            // The flow's SetupPrinter now refers to the new page, so its address differs from the
            // first model's.
            Assert.NotEqual(downloads, flow.SetupPrinter.DownloadsPageLocation);

            // Finishing Setup moves on to Choose, with Setup as its back step.
            flow.SetupPrinter.SetupFinishedCommand.Execute(null);
            Assert.Equal("Choose<Setup", Where(flow));
        }

        /// <summary>
        /// Either connection type opens its own page, with SelectConnectionType behind it and
        /// Register after it. The page's different-type command returns to the choice, which keeps
        /// the type that was picked.
        /// </summary>
        [Theory]
        [InlineData(PrinterInstallType.USB, InstallerPage.UsbPrinterInstallation)]
        [InlineData(PrinterInstallType.Network, InstallerPage.NetworkPrinterInstallation)]
        public async Task The_connection_type_opens_its_page_which_leads_back_to_the_choice(PrinterInstallType type, InstallerPage page)
        {
            Reset();
            var flow = await ChooseAsync(Vendor.Torlafen, PrinterModel.SignatureSlideEVO);
            flow.NextPage(false);

            flow.SelectConnectionType.SelectInstallTypeCommand.Execute(type);

            Assert.Equal($"{page}<SelectConnectionType", Where(flow));
            Assert.Equal(InstallerPage.Register, flow.PeekNextPage);
            if (type == PrinterInstallType.Network)
            {
                var network = flow.NetworkPrinterInstallation;
                // The network page's command is run only after its scan has reached
                // RefreshPrinters and stopped, so the test does not leave the page mid-scan.
                await WaitUntil(() => network.ScanningStage == NetworkScanStages.RefreshPrinters && !network.IsScanning);
                network.SelectDifferentTypeCommand.Execute(null);
            }
            else
            {
                flow.UsbPrinterInstallation.SelectDifferentTypeCommand.Execute(null);
            }

            Assert.Equal("SelectConnectionType", Where(flow));
            Assert.Equal(type, flow.SelectConnectionType.InstallType);
        }

        [Fact]
        public async Task Skipping_BarTender_shows_continue_which_goes_on_to_registration()
        {
            Reset();
            using (var store = StoreWithBarTenderModels())
            {
                var flow = await ChooseAsync(Vendor.Torlafen, PrinterModel.Advantage4, store.Path);
                flow.NavigateToPage(InstallerPage.BartenderInstall);
                var page = Assert.IsType<BarTenderInstallViewModel>(flow.CurrentPage);
                // Before skipping, only Skip shows. Afterwards Skip hides and Continue shows with
                // the skip message. Continue, run through the page's own navigator, goes on to
                // Register with BartenderInstall as its back step.
                Assert.Equal((true, false), (page.ShowSkipButton, page.ShowContinueButton));

                page.SkipBartenderCommand.Execute(null);

                Assert.Equal((false, true, true), (page.ShowSkipButton, page.ShowContinueButton, page.ShowSkipMessage));
                page.PageNavigator.NextPageCommand.Execute(null);
                Assert.Equal("Register<BartenderInstall", Where(flow));
                // Leaving Register stops its polling.
                flow.NextPage(false);
            }
        }

        /// <summary>
        /// Reads the polling state, serial and registration address from either registration page
        /// type as one tuple, so rows for both page types share the same checks. Any other page
        /// throws, naming the page.
        /// </summary>
        private static (bool polling, string serial, string url) Registration(object page) =>
            page is LinkRegistrationVM link ? (link.IsPollingForSerialNumber, link.SerialNumber, link.RegistrationUrl)
            : page is SyranexRegisterVM syranex ? (syranex.IsPollingForSerialNumber, syranex.SerialNumber, syranex.RegistrationUrl)
            : throw new InvalidOperationException($"{page} is no registration page");

        /// <summary>
        /// Each row names the vendor, the page type it gets, the start of the registration address
        /// and where Next from Register leads.
        /// </summary>
        [Theory]
        [InlineData(Vendor.Torlafen, typeof(LinkRegistrationVM), "printer-maker.example/", "Finish<Register")]
        [InlineData(Vendor.DrariLio, typeof(LinkRegistrationVM), "label-partner.example/", "Finish<Register")]
        [InlineData(Vendor.Syranex, typeof(SyranexRegisterVM), "partner-registration.example/", "SyranexWorkstationInstall<Register")]
        public async Task The_registration_page_polls_for_the_serial_number_only_while_it_is_shown(Vendor oem, Type pageType, string site, string next)
        {
            Reset();
            var flow = await ChooseAsync(oem, PrinterModel.SignatureSlideEVO);
            flow.NavigateToPage(InstallerPage.Register);
            var page = flow.CurrentPage;
            Assert.IsType(pageType, page);
            Assert.StartsWith(site, Registration(page).url);
            Assert.True(Registration(page).polling);

            // Once Next hides the page, its polling must stop within the wait.
            flow.NextPageCommand.Execute(null);
            Assert.Equal(next, Where(flow));
            await WaitUntil(() => !Registration(page).polling);
            // Slide brings up a printer on USB while the page is hidden. After a 1.5 s pause the
            // page still has no serial, so a hidden page does not read one.
            Slide(21, usb: true);
            await Task.Delay(1500);
            Assert.Null(Registration(page).serial);

            ((flow.CurrentPage as FinishViewModel)?.PreviousPageCommand ?? flow.PreviousPageCommand).Execute(null);
            Assert.Same(page, flow.CurrentPage);
            // Shown again, the same page instance polls, reads the printer's serial and then stops
            // polling.
            await WaitUntil(() => Registration(page) is (false, "4101000021", _));
        }

        [Fact]
        public async Task A_serial_number_entered_by_hand_stops_the_polling()
        {
            Reset();
            // The window service is a Moq object whose callback fills the serial dialog's editing
            // field and returns true, as if the user had typed a number and confirmed.
            var windows = new Mock<IWindowService>();
            windows.Setup(w => w.DisplayModalViewModel(It.IsAny<RetrieveSerialNumberVM>()))
                .Callback<object>(dialog => ((RetrieveSerialNumberVM)dialog).SerialNumber_Editing = "1234567890").Returns(true);
            var flow = await ChooseAsync(Vendor.Torlafen, PrinterModel.SignatureSlideEVO, windows: windows.Object);
            flow.NavigateToPage(InstallerPage.Register);
            var page = flow.GenericRegister;
            // Copy is off while the page holds no serial.
            Assert.False(page.CopySerialNumberCommand.CanExecute(null));

            page.OpenManualSerialEntryCommand.Execute(null);

            Assert.Equal("1234567890", page.SerialNumber);
            Assert.True(page.CopySerialNumberCommand.CanExecute(null));
            // A hand-entered serial ends the polling, and leaving the page and returning does not
            // start it again.
            await WaitUntil(() => !page.IsPollingForSerialNumber);
            flow.NextPage(false);
            flow.PreviousPage(false);
            Assert.False(page.IsPollingForSerialNumber);
        }
    }
}
