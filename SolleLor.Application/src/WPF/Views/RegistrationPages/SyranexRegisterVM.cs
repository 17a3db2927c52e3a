/*
 * Drives the Syranex registration page: it polls for the printer's serial number, offers copy and
 * manual entry, and opens one fixed registration address. The constructor starts the first poll.
 * Manual entry and leaving the page cancel it, and a declined dialog or a return to a page with no
 * valid serial starts another. Each poll owns a self-expiring token source, published in
 * SerialNumberThreadCancelTokenSource so CancelSerialNumberPolling can reach it. That field and
 * IsPollingForSerialNumber are both cleared when the poll ends.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.Navigation;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SolleLor.Application.WPF.Views.RegistrationPages
{
    public class SyranexRegisterVM : ViewModelBase, IPageViewModel
    {
        public SyranexRegisterVM(IPrinterInstallationInfo info, INavigatePages pages, IWindowService windowService, ITrace trace)
        {
            Info = info;
            PageNavigator = pages;
            WindowService = windowService;
            Trace = trace;

            OpenRegistrationCommand = new RelayCommand(_ => OpenRegistrationWebpage());
            OpenManualSerialEntryCommand = new RelayCommand(_ => DoManualSerialEntry());
            // Enabled only while the serial is valid; the SerialNumber setter raises
            // CanExecuteChanged to refresh it.
            CopySerialNumberCommand = new RelayCommand(_ => { Clipboard.SetText(SerialNumber); }, _ => HasValidSerialNumber);

            // Not awaited, so a guard exception faults the returned task rather than the
            // constructor.
            PollForSerialNumber();
        }

        public ITrace Trace { get; }
        public IPrinterInstallationInfo Info { get; }
        public INavigatePages PageNavigator { get; }
        public IWindowService WindowService { get; }

        public ICommand CopySerialNumberCommand { get; }
        public ICommand OpenManualSerialEntryCommand { get; }
        public ICommand OpenRegistrationCommand { get; }

        public bool HasValidSerialNumber => SerialNumberHelper.IsValidSerial(SerialNumber);

        public bool IsPollingForSerialNumber { get; private set; }

        public string RegistrationUrl => "partner-registration.example/register";

        private string _serialNumber;
        public string SerialNumber
        {
            get => _serialNumber;
            set
            {
                // Equal values raise no notifications, so a poll that returns the current serial
                // changes nothing.
                if (value != _serialNumber)
                {
                    _serialNumber = value;
                    OnPropertyChanged(nameof(SerialNumber));
                    CopySerialNumberCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Holds the running poll's source only while that poll runs, and is null otherwise.
        /// </summary>
        private CancellationTokenSource SerialNumberThreadCancelTokenSource { get; set; }

        public void DoManualSerialEntry()
        {
            // Cancels first, so a running poll is asked to stop before the modal dialog takes
            // over.
            CancelSerialNumberPolling();
            var serialVM = new RetrieveSerialNumberVM(Info, Trace);
            var result = WindowService.DisplayModalViewModel(serialVM);
            // A false or null dialog result restarts polling instead of keeping the typed value.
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
            // Because the method is async, these guards fault the returned task; OnNavigateTo
            // checks the same conditions before calling.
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
                // Cancels itself after one minute, which bounds each poll even if nothing else
                // cancels it. It is disposed when the poll ends.
                using var cancelSource = new CancellationTokenSource(TimeSpan.FromMinutes(1));
                // Published so CancelSerialNumberPolling can cancel this poll from manual entry or
                // navigation.
                SerialNumberThreadCancelTokenSource = cancelSource;
                var newSerialNumber = await SerialNumberHelper.PollForSerialNumberAsync(Info.Printers, Trace, SerialNumberThreadCancelTokenSource.Token);
                // Null or empty means nothing was found, and SerialNumber keeps its value.
                if (string.IsNullOrEmpty(newSerialNumber))
                {
                    return false;
                }

                SerialNumber = newSerialNumber;
                return true;
            }
            finally
            {
                // Cleared in finally so that OnNavigateTo can restart polling after a timeout, a
                // cancellation or an exception. The disposed source is dropped too.
                IsPollingForSerialNumber = false;
                SerialNumberThreadCancelTokenSource = null;
            }
        }

        private void CancelSerialNumberPolling()
        {
            Trace.Info("Cancelling serial number polling.");
            // Null when no poll is running, in which case the call only logs.
            SerialNumberThreadCancelTokenSource?.Cancel();
            SerialNumberThreadCancelTokenSource = null;
        }

        public void OnNavigateTo()
        {
            if (!HasValidSerialNumber && !IsPollingForSerialNumber)
            {
                PollForSerialNumber();
            }
        }

        public void OnNavigateAway()
        {
            // Leaving the page stops polling, and OnNavigateTo starts it again if the serial is
            // still invalid.
            CancelSerialNumberPolling();
        }
    }
}
