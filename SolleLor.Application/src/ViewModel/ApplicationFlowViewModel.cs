using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF.Command;
using Torlafen.Common.UI.WPF;
using SolleLor.Application.WPF;
using SolleLor.Application.WPF.Views;
using SolleLor.Application.WPF.Views.ComponentPages;
using SolleLor.Application.WPF.Views.FinishPage;
using SolleLor.Application.WPF.Views.InstallPages;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages;
using SolleLor.Application.WPF.Views.PrinterInstall.UsbPages;
using SolleLor.Application.WPF.Views.PrinterInstall;
using SolleLor.Application.WPF.Views.RegistrationPages;
using SolleLor.Application.WPF.Views.SelectPages;
using SolleLor.Application.WPF.Views.SetupPages;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Manifest;
using Torlafen.WEB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Strings = SolleLor.Application.WPF.Properties.Strings;
namespace SolleLor.Application.ViewModel;

/// <summary>
///     Do not ask why. Bindings won't load on initialize unless this ViewModel is used as their context,
///     and we need to swap out the page.
/// </summary>
public class ApplicationFlowViewModel : ViewModelBase, INavigatePages
{
    private object _currentPage;
    private FileOperationError _manifestError;

    public ApplicationFlowViewModel(IPageFactory factory, bool showRegistrationPage, IParseManifestFile manifestParser,
        IShutdownApplication shutdown, IEnumerable<PrinterModel> modelSelection, VersionPriority priority, Vendor oem,
        IWindowService windowService, ITrace trace, IFileStore fileStore)
    {
        Factory = factory;
        ShowRegistrationPage = showRegistrationPage;
        ManifestParser = manifestParser;
        ShutdownService = shutdown;
        ModelSelection = modelSelection;
        Priority = priority;
        Oem = oem;
        WindowService = windowService;
        Trace = trace;
        FileStore = fileStore;

        TranslationSource = TranslationSource.Instance;
        // The title embeds translated strings, so a language change has to re-raise
        // ApplicationTitle.
        TranslationSource.PropertyChanged += TranslationSource_PropertyChanged;

        // Checked before any page is built, so the Select page never receives an empty model list.
        if (ModelSelection == null || !ModelSelection.Any())
        {
            throw new InvalidOperationException("Must include at least one printer type to install.");
        }

        //start user at select page
        NavigateToPage(InstallerPage.Select);
        // Not awaited: the constructor returns at the first await inside, and Manifest is filled
        // in later. Until then peeks treat it as missing.
        GetManifest();
        // CanExecute re-evaluates the peeks, so a null next or previous page disables the matching
        // button.
        NextPageCommand = new RelayCommand(_ => NextPage(false),
            _ => PeekNextPage != null);
        PreviousPageCommand = new RelayCommand(_ => PreviousPage(false), _ => PeekPreviousPage != null);
    }

    public IPageFactory Factory { get; }

    public IFileStore FileStore { get; }

    /// <summary>
    ///     Manifest file that holds all the information about what to install
    /// </summary>
    public InstallerManifest Manifest { get; private set; }

    public IParseManifestFile ManifestParser { get; }

    /// <summary>
    ///     Contains the printer models this installer can install with the current manifest file
    /// </summary>
    public IEnumerable<PrinterModel> ModelSelection { get; }

    /// <summary>
    ///     Employer of the installer
    /// </summary>
    public Vendor Oem { get; }

    public VersionPriority Priority { get; }

    public bool ShowRegistrationPage { get; }

    public IShutdownApplication ShutdownService { get; }

    public ITrace Trace { get; }

    public TranslationSource TranslationSource { get; }

    public IWindowService WindowService { get; }

    private void TranslationSource_PropertyChanged(object sender, PropertyChangedEventArgs e) =>
        base.OnPropertyChanged(nameof(ApplicationTitle));

    public ICommand NextPageCommand { get; }

    public ICommand PreviousPageCommand { get; }

    //
    // Page ViewModels that will be instantiated during execution of the installer
    //
    public SyranexRegisterVM SyranexRegister { get; set; }

