/*
 * Base for the pages that collect install details for one discovered network device, holding the
 * description and print-queue name the user edits. Each property setter checks its value and
 * records the errors in ErrorProvider. The class exposes ErrorProvider through
 * INotifyDataErrorInfo so the view can show those errors. SetDescriptionCommand refreshes the
 * device's status and then sends the edited description to it. Subclasses supply Cancel and
 * InstallPrinter, and do their work through DeviceInstaller and OnInstallerRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using Torlafen.Common.UI.WPF.Command.Generic;
using SolleLor.Application.ViewModel;
using Torlafen.Print.Modules;

namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public abstract class InstallDetailsViewModel : ViewModelBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Raised only through OnInstallerRequest, which lets subclasses pass options to any
        /// listener.
        /// </summary>
        internal event EventHandler<InstallerRequestOptions> InstallerRequest;

        private string description;
        private string printerName;
        private bool _DisplayPrinterUnavailable;

        protected InstallDetailsViewModel(DiscoveredNetworkDeviceViewModel device, IDriverInfo driverInfo, ITrace trace)
        {
            Device = device;
            DriverInfo = driverInfo;
            Trace = trace;
            DeviceInstaller = new NetworkDeviceInstaller(Trace);
            Description = device.Description;
            // The default queue name is the driver name followed by the device name in
            // parentheses, which is why the name check allows parentheses.
            PrinterName = $"{DriverInfo.DriverName} ({device.DeviceName})";
            // Enabled only while the edited description differs from the device's and no update is
            // running.
            SetDescriptionCommand = new AsyncCommand<object, bool>(SetDescriptionAsync, _ => Description != Device.Description && !IsSettingDescription);
        }

        public DictionaryDataErrorProvider<InputErrors> ErrorProvider { get; } = new DictionaryDataErrorProvider<InputErrors>();
        public DiscoveredNetworkDeviceViewModel Device { get; set; }
        public ICommand SetDescriptionCommand { get; }
        protected NetworkDeviceInstaller DeviceInstaller { get; }
        private bool IsSettingDescription { get; set; }
        protected IDriverInfo DriverInfo { get; }
        protected ITrace Trace { get; }

        public bool DisplayPrinterUnavailable {
            get => _DisplayPrinterUnavailable;
            set {
                _DisplayPrinterUnavailable = value;
                OnPropertyChanged(nameof(DisplayPrinterUnavailable));
            }
        }

        public string Description {
            get => description;
            set {
                description = value;
                // Errors are cleared first so they reflect only the latest value; one value can
                // carry both TooLong and InvalidCharacter.
                ErrorProvider.ClearErrors(nameof(Description));
                // Descriptions are limited to 64 characters and to ASCII.
                if (description.Length > 64)
                {
                    ErrorProvider.AddError(nameof(Description), InputErrors.TooLong);
                }

                if (HasNonASCIIChars(description))
                {
                    ErrorProvider.AddError(nameof(Description), InputErrors.InvalidCharacter);
                }

                OnPropertyChanged(nameof(Description));
            }
        }

        public string PrinterName {
            get => printerName;
            set {
                printerName = value;
                ErrorProvider.ClearErrors(nameof(PrinterName));
                // Queue names may be up to 255 characters and may not contain a backslash or a
                // comma; all other characters pass.
                if (printerName.Length > 255)
                {
                    ErrorProvider.AddError(nameof(PrinterName), InputErrors.TooLong);
                }
                if (printerName.Any(c => (c == '\\') || (c == ',' ))) // parenthesis are valid because of the name we set above
                {
                    ErrorProvider.AddError(nameof(PrinterName), InputErrors.InvalidCharacter);
                }

                OnPropertyChanged(nameof(PrinterName));
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged {
            // Subscriptions are forwarded to ErrorProvider, which raises the event when the errors
            // change.
            add => ErrorProvider.ErrorsChanged += value;
            remove => ErrorProvider.ErrorsChanged -= value;
        }

        public bool HasErrors => ErrorProvider.HasErrors;

        public IEnumerable GetErrors(string propertyName)
        {
            return ErrorProvider.GetErrors(propertyName);
        }

        protected void OnInstallerRequest(InstallerRequestOptions options)
        {
            InstallerRequest?.Invoke(this, options);
        }

        private static bool HasNonASCIIChars(string str)
        {
            // Each ASCII char encodes to one UTF-8 byte and any other char to two or more bytes,
            // so the counts match only for pure ASCII; e.g. "café" has 4 chars but 5 bytes.
            return Encoding.UTF8.GetByteCount(str) != str.Length;
        }

        internal abstract void Cancel();
        internal abstract void InstallPrinter();

        private async Task<bool> SetDescriptionAsync(object parameter)
        {
            if (IsSettingDescription)
            {
                // we shouldn't hit this call since the ICommand should disable us.
                return false;
            }

            // Skips the device round trip when nothing has changed.
            if (Device.Description == Description)
            {
                // Setting the description to its current value
                // Do nothing
                return true;
            }
            // The flag plus the CanExecute refresh disable the command while the update runs; the
            // finally block undoes both, even if the status update throws.
            IsSettingDescription = true;
            SetDescriptionCommand.RaiseCanExecuteChanged();

            try
            {
                // The status is refreshed first so that CanSendCommands reflects the printer's
                // current state.
                await Device.Printer.UpdateStatusAsync();

                if (Device.CanSendCommands == false)
                {
                    // For an unavailable printer the flag is set and false is returned without
                    // sending the description; a later successful attempt clears the flag.
                    DisplayPrinterUnavailable = true;
                    return false;
                }

                DisplayPrinterUnavailable = false;

                return await Device.SetPrinterDescription(Description);
            }
            finally
            {
                IsSettingDescription = false;
                SetDescriptionCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
