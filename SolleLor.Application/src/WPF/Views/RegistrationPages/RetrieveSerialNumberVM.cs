/*
 * Backs a modal dialog for entering a printer serial number, with a command that tries to read one
 * from a connected printer. RefreshFromPrinterCommand runs RefreshSerialNumber, which moves
 * RefreshSerialNumberState to InProgress and then to Finished or Failed. On success it writes the
 * value into SerialNumber_Editing, so the bound field shows it. TorlafenRegistrationFormVM reads
 * SerialNumber_Editing after the dialog closes with a true result.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Torlafen.Common.Errors;
using Torlafen.Common.Logging;
using Torlafen.Common.Logging.Helpers;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using Torlafen.Common.UI.WPF.Command.Generic;
using Torlafen.Common.Utilities.IdentificationHelpers;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.InstallPages;
using System.Threading;
using SolleLor.Application.WPF.Views.Installation;
using SolleLor.Application.WPF.Views.Network;
using Torlafen.Print;
using Torlafen.SystemPrinter;

namespace SolleLor.Application.WPF.Views.RegistrationPages
{
    public class RetrieveSerialNumberVM : ViewModelBase
    {
        public RetrieveSerialNumberVM(IPrinterInstallationInfo info, ITrace trace)
        {
            Info = info;
            Trace = trace;
            RefreshFromPrinterCommand = new AsyncCommand<object, bool>(async obj => await RefreshSerialNumber());
        }

        private IPrinterInstallationInfo Info { get; }
        private ITrace Trace { get; }

        private ActionState _refreshSerialNumberState;
        /// <summary>
        /// Starts as null and holds whatever the user typed or the last serial read from the
        /// printer; nothing in this class validates it.
        /// </summary>
        private string _tempSerialNumber = null;

        public ICommand RefreshFromPrinterCommand { get; }
        public ActionState RefreshSerialNumberState
        {
            get { return _refreshSerialNumberState; }
            set
            {
                _refreshSerialNumberState = value;
                OnPropertyChanged();
            }
        }

        public string SerialNumber_Editing
        {
            get { return _tempSerialNumber; }
            set
            {
                _tempSerialNumber = value;
                OnPropertyChanged();
            }
        }

        private async Task<bool> RefreshSerialNumber()
        {
            RefreshSerialNumberState = ActionState.InProgress;
            // No cancellation is possible here because CancellationToken.None is passed. The
            // helper returns null when no usable printer is found, when the read throws a
            // PrinterException, or when the serial is not ten digits.
            var value = await SerialNumberHelper.GetSerialNumberAsync(Info.Printers, Trace, CancellationToken.None);
            // An empty string is treated like null: the state becomes Failed and the typed value
            // is left untouched.
            if (string.IsNullOrEmpty(value))
            {
                RefreshSerialNumberState = ActionState.Failed;
                return false;
            }

            Trace.Info($"Found a serial number. [SerialNumber: {value}]");
            SerialNumber_Editing= value;
            RefreshSerialNumberState = ActionState.Finished;
            return true;
        }
    }
}
