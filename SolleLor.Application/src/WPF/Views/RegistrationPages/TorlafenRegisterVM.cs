/*
 * Runs a two-step Zoho product registration whose step is held in RegistrationPage: 0 for the
 * required fields and 1 for the optional ones. StartBuilding must run first. It downloads
 * ProductDefinitions.json through the file store, parses the product families and wraps a record
 * builder for the Zoho registration form in a TorlafenRegistrationFormVM. The page commands are
 * enabled by the step index. Submit and Skip both act through that form view model before moving
 * to the next page, and a failed submission returns to step 0.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using Torlafen.Common.UI.WPF.Command.Generic;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.Navigation;
using Torlafen.WEB;
using Torlafen.Zoho;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SolleLor.Application.WPF.Views.RegistrationPages
{
    public class TorlafenRegisterVM : ViewModelBase
    {
        public TorlafenRegisterVM(IPrinterInstallationInfo info, IFileStore store, INavigatePages pages, IWindowService windowService, ITrace trace)
        {
            Info = info;
            FileStore = store;
            PageNavigator = pages;
            WindowService = windowService;
            Trace = trace;

            // Enabled only until a form exists, so after one successful build the form is not
            // built again.
            StartBuildingCommand = new AsyncCommand<object, bool>(
                async (obj) =>
                {
                    return await StartBuilding(obj);
                },
                (obj) => TorlafenRegistrationBuilder == null);

            // Step changes go through GoToRegistrationPage, so the RegistrationPage setter
            // refreshes the gated commands.
            GoToOptionalCommand = new RelayCommand(
                (obj) => { GoToRegistrationPage(1); },
                (obj) => RegistrationPage == 0);

            GoToRequiredCommand = new RelayCommand(
                (obj) => { GoToRegistrationPage(0); },
                (obj) => RegistrationPage == 1);

            // Skipping and submitting are both offered only on step 1.
            SkipRegistrationCommand = new RelayCommand(
                (obj) => SkipRegistration(obj),
                (obj) => RegistrationPage == 1);

            SubmitRegistrationCommand = new AsyncCommand<object, bool>(
            async (obj) =>
            {
                return await SubmitRegistration(obj);
            },
            (obj) => RegistrationPage == 1);
        }



        public IWindowService WindowService { get; }

        public IFileStore FileStore { get; }

        public IPrinterInstallationInfo Info { get; }

        public INavigatePages PageNavigator { get; }


        /// <summary>
        /// Reads through to Info.Model on each access.
        /// </summary>
        public PrinterModel PrinterModel => Info.Model;

        public ITrace Trace { get; }

        public ICommand GoToOptionalCommand { get; }

        public ICommand GoToRequiredCommand { get; }

        public ICommand ReturnCommand { get; }

        public ICommand SkipRegistrationCommand { get; }

        public ICommand StartBuildingCommand { get; }

        public ICommand SubmitRegistrationCommand { get; private set; }

        /// <summary>
        /// Null until StartBuilding succeeds; SubmitRegistration and SkipRegistration treat null as
        /// no form.
        /// </summary>
        private TorlafenRegistrationFormVM _torlafenRegistrationBuilder;
        public TorlafenRegistrationFormVM TorlafenRegistrationBuilder
        {
            get => _torlafenRegistrationBuilder;
            set
            {
                _torlafenRegistrationBuilder = value;
                OnPropertyChanged(nameof(TorlafenRegistrationBuilder));
            }

        }

        private int _registrationPage;
        public int RegistrationPage
        {
            get { return _registrationPage; }
            // There is no equality check, so every assignment notifies, even when the step is
            // unchanged.
            set
            {
                _registrationPage = value;
                OnPropertyChanged(nameof(RegistrationPage));
                ReturnCommand.RaiseCanExecuteChanged();
                GoToOptionalCommand.RaiseCanExecuteChanged();
                GoToRequiredCommand.RaiseCanExecuteChanged();
                SkipRegistrationCommand.RaiseCanExecuteChanged();
                SubmitRegistrationCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Joins each element's ToString with ", ". For elements 1, 2, 3 it returns "1, 2, 3", and
        /// for a single element just that element. For null or empty input it returns an empty
        /// string, since Aggregate without a seed would throw on an empty sequence.
        /// </summary>
        public static string CommaSeparatedEnumeration<T>(IEnumerable<T> enumeration)
        {
            if (enumeration == null || !enumeration.Any())
            {
                return "";
            }

            return enumeration.Select(e => e.ToString()).Aggregate((a, b) => a + ", " + b);
        }

        private async Task<IEnumerable<ProductFamily>> GetProductFamilies()
        {
            var selectionGetter = new SelectionFactory();

            var fileObject = FileStore.CreateFileStoreObject("ProductDefinitions.json");
            // A false Result means the definitions could not be received; null is returned and
            // StartBuilding reports failure.
            var package = await fileObject.ReceiveInLocalDirectoryAsync();
            if (!package.Result)
            {
                return null;
            }

            // Opened read-only with shared reads, and disposed when the method returns.
            using var fileStream = System.IO.File.Open(package, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

            var families = selectionGetter.GetProductFamilySelection(fileStream);
            // Used only for the trace: a family named A with printers P1 and P2 is logged as
            // "A<P1, P2>".
            var familyStr = CommaSeparatedEnumeration(families.Select(f => f.ProductFamilyName + "<" + CommaSeparatedEnumeration(f.PrinterSelection) + ">"));

            Trace.Info($"Product Families Downloaded. [Families: {familyStr}]");

            return families;
        }

        private void GoToRegistrationPage(int val)
        {
            RegistrationPage = val;
        }

        /// <summary>
        /// Polling is cancelled through the form before leaving the page. Without a form (the
        /// definitions could not be downloaded) nothing polls, and the page is left at once.
        /// </summary>
        private void SkipRegistration(object obj)
        {
            Trace.Info("Skipping Registration but Serial number is still polling, cancel polling now.");

            TorlafenRegistrationBuilder?.CancelSerialNumberPollingCommand.Execute(null);

            PageNavigator.NextPage(false);
        }

        private async Task<bool> StartBuilding(object obj)
        {
            // Guard for direct calls; the command's CanExecute already requires a null builder.
            if (TorlafenRegistrationBuilder != null)
            {
                return false;
            }

            Trace.Info("Start building Zoho Registration.");

            var productReg = TorlafenZohoApplications.ProductRegistrations;
            var form = productReg.RegistrationDetailsForm;
            // On a failed download the builder stays null, so StartBuildingCommand can be run
            // again.
            var families = await GetProductFamilies();

            if (families == null)
            {
                return false;
            }

            var recordBuilder = new RegistrationRecordBuilder(form, families);
            TorlafenRegistrationBuilder = new TorlafenRegistrationFormVM(recordBuilder, WindowService, Info, Trace);

            return true;
        }

        private async Task<bool> SubmitRegistration(object arg)
        {
            if (TorlafenRegistrationBuilder == null)
            {
                Trace.Info("No registration builder found.");
                return false;
            }

            // The form view model performs the submission and reports whether it succeeded.
            var successfulAttempt = await this.TorlafenRegistrationBuilder.SubmitRegistration(arg);

            if (!successfulAttempt)
            {
                // On failure the user is sent back to step 0.
                RegistrationPage = 0;
            }
            else
            {
                Trace.Info("Registration submitted successfully. Continuing to final page.");
                PageNavigator.NextPage(false);
            }

            return successfulAttempt;
        }
    }
}
