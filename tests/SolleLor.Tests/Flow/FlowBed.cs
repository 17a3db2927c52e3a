using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Moq;
using SolleLor.Application.ViewModel;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF;
using SolleLor.Application.WPF.Views.ComponentPages;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Application.WPF.Views.RegistrationPages;
using SolleLor.Application.WPF.Views.SelectPages;
using SolleLor.Manifest;
using SolleLor.Tests.Install;
using SolleLor.Tests.Printers;
using Torlafen.WEB;
using Xunit;

namespace SolleLor.Tests.Flow
{
    /// <summary>The Select page as the flow sees it (the real one, SelectPrinterVM, holds WPF types).</summary>
    internal sealed class PickedPrinter : ISelectPrinters
    {
        public PrinterModel? SelectedPrinter { get; set; }
    }

    /// <summary>The real ViewModelFactory for every page but Select; optionally a test's own installation info.</summary>
    internal sealed class TestPages : IPageFactory
    {
        private readonly ViewModelFactory _real;
        private readonly IPrinterInstallationInfo _info;

        public TestPages(Vendor oem, string store, IPrinterInstallationInfo info)
        {
            _real = new ViewModelFactory(oem, Stores.Local(store), FileStoreTransferMode.Local, false, PrinterTestBed.Trace, VersionPriority.Release);
            _info = info;
        }

        public ISelectPrinters NewSelectPrinters(IEnumerable<PrinterModel> modelSelection, INavigatePages pages) => new PickedPrinter();

        public ISelectComponentsForPrinter NewSelectComponentsForPrinter(IPrinterInstallationInfo info, INavigatePages pages) =>
            _real.NewSelectComponentsForPrinter(info, pages);

        public IPrinterInstallationInfo NewInstallationInfo(PrinterModel model, VersionPriority priority, InstallerManifest manifest) =>
            _info ?? _real.NewInstallationInfo(model, priority, manifest);
    }

    internal static class FlowBed
    {
        /// <summary>The flow as Startup builds it, over a local file store, once its manifest download has ended.</summary>
        public static async Task<ApplicationFlowViewModel> StartAsync(Vendor oem, string store, bool registration = true,
            IWindowService windows = null, IShutdownApplication shutdown = null, IPrinterInstallationInfo info = null)
        {
            var flow = new ApplicationFlowViewModel(new TestPages(oem, store, info), registration, new ManifestFileParser(),
                shutdown ?? Mock.Of<IShutdownApplication>(),
                new[] { PrinterModel.SignatureCassetteEVO, PrinterModel.SignatureCassette, PrinterModel.SignatureSlideEVO, PrinterModel.SignatureSlide },
                VersionPriority.Release, oem, windows ?? new NullWindowService(), PrinterTestBed.Trace,
                new FileStore(Stores.Local(store), PrinterTestBed.Trace, FileStoreTransferMode.Local));
            await PrinterTestBed.WaitUntil(() => flow.Manifest != null || flow.ManifestError != FileOperationError.None);
            return flow;
        }

        /// <summary>The flow on the Choose page of a model, with nothing scheduled to install.</summary>
        public static async Task<ApplicationFlowViewModel> ChooseAsync(Vendor oem, PrinterModel model, string store = null,
            IWindowService windows = null, IPrinterInstallationInfo info = null)
        {
            var flow = await StartAsync(oem, store ?? Stores.Sample, windows: windows, info: info);
            Pick(flow, model);
            flow.NavigateToPage(InstallerPage.Choose);
            Unschedule(flow);
            return flow;
        }

        public static void Pick(ApplicationFlowViewModel flow, PrinterModel model) => ((PickedPrinter)flow.SelectPrinter).SelectedPrinter = model;

        public static IEnumerable<IInstallationInfo> Components(ApplicationFlowViewModel flow) =>
            new IInstallationInfo[] { flow.SelectedPrinterInstallation.DriverComponent }.Concat(flow.SelectedPrinterInstallation.PostPrinterComponents);

        /// <summary>Unticks every component on the Choose page, so that no install page ever starts an installer.</summary>
        public static void Unschedule(ApplicationFlowViewModel flow)
        {
            foreach (var row in flow.ChooseComponents.AllComponentVMs)
            {
                row.ShouldInstall = false;
            }

            Assert.DoesNotContain(Components(flow), c => c.ShouldInstall);
        }

        /// <summary>The current page, and "&lt;previous" when it has one.</summary>
        public static string Where(ApplicationFlowViewModel flow) =>
            flow.CurrentPageEnum + (flow.PeekPreviousPage is InstallerPage previous ? "<" + previous : "");

        /// <summary>
        /// Presses the window's Next button from Select until there is no next page, unticking every component on
        /// Choose; returns each page passed with its previous page.
        /// </summary>
        public static string Walk(ApplicationFlowViewModel flow, PrinterModel model)
        {
            Pick(flow, model);
            var path = new List<string>();
            for (var i = 0; i < 12; i++)
            {
                path.Add(Where(flow));
                if (flow.CurrentPageEnum == InstallerPage.Choose)
                {
                    Unschedule(flow);
                }

                if (!flow.NextPageCommand.CanExecute(null))
                {
                    break;
                }

                flow.NextPageCommand.Execute(null);
            }

            flow.UsbPrinterInstallation?.StopPolling();
            return string.Join(" ", path);
        }

        /// <summary>A store whose manifest also offers drivers for two BarTender models, Advantage4 (with Ethernet) and Discovery3400.</summary>
        public static TempFolder StoreWithBarTenderModels()
        {
            var store = new TempFolder();
            var entries = string.Concat(new[] { "Advantage4", "Discovery3400" }.Select(m =>
                $"{{ \"Model\": \"{m}\", \"Priority\": \"Release\", \"Version\": \"1.0.0.0\", \"HardwareID\": \"USBPRINT\\\\{m}\", \"InfName\": \"{m}.inf\" }},"));
            var manifest = File.ReadAllText(Path.Combine(Stores.Sample, FileStore.ManifestFileName)).Replace("\"Printers\": [", "\"Printers\": [" + entries);
            File.WriteAllText(Path.Combine(store.Path, FileStore.ManifestFileName), manifest);
            return store;
        }
    }
}
