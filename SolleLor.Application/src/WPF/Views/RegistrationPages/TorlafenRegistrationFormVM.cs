/*
 * View model for a printer registration form whose fields write straight into a
 * RegistrationRecordBuilder that is later sent to Zoho Creator. Each text field is a
 * StringZohoFormElement wrapping one builder entry with a required flag. The product family,
 * printer, industry and e-mail opt-in values go through the builder's own members. Construction
 * sets defaults, picks the product family from the printer model and starts a serial number poll;
 * manual entry cancels that poll and restarts it if the dialog is not confirmed.
 * SubmitRegistration posts the builder and, on rejection, runs CheckErrors on every form element
 * property.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using Torlafen.Common.UI.WPF.Command.Generic;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.InstallPages;
using Torlafen.Zoho;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SolleLor.Application.WPF.Views.RegistrationPages
{
    public class TorlafenRegistrationFormVM : ViewModelBase
    {
        public TorlafenRegistrationFormVM(RegistrationRecordBuilder registrationBuilder, IWindowService windowService, IPrinterInstallationInfo info, ITrace trace)
        {
            RegistrationBuilder = registrationBuilder;
            WindowService = windowService;
            Info = info;
            Trace = trace;

            // These flags drive both IsValid and CheckErrors. Line2, Comments, Company,
            // PhoneNumber and Title are optional, and every other field is required.
            Address_Country = new StringZohoFormElement(RegistrationBuilder.Address.Country, true);
            Address_DistrictCity = new StringZohoFormElement(RegistrationBuilder.Address.DistrictCity, true);
            Address_Line1 = new StringZohoFormElement(RegistrationBuilder.Address.Line1, true);
            Address_Line2 = new StringZohoFormElement(RegistrationBuilder.Address.Line2, false);
            Address_PostalCode = new StringZohoFormElement(RegistrationBuilder.Address.PostalCode, true);
            Address_StateProvince = new StringZohoFormElement(RegistrationBuilder.Address.StateProvince, true);

            Comments = new StringZohoFormElement(RegistrationBuilder.Comments, false);
            Company = new StringZohoFormElement(RegistrationBuilder.Company, false);
            Email = new StringZohoFormElement(RegistrationBuilder.Email, true);
            Name_First = new StringZohoFormElement(RegistrationBuilder.Name.First, true);
            Name_Last = new StringZohoFormElement(RegistrationBuilder.Name.Last, true);
            PhoneNumber = new StringZohoFormElement(RegistrationBuilder.PhoneNumber, false);
            SerialNumber = new StringZohoFormElement(RegistrationBuilder.SerialNumber, true);
            Title = new StringZohoFormElement(RegistrationBuilder.Title, false);

            OpenManualSerialEntryCommand = new RelayCommand(_ => DoManualSerialEntry());
            // CanExecute refuses to start a poll while IsPollingForSerialNumber is true, because
            // PollForSerialNumber throws if it is called during one.
            StartPollingSerialNumberCommand = new AsyncCommand<object, bool>(async _ => await PollForSerialNumber(), _ => !IsPollingForSerialNumber);
            CancelSerialNumberPollingCommand = new RelayCommand(_ => CancelSerialNumberPolling());
            // Defaults come first, so the opt-in and product family are set before the poll
            // begins.
            SetDefaultEntries();

            // The returned task is not awaited. The call runs up to its first await and returns.
            // Any exception, including a TaskCanceledException at the end of the poll, stays
            // inside the discarded task and never reaches the constructor.
            PollForSerialNumber();
        }

        public IPrinterInstallationInfo Info { get; }
        public PrinterModel PrinterModel => Info.Model;
        public RegistrationRecordBuilder RegistrationBuilder { get; private set; }
        public ITrace Trace { get; }
        public IWindowService WindowService { get; }

        public ICommand CancelSerialNumberPollingCommand { get; }
        public ICommand OpenManualSerialEntryCommand { get; }
        public ICommand StartPollingSerialNumberCommand { get; }

        public StringZohoFormElement Address_Country { get; }
        public StringZohoFormElement Address_DistrictCity { get; }
        public StringZohoFormElement Address_Line1 { get; }
        public StringZohoFormElement Address_Line2 { get; }
        public StringZohoFormElement Address_PostalCode { get; }
        public StringZohoFormElement Address_StateProvince { get; }
        public StringZohoFormElement Comments { get; }
        public StringZohoFormElement Company { get; }
        public StringZohoFormElement Email { get; }

        public string Industry_Selected
        {
            get
            {
                // A null SelectedIndustry gives null, which leaves the bound selection empty.
                return RegistrationBuilder.ProductFamily.SelectedIndustry?.Value;
            }
            set
            {
                RegistrationBuilder.ProductFamily.SelectIndustry(value);
                OnPropertyChanged();
            }
        }

        public IEnumerable<string> Industry_Selection => RegistrationBuilder.ProductFamily.IndustrySelection;

        public StringZohoFormElement Name_First { get; }
        public StringZohoFormElement Name_Last { get; }
        public StringZohoFormElement PhoneNumber { get; }

        public string Printer_Selected
        {
            get
            {
                return RegistrationBuilder.ProductFamily.SelectedPrinter?.Value;
            }
            set
            {
                RegistrationBuilder.ProductFamily.SelectPrinter(value);
                OnPropertyChanged();
            }
        }

        public IEnumerable<string> Printer_Selection => RegistrationBuilder.ProductFamily.PrinterSelection;

        public ProductFamily ProductFamily_Selected
        {
            get
            {
                return RegistrationBuilder.ProductFamily.SelectedProductFamily;
            }
            set
            {
                // The builder derives the printer and industry lists from the chosen family, so
                // both list properties are raised again for the view to re-read them.
                RegistrationBuilder.ProductFamily.SelectProductFamily(value);
                OnPropertyChanged();
                OnPropertyChanged(nameof(Printer_Selection));
                OnPropertyChanged(nameof(Industry_Selection));
            }
        }

        public IEnumerable<ProductFamily> ProductFamily_Selection => RegistrationBuilder.ProductFamily.ProductSelection;

        public bool? ReceiveEmailsOptIn
        {
            get
            {
                // The builder stores the opt-in as text; the setter writes "True", "False" or
                // null, which bool.Parse or the null check reads back.
                var val = RegistrationBuilder.ReceiveEmailsOptIn.Value;
                return val != null ? (bool?)bool.Parse(val) : null;
            }
            set
            {
                RegistrationBuilder.ReceiveEmailsOptIn.Value = value?.ToString();
                OnPropertyChanged();
            }
        }

        public StringZohoFormElement SerialNumber { get; }
        public StringZohoFormElement Title { get; }

        /// <summary>
        /// Returns true only when the service reports success. A rejection or any exception is
        /// logged and returns false, so callers do not need a catch.
        /// </summary>
        public async Task<bool> SubmitRegistration(object arg)
        {
            Trace.Info("Submitting Zoho Registration");
            try
            {
                var result = await new ZohoCreatorApi(new HttpClient()).AddRecord(RegistrationBuilder);
                if (result.Success)
                {
                    Trace.Info("Registeration completed successfully.");
                    return true;
                }

                // Reflection picks up every public property typed as ZohoFormElement or a
                // subclass, so a new StringZohoFormElement property is checked without extra code.
                // Fields and non-public properties are not picked up.
                var properties = GetType().GetProperties()
                    // Get public properties that are form elements and check them for errors.
                    .Where(p => p.PropertyType.IsSubclassOf(typeof(ZohoFormElement)) || p.PropertyType.IsEquivalentTo(typeof(ZohoFormElement)));

                foreach (var property in properties)
                {
                    var value = (ZohoFormElement)property.GetValue(this);
                    // The returned bool is ignored; each element sets its own HasErrors and
                    // ErrorValue, which raise change notifications.
                    value.CheckErrors();
                }

                Trace.Warning($"Failed to register printer.Error Message: {GetEnumerableString(result.StatusList)}");
                return false;
            }
            catch (Exception e)
            {
                Trace.Error(ExceptionMessage.Handled(e, "Unexpected exception encountered submitting zoho registration"));
                return false;
            }
        }

        /// <summary>
        /// Joins the items with ", ", so A, B, C becomes "A, B, C". On an empty sequence, Aggregate
        /// without a seed throws InvalidOperationException, which SubmitRegistration's catch turns
        /// into a logged error and false.
        /// </summary>
        private static string GetEnumerableString<T>(IEnumerable<T> e)
            => e.Select(p => p.ToString()).Aggregate((s, a) => $"{s}, {a}");

        private void SelectProductFamilies(RegistrationRecordBuilder builder)
        {
            // The builder matches the printer model's text. On success it sets the family and
            // printer selections internally, and both are logged. Otherwise only a warning is
            // logged and the selections stay as they were.
            if (builder.ProductFamily.SelectProductFamilyFromPrinter(PrinterModel.ToString()))
            {
                Trace.Info($"Selected Product Family from Printer Model Value. " +
                    $"[SelectedFamily: {builder.ProductFamily.SelectedProductFamily.ProductFamilyName}] " +
                    $"[SelectedPrinter: {builder.ProductFamily.SelectedPrinter.Value}]");
            }
            else
            {
                Trace.Warning($"Could not select product family from printer model. [Model: {PrinterModel}]");
            }
        }

        private void SetDefaultEntries()
        {
            // Set through the property so the builder holds "False" rather than null, which makes
            // the getter return false before the user touches the option.
            ReceiveEmailsOptIn = false;
            SelectProductFamilies(RegistrationBuilder);
        }

        // serial number code
        public bool HasValidSerialNumber => SerialNumberHelper.IsValidSerial(SerialNumber.Value);
        /// <summary>
        /// Changes to this flag raise no PropertyChanged event; the start command's CanExecute
        /// reads it directly.
        /// </summary>
        public bool IsPollingForSerialNumber { get; private set; }
        private CancellationTokenSource SerialNumberThreadCancelTokenSource { get; set; }

        /// <summary>
        /// Polling stops first so it cannot overwrite the serial while the dialog is open. On a
        /// true result, the dialog's value is copied in without validation. Any other result
        /// restarts polling.
        /// </summary>
        public void DoManualSerialEntry()
        {
            CancelSerialNumberPolling();
            var retrieveSerialNumberVM = new RetrieveSerialNumberVM(Info, Trace);
            var result = WindowService.DisplayModalViewModel(retrieveSerialNumberVM);
            if (result == true)
            {
                SerialNumber.Value = retrieveSerialNumberVM.SerialNumber_Editing;
            }
            else
            {
                // This task is not awaited. If the serial is already valid or a poll is still
                // running, the call ends at once with an InvalidOperationException held in that
                // task.
                PollForSerialNumber();
            }
        }

        /// <summary>
        /// Outcomes: true after storing a valid serial; false when a printer returns an invalid
        /// one; InvalidOperationException when a poll is already running or the serial is valid;
        /// and TaskCanceledException when the poll is cancelled.
        /// </summary>
        public async Task<bool> PollForSerialNumber()
        {
            // should not be starting two polling threads.
            if (IsPollingForSerialNumber)
                throw new InvalidOperationException($"{Info.Model} already polling for serial number");
            // A serial that already passes IsValidSerial, whether from an earlier poll or manual
            // entry, makes this call throw.
            if (HasValidSerialNumber)
                throw new InvalidOperationException($"{Info.Model} already has a valid serial number");

            IsPollingForSerialNumber = true;
            try
            {
                // The source cancels itself after one minute, so a poll that finds nothing ends
                // with TaskCanceledException, not false. It is disposed when the poll ends.
                using var cancelSource = new CancellationTokenSource(TimeSpan.FromMinutes(1));
                // Kept in a property so CancelSerialNumberPolling can reach the source while the
                // poll awaits.
                SerialNumberThreadCancelTokenSource = cancelSource;
                var newSerialNumber = await SerialNumberHelper.PollForSerialNumberAsync(Info.Printers, Trace, SerialNumberThreadCancelTokenSource.Token);
                if (string.IsNullOrEmpty(newSerialNumber))
                {
                    return false;
                }
                // otherwise set and return true.
                SerialNumber.Value = newSerialNumber;
                return true;
            }
            finally
            {
                // Cleared even when cancellation or the timeout throws, so polling can be started
                // again. The disposed source is dropped too.
                IsPollingForSerialNumber = false;
                SerialNumberThreadCancelTokenSource = null;
            }
        }

        private void CancelSerialNumberPolling()
        {
            // Cancelling makes the helper's delay or loop check end the poll with
            // TaskCanceledException. Clearing the reference makes a second call, or a call with no
            // poll running, do nothing.
            SerialNumberThreadCancelTokenSource?.Cancel();
            SerialNumberThreadCancelTokenSource = null;
        }
    }
}