    /// <summary>
    ///     During manual installs its possible to install a different printer model than selected.
    ///     Since there is only one component list during a manual installation we need a model to install model specific
    ///     components
    /// </summary>
    public ISelectComponentsForPrinter ChooseComponents { get; set; }

    public FinishViewModel Finish { get; set; }

    public LinkRegistrationVM GenericRegister { get; set; }

    /// <summary>
    ///     The "install software" page. Gives visibility of installation progress during install.
    /// </summary>
    public InstallComponentsViewModel InstallComponents { get; set; }

    public EnumNetworkDevicesVM NetworkPrinterInstallation { get; set; }

    public PTCreateVersionViewModel PTCreateVersion { get; set; }
    public SelectPrinterInstallationVM SelectConnectionType { get; set; }

    public ISelectPrinters SelectPrinter { get; set; }

    public SetupPrinterVM SetupPrinter { get; set; }

    public InstallUsbDevicesViewModel UsbPrinterInstallation { get; set; }

    //
    // Generic page and flow logic
    //
    public string ApplicationTitle
    {
        get
        {
            _ = Oem; // Support translation of individual vendor name
            var companyName = Oem.ToString();
            // In local mode the title gets a suffix, e.g. the installer text followed by " : " and
            // the local-mode text.
            var localModeNote = FileStore.Mode == FileStoreTransferMode.Local ? $" : {Strings.LocalMode}" : "";
            return string.Format(Strings.Installer, companyName) + localModeNote;
        }
    }

    /// <summary>
    ///     This holds the current page the flow is to display, swapped in by the markup.
    /// </summary>
    public object CurrentPage
    {
        get => _currentPage;
        set
        {
            _currentPage = value;
            OnPropertyChanged(nameof(CurrentPage));
        }
    }

    public InstallerPage CurrentPageEnum { get; private set; }

    public FileOperationError ManifestError
    {
        get => _manifestError;
        set
        {
            _manifestError = value;
            OnPropertyChanged(nameof(ManifestError));
        }
    }

