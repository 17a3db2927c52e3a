/*
 * Drives a registration page that finds the printer's serial number, lets the user copy it or type
 * it by hand, and opens the vendor's registration site. Polling starts in the constructor and runs
 * through SerialNumberHelper under a token source that cancels itself after one minute.
 * IsPollingForSerialNumber and the token source are the shared state. Manual entry and leaving the
 * page cancel the current poll. A declined dialog, or a return to the page with no valid serial,
 * starts a new poll. A found or entered serial updates SerialNumber, which re-enables the copy
 * command.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.Navigation;
using Torlafen.WEB;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SolleLor.Application.WPF.Views.RegistrationPages
{
    public class LinkRegistrationVM : ViewModelBase, IPageViewModel
    {
        public LinkRegistrationVM(IPrinterInstallationInfo info, Vendor oem, INavigatePages pages, IWindowService windowService, ITrace trace)
        {
            Info = info;
            Oem = oem;
            PageNavigator = pages;
            WindowService = windowService;
            Trace = trace;

            OpenRegistrationCommand = new RelayCommand(_ => OpenRegistrationWebpage());
            OpenManualSerialEntryCommand = new RelayCommand(_ => DoManualSerialEntry());
            // Copying is enabled only while HasValidSerialNumber holds, and the SerialNumber
            // setter re-raises CanExecuteChanged so the button follows each change.
            CopySerialNumberCommand = new RelayCommand(_ => { Clipboard.SetText(SerialNumber); }, _ => HasValidSerialNumber);

            // The task is not awaited, so a guard exception in PollForSerialNumber faults that
            // task instead of leaving the constructor.
            PollForSerialNumber();
        }

        public Vendor Oem { get; }
        public IPrinterInstallationInfo Info { get; }
        public INavigatePages PageNavigator { get; }
        public ITrace Trace { get; }
        public IWindowService WindowService { get; }

        public ICommand CopySerialNumberCommand { get; }
        public ICommand OpenManualSerialEntryCommand { get; }
        public ICommand OpenRegistrationCommand { get; }

        public bool HasValidSerialNumber => SerialNumberHelper.IsValidSerial(SerialNumber);

        /// <summary>
        /// True only from the start of a poll until its finally block runs, whatever the outcome.
        /// </summary>
        public bool IsPollingForSerialNumber { get; private set; }

        public string RegistrationUrl
        {
            get
            {
                // Only Torlafen and DrariLio have an address. Any other vendor throws here, which
                // makes OpenRegistrationWebpage throw too.
                switch (Oem)
                {
                    case Vendor.Torlafen:
                        return "printer-maker.example/product-registration";
                    case Vendor.DrariLio:
                        return "label-partner.example/Support/IDSolutions/Registration";
                    default:
                        throw new ArgumentOutOfRangeException($"Cannot get registration URL from Vendor = {Oem}");
                }
            }
        }

        private string _serialNumber;
        public string SerialNumber
        {
            get => _serialNumber;
            set
            {
                // Skipping equal values avoids redundant change notifications when a poll returns
                // the serial already shown.
                if (value != _serialNumber)
                {
                    _serialNumber = value;
                    OnPropertyChanged(nameof(SerialNumber));
                    CopySerialNumberCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Each poll replaces this with a new source, and CancelSerialNumberPolling cancels and
        /// clears it.
        /// </summary>
        private CancellationTokenSource SerialNumberThreadCancelTokenSource { get; set; }

        public void DoManualSerialEntry()
        {
            CancelSerialNumberPolling();
            var serialVM = new RetrieveSerialNumberVM(Info, Trace);
            var result = WindowService.DisplayModalViewModel(serialVM);
            // Only an explicit true accepts the typed serial; a false or null dialog result goes
            // back to polling.
            if (result.HasValue && result.Value)
            {
                SerialNumber = serialVM.SerialNumber_Editing;
            }
            else
            {
                PollForSerialNumber();
            }
        }

        public void OpenRegistrationWebpage()
        {
            Process.Start("http://www." + RegistrationUrl);
        }

        public async Task<bool> PollForSerialNumber()
        {
            if (IsPollingForSerialNumber)
            {
                throw new InvalidOperationException($"{Info.Model} already polling for serial number");
            }
            else if (HasValidSerialNumber)
            {
                throw new InvalidOperationException($"{Info.Model} already has a valid serial number");
            }

            IsPollingForSerialNumber = true;
            try
            {
                SerialNumberThreadCancelTokenSource = new CancellationTokenSource(TimeSpan.FromMinutes(1));
                var newSerialNumber = await SerialNumberHelper.PollForSerialNumberAsync(Info.Printers, Trace, SerialNumberThreadCancelTokenSource.Token);
                // A null or empty result leaves SerialNumber as it was and reports false.
                if (string.IsNullOrEmpty(newSerialNumber))
                {
                    return false;
                }

                SerialNumber = newSerialNumber;
                return true;
            }
            finally
            {
                IsPollingForSerialNumber = false;
            }
        }

        private void CancelSerialNumberPolling()
        {
            Trace.Info("Cancelling serial number polling.");
            // The null check covers a page that never polled or was already cancelled, and
            // clearing the field means a repeat call only logs.
            SerialNumberThreadCancelTokenSource?.Cancel();
            SerialNumberThreadCancelTokenSource = null;
        }

        public void OnNavigateAway()
        {
            CancelSerialNumberPolling();
        }

        public void OnNavigateTo()
        {
            // Both checks repeat PollForSerialNumber's guards, so returning to the page does not
            // fault a new poll.
            if (!HasValidSerialNumber && !IsPollingForSerialNumber)
            {
                PollForSerialNumber();
            }
        }
    }
}
