using SolleLor.Application.WPF.Properties;
using SolleLor.Application.WPF.Views.Navigation;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Input;

namespace SolleLor.Application.WPF.Views.SetupPages
{
    /// <summary>
    /// Manages the behavior of the setup completion of the installation process.
    /// </summary>
    public class SetupPrinterVM : ViewModelBase
    {
        /// <summary>
        /// Construction throws ArgumentOutOfRangeException for any model with no downloads mapping.
        /// </summary>
        public SetupPrinterVM(PrinterModel model, INavigatePages pages, ITrace trace)
        {
            Model = model;
            PageNavigator = pages;
            Trace = trace;

            // Return and SetupFinished ignore the command parameter.
            ReturnCommand = new RelayCommand(Return);
            SetupFinishedCommand = new RelayCommand(SetupFinished);

            // This is resolved once, here. The RTTLX610 link follows CurrentCulture at this
            // moment, so a later language change does not alter it.
            DownloadsPageLocation = GetDownloadsPageLocation(Model);
            OpenDownloadsPageCommand = new RelayCommand((object obj) => { OpenDownloadsPage(); });
        }

        /// <summary>
        /// Gets the model/type of the printer.
        /// </summary>
        public PrinterModel Model { get; }

        /// <summary>
        /// Gets the page navigator.
        /// </summary>
        public INavigatePages PageNavigator { get; }

        /// <summary>
        /// Gets the trace.
        /// </summary>
        public ITrace Trace { get; }

        /// <summary>
        /// Gets the open downloads page command.
        /// </summary>
        public ICommand OpenDownloadsPageCommand { get; }

        /// <summary>
        /// Gets the return command.
        /// </summary>
        public ICommand ReturnCommand { get; }

        /// <summary>
        /// Gets the setup is finished command.
        /// </summary>
        public ICommand SetupFinishedCommand { get; }

        /// <summary>
        /// Gets the downloads page location.
        /// </summary>
        public string DownloadsPageLocation { get; }

        /// <summary>
        /// Gets the download page location for the given printer model.
        /// </summary>
        private static string GetDownloadsPageLocation(PrinterModel model) 
            => model switch
            {
                PrinterModel.Catalyst => "vendor.example/CatalystDownloads",
                PrinterModel.LPM => "vendor.example/CassetteDownloads",
                PrinterModel.SignatureSeries => "vendor.example/CassetteDownloads",
                PrinterModel.SignatureCassette or PrinterModel.SignatureCassetteEVO => "vendor.example/CassetteDownloads",
                PrinterModel.SignatureSlide or PrinterModel.SignatureSlideEVO => "vendor.example/SlidePrinterDownloads",
                PrinterModel.DiscPublisher_SR600 => "vendor.example/SlidePrinterDownloads",
                PrinterModel.SignatureSeries_SR600 => "vendor.example/SlidePrinterDownloads",
                PrinterModel.Trieste => "vendor.example/EddieDownloads",
                PrinterModel.Panama => "vendor.example/ip60downloads",
                PrinterModel.LX500 => "vendor.example/lx500downloads",
                PrinterModel.LX500_USB => "vendor.example/lx500downloads",
                PrinterModel.LX600 => "vendor.example/lx600downloads",
                PrinterModel.Japan_10th_Anniversary => "vendor-jp.example/clp-v8",
                PrinterModel.RTTLX610 => IsJapaneseApplication() ? "vendor-jp.example/support" : "vendor.example/lx610downloads",
                PrinterModel.LX910 => "vendor.example/lx910downloads",
                PrinterModel.LX3000 => "vendor.example/LX3000Downloads",
                PrinterModel.iColor200 => "labelbrand.example/products/icolor200",
                PrinterModel.iColor250 => "labelbrand.example/products/icolor250",
                PrinterModel.LX900P => "partner.example/support/id-solutions/printers",
                PrinterModel.LX820 => "todo",
                PrinterModel.LX830 => "todo",
                _ => throw new ArgumentOutOfRangeException(nameof(model)),
            };

        /// <summary>
        /// Returns <c>true</c> when the current application culture is "ja-JP"; otherwise, <c>false</c>.
        /// </summary>
        private static bool IsJapaneseApplication() => CultureInfo.CurrentCulture.Name == "ja-JP";

        /// <summary>
        /// Open the downloads page in the users default browser.
        /// </summary>
        private void OpenDownloadsPage()
        {
            string url = "https://www." + DownloadsPageLocation;

            Trace.Info($"Opening setup instructions web resource. [Uri: {url}]");

            // On .NET Framework, a URL passed to Process.Start goes through the shell to the
            // default browser. A null return means no new process was started; it is only logged,
            // not thrown.
            if (Process.Start(url) == null)
            {
                Trace.Warning($"Failed to open instructions web resource. [Uri: {url}]");
            }
        }

        /// <summary>
        /// Return to the previous page command.
        /// </summary>
        private void Return(object obj)
        {
            // Goes back one page in the wizard.
            PageNavigator.PreviousPage(true);
        }

        /// <summary>
        /// Navigate to the next page command.
        /// </summary>
        private void SetupFinished(object obj)
        {
            // Moves forward from the setup completion page.
            PageNavigator.NextPage(false);
        }
    }
}
