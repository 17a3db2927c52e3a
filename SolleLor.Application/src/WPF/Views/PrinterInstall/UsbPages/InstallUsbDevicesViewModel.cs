/*
 * Drives the USB install page. It builds a printer collection from the installation's
 * registration, refreshes its USB printers by polling, and mirrors added and removed printers into
 * InstalledPrinters. After each change it recomputes InstallStatus. Finishing is allowed once any
 * printer is online or the user has acknowledged that all are offline, and the commands'
 * CanExecute is raised again whenever either input changes. StartPolling must be called to begin
 * refreshing; both navigation commands stop polling before they leave the page. A printer that
 * arrives with a print queue also has advanced printing features turned off.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using Torlafen.Common.UI.WPF.MVVM;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages;
using Torlafen.Print;
using Torlafen.SystemPrinter;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SolleLor.Application.WPF.Views.PrinterInstall.UsbPages
{
    public class InstallUsbDevicesViewModel : ViewModelBase
    {
        public InstallUsbDevicesViewModel(IPrinterInstallationInfo info, INavigatePages navigator, ITrace trace)
        {
            Navigator = navigator;
            Trace = trace;
            // The next page is read once here, not each time it is bound.
            NextPage = Navigator.PeekNextPage;
            Model = info.Model;
            Printers = PrinterCollection.Builder.FromRegistrations(info.Registration).WithTracing(Trace.TraceSource).Build();
            Printers.PrinterAdded += Printers_PrinterAdded;
            Printers.PrinterRemoved += Printers_PrinterRemoved;
            // Starting at AllOffline means Acknowledge is executable and Finish is not until the
            // first refresh sets the real status.
            InstallStatus = UsbPrinterInstallsStatus.AllOffline;

            // RefreshPrinters is the polling callback, so each tick refreshes USB printers and
            // recomputes InstallStatus.
            RefreshPolling = new PollingTimer("Install USB Refresh", RefreshPrinters, 1000);
            // Going back to choose another connection type is offered only when the model has
            // Ethernet, and polling stops first.
            SelectDifferentTypeCommand = new RelayCommand(_ => { StopPolling(); Navigator.PreviousPage(false); }, _ => info.HasEthernet);
            // Acknowledging is possible once and only while no printer is online.
            AcknowledgeOfflineCommand = new RelayCommand(_ => AcknowledgeOffline(), _ => !OfflinePrintersAcknowledged && InstallStatus != UsbPrinterInstallsStatus.AnyOnline);
            FinishUsbInstallCommand = new RelayCommand(_ => FinishUsbInstall(), _ => CanFinishInstallation);
        }

        #region Fields and Properties

        private INavigatePages Navigator { get; }
        private IPrinterCollection Printers { get; }
        private PollingTimer RefreshPolling { get; }
        private ITrace Trace { get; }
        public ICommand AcknowledgeOfflineCommand { get; }
        public ICommand FinishUsbInstallCommand { get; }

        public ObservableCollection<UsbPrinterViewModel> InstalledPrinters { get; } = new ObservableCollection<UsbPrinterViewModel>();

        private UsbPrinterInstallsStatus _installStatus;

        public UsbPrinterInstallsStatus InstallStatus
        {
            get { return _installStatus; }
            set
            {
                // Both commands' CanExecute predicates read InstallStatus, so both are raised
                // again on every real change.
                if (_installStatus != value)
                {
                    _installStatus = value;
                    OnPropertyChanged(nameof(InstallStatus));
                    AcknowledgeOfflineCommand.RaiseCanExecuteChanged();
                    FinishUsbInstallCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand SelectDifferentTypeCommand { get; }
        private IInteractionService Interaction { get; } = new Win32InteractionService();
        public PrinterModel Model { get; }
        public InstallerPage? NextPage { get; }
        private bool CanFinishInstallation => InstallStatus == UsbPrinterInstallsStatus.AnyOnline || OfflinePrintersAcknowledged;

        private bool OfflinePrintersAcknowledged { get; set; }

        #endregion Fields and Properties

        #region Public Methods

        public void StartPolling()
        {
            // One refresh runs immediately so the list fills without waiting for the first timer
            // interval.
            RefreshPrinters();
            RefreshPolling.Start();
        }

        public void StopPolling()
        {
            RefreshPolling.Stop();
        }

        #endregion Public Methods

        #region Private Methods

        private void AcknowledgeOffline()
        {
            // CanFinishInstallation reads this flag, so both commands are re-evaluated right after
            // it is set.
            OfflinePrintersAcknowledged = true;
            AcknowledgeOfflineCommand.RaiseCanExecuteChanged();
            FinishUsbInstallCommand.RaiseCanExecuteChanged();
        }

        private void FinishUsbInstall()
        {
            StopPolling();
            Navigator.NextPage(false);
        }

        private UsbPrinterInstallsStatus GetStatus()
        {
            // Online wins over count: two printers with one online give AnyOnline, two offline
            // give AllOffline, and none give NoneFound.
            if (InstalledPrinters.Any(p => p.IsOnline))
            {
                return UsbPrinterInstallsStatus.AnyOnline;
            }
            else if (InstalledPrinters.Any())
            {
                return UsbPrinterInstallsStatus.AllOffline;
            }
            else
            {
                return UsbPrinterInstallsStatus.NoneFound;
            }
        }

        private void Printers_PrinterAdded(object sender, ITorlafenPrinter printer)
        {
            // The collection is bound to the view, so it is changed through the dispatcher rather
            // than on the event's thread.
            Interaction.Dispatch(() => { InstalledPrinters.Add(new UsbPrinterViewModel(printer)); });

            if (printer.PrintQueue != null)
            {
                try
                {
                    QueueSettings queue = new QueueSettings(printer.PrintQueue.Instance);
                    PrinterAdvancedAttribute attr = queue.GetAttributes();
                    // Only a queue with the feature enabled is rewritten; the log shows both
                    // registry values in hex. Any failure is logged and does not stop the printer
                    // from being listed.
                    if (attr.AdvancedPrintingFeaturesEnabled)
                    {
                        PrinterAdvancedAttribute targetAttr = attr.WithAdvancedPrintingFeatures(false);
                        Trace.Info("Advanced printing features were enabled. Disabling now." +
                            $" [CurrentValue: {attr.ToRegistryValue():X}]" +
                            $" [Target: {targetAttr.ToRegistryValue():X}]" +
                            $" [PrintQueue: {printer.PrintQueue}]");
                        queue.SetAttributes(targetAttr);
                    }
                }
                catch (Exception ex)
                {
                    Trace.Warning(ExceptionMessage.Handled(ex, "Failed to disable advanced printing features."));
                }
            }

            InstallStatus = GetStatus();
        }

        private void Printers_PrinterRemoved(object sender, ITorlafenPrinter printer)
        {
            Interaction.Dispatch(() =>
            {
                // Printers are matched by reference; if none matches, FirstOrDefault gives null
                // and Remove does nothing.
                var usbPrinterVM = InstalledPrinters.FirstOrDefault(u => u.Printer == printer);
                InstalledPrinters.Remove(usbPrinterVM);
            });
            InstallStatus = GetStatus();
        }

        private async Task RefreshPrinters()
        {
            await Printers.RefreshUsbPrintersAsync();
            InstallStatus = GetStatus();
        }

        #endregion Private Methods
    }
}