    /// <summary>
    ///     The "next" page without causing page transition. Determine validity with <see cref="PeekNextPage" />.
    /// </summary>
    public InstallerPage? PeekNextPage
    {
        get
        {
            InstallerPage? peekFromSelect()
            {
                if (SelectPrinter.SelectedPrinter != null)
                {
                    // Syranex and PrivateLabel skip the Setup page and go straight from Select to
                    // Choose, or to MissingConnection if no manifest is loaded yet.
                    return Oem == Vendor.Syranex || Oem == Vendor.PrivateLabel ? peekFromSetup() : InstallerPage.Setup;
                }

                return null;
            }

            InstallerPage peekFromSetup()
            {
                // Manifest stays null until the download is parsed, and forever if it failed. In
                // that case MissingConnection is put in front of Choose.
                if (Manifest == null)
                {
                    return InstallerPage.MissingConnection;
                }

                return InstallerPage.Choose;
            }

            InstallerPage peekFromInstallSoftware()
            {
                // Once printer install is done, the chain is: post-printer software if any is
                // scheduled, then BarTender if the printer has it, then registration if enabled,
                // then the Syranex workstation page, then Finish.
                if (SelectedPrinterInstallation.HasBartender)
                {
                    return InstallerPage.BartenderInstall;
                }

                return peekFromBartenderInstall();
            }

            InstallerPage peekFromBartenderInstall()
            {
                if (ShowRegistrationPage)
                {
                    return InstallerPage.Register;
                }

                return peekFromRegistration();
            }

            InstallerPage peekFromPrinterInstall()
            {
                if (SelectedPrinterInstallation.PostPrinterComponents.Any(s => s.ShouldInstall))
                {
                    return InstallerPage.InstallSoftware;
                }

                return peekFromInstallSoftware();
            }

            InstallerPage peekFromSelectConnectionType()
            {
                return SelectConnectionType.InstallType == PrinterInstallType.Network
                    ? InstallerPage.NetworkPrinterInstallation
                    : InstallerPage.UsbPrinterInstallation;
            }

            InstallerPage peekFromInstallDriver()
            {
                // Printers without Ethernet skip the connection choice and always go to USB.
                if (SelectedPrinterInstallation.HasEthernet)
                {
                    return InstallerPage.SelectConnectionType;
                }

                return InstallerPage.UsbPrinterInstallation;
            }

            InstallerPage peekFromOptions()
            {
                // The driver page appears only when the driver is scheduled. Otherwise the flow
                // goes on as if the driver step had already run.
                if (SelectedPrinterInstallation.DriverComponent.ShouldInstall)
                {
                    return InstallerPage.InstallDriver;
                }

                return peekFromInstallDriver();
            }

            InstallerPage peekFromChoose()
            {
                // If the printer has a PTCreate install then go to that page
                if (ChooseComponents.AllComponentVMs.OfType<PTCreateVersionViewModel>().Where(pt => pt.ShouldInstall)
                    .Any())
                {
                    return InstallerPage.PTCreateLicense;
                }

                return peekFromOptions();
            }

            InstallerPage peekFromRegistration()
            {
                if (Oem == Vendor.Syranex)
                {
                    return InstallerPage.SyranexWorkstationInstall;
                }

                return InstallerPage.Finish;
            }

            // The missing-connection page is transparent to forward navigation: "next" is worked
            // out as if the user were still on the page it will continue to.
            InstallerPage currentPage = CurrentPageEnum;
            if (currentPage == InstallerPage.MissingConnection)
            {
                // NavigateToPage sets CurrentPageEnum and CurrentPage together, so while the enum
                // is MissingConnection the current page is that view model.
                currentPage = (CurrentPage as MissingConnectionViewModel)!.ContinuePage;
            }

            switch (currentPage)
            {
                case InstallerPage.Select:
                    return peekFromSelect();
                case InstallerPage.Setup:
                    return peekFromSetup();
                case InstallerPage.Choose:
                    return peekFromChoose();
                case InstallerPage.PTCreateLicense:
                    return peekFromOptions();
                case InstallerPage.InstallDriver:
                    return peekFromInstallDriver();
                case InstallerPage.SelectConnectionType:
                    return peekFromSelectConnectionType();
                case InstallerPage.UsbPrinterInstallation:
                case InstallerPage.NetworkPrinterInstallation:
                    return peekFromPrinterInstall();
                case InstallerPage.InstallSoftware:
                    return peekFromInstallSoftware();
                case InstallerPage.BartenderInstall:
                    return peekFromBartenderInstall();
                case InstallerPage.Register:
                    return peekFromRegistration();
                case InstallerPage.SyranexWorkstationInstall:
                    return InstallerPage.Finish;
                case InstallerPage.MissingConnection:
                    return MissingConnection.ContinuePage;
                default:
                    return null;
            } //end switch (currentPage)
        }
    }

    /// <summary>
    ///     The "previous" page not causing page transition.
    /// </summary>
    public InstallerPage? PeekPreviousPage
    {
        get
        {
            InstallerPage? peekFromBartenderInstall()
            {
                // Nothing leads back past BarTender, so the backward chain from Finish ends here
                // or at the first step that returns null.
                return null;
            }

            InstallerPage? peekFromRegister()
            {
                if (SelectedPrinterInstallation.HasBartender)
                {
                    return InstallerPage.BartenderInstall;
                }

                return peekFromBartenderInstall();
            }

            InstallerPage? peekFromWorkstation()
            {
                if (ShowRegistrationPage)
                {
                    return InstallerPage.Register;
                }

                return peekFromRegister();
            }

            // Example: Syranex with registration hidden and no BarTender gives Finish, then
            // SyranexWorkstationInstall, then null.
            InstallerPage? peekFromFinish()
            {
                if (Oem == Vendor.Syranex)
                {
                    return InstallerPage.SyranexWorkstationInstall;
                }

                return peekFromWorkstation();
            }

            switch (CurrentPageEnum)
            {
                case InstallerPage.Setup:
                    return InstallerPage.Select;
                case InstallerPage.Choose:
                    // Syranex and PrivateLabel came to Choose straight from Select, so going back returns there.
                    return Oem == Vendor.Syranex || Oem == Vendor.PrivateLabel ? InstallerPage.Select : InstallerPage.Setup;
                case InstallerPage.PTCreateLicense:
                    return InstallerPage.Choose;
                case InstallerPage.InstallDriver:
                    // Pages from the driver install onward have no way back; null disables
                    // PreviousPageCommand.
                    return null;
                case InstallerPage.SelectConnectionType:
                    return null;
                case InstallerPage.UsbPrinterInstallation:
                case InstallerPage.NetworkPrinterInstallation:
                    // Back from either connection page returns to the connection-type choice.
                    // USB-only printers never showed it, so their USB page has no way back.
                    return SelectedPrinterInstallation.HasEthernet ? InstallerPage.SelectConnectionType : null;
                case InstallerPage.InstallSoftware:
                    return null;
                case InstallerPage.BartenderInstall:
                    return peekFromBartenderInstall();
                case InstallerPage.Register:
                    return peekFromRegister();
                case InstallerPage.SyranexWorkstationInstall:
                    return peekFromWorkstation();
                case InstallerPage.Finish:
                    return peekFromFinish();
                default:
                    return null;
            } //end switch (CurrentPageEnum)
        }
    }

    /// <summary>
    ///     Installation information for the printer selected during the select page
    /// </summary>
    public IPrinterInstallationInfo SelectedPrinterInstallation { get; set; }

    /// <summary>
    /// Holds only the most recently started install task. Nothing in this class awaits it.
    /// </summary>
    private Task InstallationTask { get; set; }

    /// <summary>
    ///     Page with application close if no internet connection is found
    /// </summary>
    private MissingConnectionViewModel MissingConnection { get; set; }

    /// <summary>
    ///     OBSOLETE, USE <see cref="PreviousPage" /> and <see cref="NextPage" />. The Installer flow is not linear.
    /// </summary>
    public void NavigateToPage(InstallerPage page, bool resetViewModel = false)
    {
        Trace.Info($"Navigate to {page}. [Reset: {resetViewModel}]");
        //Dispose of old page
        (CurrentPage as IPageViewModel)?.OnNavigateAway();

        // Captured so the missing-connection page knows which page was being left.
        var oldPage = CurrentPageEnum;
        CurrentPageEnum = page;

        switch (CurrentPageEnum)
        {
            case InstallerPage.Select:
                // After a manifest re-download, every page built from the old manifest is disposed
                // so it is rebuilt on the next visit. The printer selection page itself is kept.
                if (resetViewModel) //re-downloaded manifest
                {
                    SetupPrinter?.Dispose();
                    SetupPrinter = null;
                    ChooseComponents?.Dispose();
                    ChooseComponents = null;
                    PTCreateVersion?.Dispose();
                    PTCreateVersion = null;
                    InstallComponents?.Dispose();
                    InstallComponents = null;
                    GenericRegister?.Dispose();
                    GenericRegister = null;
                    Finish?.Dispose();
                    Finish = null;
                }

                if (SelectPrinter == null)
                {
                    Trace.Info("Create new Select Printer Page");
                    SelectPrinter = Factory.NewSelectPrinters(ModelSelection, this);
                }

                CurrentPage = SelectPrinter;
                break; //end case 'Select'

            case InstallerPage.Setup:
                //only change if model changes or if the manifest was freshly reloaded
                if (SetupPrinter == null || resetViewModel || SetupPrinter.Model != SelectPrinter.SelectedPrinter)
                {
                    SetupPrinter?.Dispose();
                    Trace.Info(
                        $"Create new Setup Page - [Model: {SelectPrinter.SelectedPrinter!.Value}]");
                    SetupPrinter = new SetupPrinterVM(SelectPrinter.SelectedPrinter!.Value, this, Trace);
                }

                CurrentPage = SetupPrinter;
                break; //end case 'Setup'

            case InstallerPage.MissingConnection:
                // A new missing-connection page is built on every visit, pointing at a fresh
                // manifest file object.
                MissingConnection = new MissingConnectionViewModel(FileStore.GetManifestFileObject(), oldPage, this,
                    Oem,
                    ShutdownService, Trace);
                MissingConnection.DownloadComplete += (s, package) =>
                {
                    // A successful retry replaces Manifest, so the Choose page created after it
                    // sees the downloaded data.
                    Manifest = ManifestParser.ParseManifest(package);
                };
                CurrentPage = MissingConnection;
                break; //end case 'MissingConnection'

            case InstallerPage.Choose:
                if (ChooseComponents == null || resetViewModel || SelectedPrinterInstallation?.Model != SelectPrinter.SelectedPrinter)
                {
                    (CurrentPage as MissingConnectionViewModel)?.Dispose();

                    ChooseComponents?.Dispose();
                    Trace.Info("Create new Choose Components Page");
                    // SelectedPrinterInstallation is only assigned here. Every page and peek past
                    // Choose depends on it, so Choose must have been visited first.
                    SelectedPrinterInstallation = Factory.NewInstallationInfo(SelectPrinter.SelectedPrinter!.Value,
                        Priority, Manifest);
                    ChooseComponents = Factory.NewSelectComponentsForPrinter(SelectedPrinterInstallation, this);
                }

                CurrentPage = ChooseComponents;
                break; //end case 'Choose'

            case InstallerPage.PTCreateLicense:
                CurrentPage = GetPTCreateSelectionPage(resetViewModel);
                break;

            case InstallerPage.InstallDriver:
                CurrentPage = GetInstallPage(resetViewModel);
                // The driver install starts as soon as the page is entered, and again on each
                // entry. Its task is stored, not awaited.
                InstallationTask = InstallComponents.InstallDriver();
                break; //end case 'InstallDriver'

            case InstallerPage.SelectConnectionType:
                CurrentPage = GetSelectConnectionTypePage();
                break;

            case InstallerPage.UsbPrinterInstallation:
                // The USB page is created once and reused, but polling restarts on every visit.
                UsbPrinterInstallation ??= new InstallUsbDevicesViewModel(SelectedPrinterInstallation, this, Trace);
                UsbPrinterInstallation.StartPolling();
                CurrentPage = UsbPrinterInstallation;
                break;

            case InstallerPage.NetworkPrinterInstallation:
                // Created once and never rebuilt, even when the manifest is reset.
                NetworkPrinterInstallation ??= new EnumNetworkDevicesVM(SelectedPrinterInstallation.Registration,
                    this,
                    Trace);
                CurrentPage = NetworkPrinterInstallation;
                break;

            case InstallerPage.InstallSoftware:
                CurrentPage = GetInstallPage(resetViewModel);
                InstallationTask =
                    InstallComponents.InstallSoftware();
                break; //end case 'InstallSoftware'
            case InstallerPage.Register:
                CurrentPage = GetRegistrationPage(resetViewModel);
                break;
            case InstallerPage.BartenderInstall:
                // BarTender and workstation pages are rebuilt on every visit and are not kept or
                // disposed here.
                CurrentPage = new BarTenderInstallViewModel(SelectedPrinterInstallation.Model, this, Trace);
                break;
            case InstallerPage.SyranexWorkstationInstall:
                CurrentPage = new SyranexWorkstationInstallViewModel(this, Trace);
                break;
            case InstallerPage.Finish:
                CurrentPage = GetFinishPage(resetViewModel);
                break; //end case 'Finish'
        } //end switch (CurrentPageEnum)

        (CurrentPage as IPageViewModel)?.OnNavigateTo();
    }

    /// <summary>
    ///     Go to the next page. Throws <see cref="InvalidOperationException" /> if there is no next page.
    /// </summary>
    public void NextPage(bool resetViewModel)
    {
        // Callers should check PeekNextPage first. A null peek becomes an exception rather than
        // staying on the page.
        var next = PeekNextPage ??
                   throw new
                       InvalidOperationException("There is no next page. Use `PeekNextPage()` to check.");
        NavigateToPage(next, resetViewModel);
    }

    /// <summary>
    ///     Go to the previous page. Throws <see cref="InvalidOperationException" /> if there is no previous page.
    /// </summary>
    public void PreviousPage(bool resetViewModel)
    {
        var previous = PeekPreviousPage ??
                       throw new
                           InvalidOperationException("There is no next page. Use `PeekNextPage()` to check.");
        NavigateToPage(previous, resetViewModel);
    }

    private object GetFinishPage(bool resetViewModel)
    {
        if (Finish == null || resetViewModel)
        {
            Trace.Info("Create new Finish Page");
            Finish = new FinishViewModel(SelectedPrinterInstallation, ShutdownService, this, Trace);
        }

        return Finish;
    }

    private object GetInstallPage(bool resetViewModel)
    {
        if (InstallComponents == null || resetViewModel)
        {
            InstallComponents?.Dispose();
            Trace.Info("Create new Install Components Page");
            InstallComponents =
                new InstallComponentsViewModel(SelectedPrinterInstallation, FileStore, Trace, this);
        }

        return InstallComponents;
    }

    /// <summary>
    ///     Downloads the Manifest file to a temporary directory from the Internet. Begins immediately at constructor time.
    /// </summary>
    private async Task GetManifest()
    {
        FilePackage fetchResult = await FileStore.GetManifestFileObject().ReceiveInLocalDirectoryAsync();

        // On failure only the error is recorded. Manifest stays null, which routes the flow
        // through the missing-connection page.
        if (!fetchResult.Result)
        {
            ManifestError = fetchResult.Error;
            Trace.Warning($"Manifest failed. [Error: {ManifestError}]");
            return;
        }

        Manifest = ManifestParser.ParseManifest(fetchResult);
        Trace.Info("Manifest downloaded and parsed successfully.");
    }

    private object GetPTCreateSelectionPage(bool resetViewModel)
    {
        if (PTCreateVersion == null || resetViewModel)
        {
            PTCreateVersion?.Dispose();

            // The license page is the PTCreate component view model from the Choose list itself,
            // not a copy. Only the first scheduled one is used.
            PTCreateVersionViewModel ptCreate = ChooseComponents.AllComponentVMs.OfType<PTCreateVersionViewModel>()
                .Where(pt => pt.ShouldInstall)
                .FirstOrDefault();
            if (ptCreate != null)
            {
                Trace.Info("Create new PTCreate Version select page");
                PTCreateVersion = ptCreate;
            }
            else
            {
                throw new InvalidOperationException("Cannot go to PTCreate if PTCreate is not scheduled for install");
            }
        }

        return PTCreateVersion;
    }

    private object GetRegistrationPage(bool resetViewModel)
    {
        // Only Torlafen, DrariLio and Syranex have a registration page. Any other vendor throws
        // when the Register page is reached.
        switch (Oem)
        {
            case Vendor.Torlafen:
            case Vendor.DrariLio:
                //only change if the manifest was freshly reloaded
                if (GenericRegister == null || resetViewModel)
                {
                    Trace.Info("Create new Register Page");
                    GenericRegister = new LinkRegistrationVM(SelectedPrinterInstallation, Oem, this, WindowService,
                        Trace);
                }

                return GenericRegister;
            case Vendor.Syranex:
                //only change if the manifest was freshly reloaded
                if (SyranexRegister == null || resetViewModel)
                {
                    Trace.Info("Creating new Syranex Registration Page");
                    SyranexRegister = new SyranexRegisterVM(SelectedPrinterInstallation, this, WindowService, Trace);
                }

                return SyranexRegister;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private SelectPrinterInstallationVM GetSelectConnectionTypePage()
    {
        // Created on first use and kept, so the chosen connection type survives moving back and
        // forth.
        SelectConnectionType ??=
            new SelectPrinterInstallationVM(this, Trace);
        return SelectConnectionType;
    }
} //end class ApplicationFlowViewModel
