/*
 * Shows the PTCreate Pro and Standard editions as one selectable entry. The base class is built
 * from the Pro information as an optional component. The installed version of each edition is read
 * once and compared with its release version. The constructor preselects an edition based on which
 * edition is current and stores the choice in the shared printer installation info, so the choice
 * lasts beyond this view model. Continue, Return and Skip log the selected edition and navigate,
 * and Skip clears ShouldInstall first.
 */
using System.Globalization;
using System.Windows.Input;
using Torlafen.Common.Logging;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.Navigation;
using Torlafen.Common.UI.WPF.Command;
using System;

namespace SolleLor.Application.WPF.Views.ComponentPages
{
    public class PTCreateVersionViewModel : EditComponentViewModel
    {
        /// <Summary>
        /// ViewModel underneath PTCreate Radio Buttons
        /// </Summary>
        public PTCreateVersionViewModel(SoftwareInformation proReleaseInfo, SoftwareInformation standardReleaseInfo, IPrinterInstallationInfo printerInstallationInfo, INavigatePages pageNavigator, ITrace trace) : base(proReleaseInfo, false, trace)
        {
            PageNavigator = pageNavigator;
            ProSoftwareInformation = proReleaseInfo;
            PrinterInstallationInfo = printerInstallationInfo;
            StandardSoftwareInformation = standardReleaseInfo;

            // Both versions come from each edition's CurrentInstallation, whereas the base
            // InstalledVersion was read from the Pro component itself.
            ProVersion = ProSoftwareInformation.CurrentInstallation.GetInstalledVersion();
            StandardVersion = StandardSoftwareInformation.CurrentInstallation.GetInstalledVersion();

            // Selects whichever edition is out of date. For example, with Pro installed at 3.0
            // against release 3.0 and Standard not installed (null), only Pro is current, so
            // Standard is chosen. When neither edition is current, nothing is set and any earlier
            // value in PrinterInstallationInfo stays.
            if (ProUpToDate && !StandardUpToDate)
            {
                Trace.Info("PTCreate Pro installed, but standard is not up to date. Select Standard by default.");
                Version = PTCreateVersion.Standard;
            }
            else if (StandardUpToDate && !ProUpToDate)
            {
                Trace.Info("PTCreate Standard installed, but Pro is not up to date. Select Pro by default.");
                Version = PTCreateVersion.Pro;
            }
            else if (StandardUpToDate && ProUpToDate)
            {
                Trace.Info("Both Standard and Pro up to date. PTCreate should not be installed, but select Pro by default.");
                // The base component is the Pro information, so only the Pro component's flag is
                // cleared. No ShouldInstallChanged handler can be attached yet while the
                // constructor is running.
                ShouldInstall = false;
                Version = PTCreateVersion.Pro;
            }

            // The more-info link is hidden only for the ja-JP culture, and the culture is checked
            // once at construction.
            ShowMoreInfoLink = CultureInfo.CurrentCulture.Name != "ja-JP";

            ReturnToChooseComponentsCommand = new RelayCommand(obj => Return());
            ContinueToInstallCommand = new RelayCommand(obj => Continue());
            SkipPTCreateCommand = new RelayCommand(obj => SkipPTCreate());
        }

        public IPrinterInstallationInfo PrinterInstallationInfo { get; }

        public INavigatePages PageNavigator { get; }



        public SoftwareInformation ProSoftwareInformation { get; }

        public SoftwareInformation StandardSoftwareInformation { get; }

        /// <summary>
        /// Counts as up to date only when both editions are current, and this decides which group
        /// the entry joins on the selection page.
        /// </summary>
        public override bool IsUpToDate => (ProUpToDate && StandardUpToDate);

        public Version ProReleaseVersion => ProSoftwareInformation.Version;

        public bool ProUpToDate => ProVersion >= ProReleaseVersion;

        public Version ProVersion { get; }

        public bool ShowMoreInfoLink { get; }

        public Version StandardReleaseVersion => StandardSoftwareInformation.Version;

        public bool StandardUpToDate => StandardVersion >= StandardReleaseVersion;

        public Version StandardVersion { get; }

        /// <summary>
        /// Not stored locally: reads and writes go to
        /// PrinterInstallationInfo.SelectedPTCreateVersion, so other holders of that object see the
        /// choice. The setter raises a change even when the value is the same.
        /// </summary>
        public PTCreateVersion Version
        {
            get
            {
                return PrinterInstallationInfo.SelectedPTCreateVersion;
            }
            set
            {
                PrinterInstallationInfo.SelectedPTCreateVersion = value;
                OnPropertyChanged();
            }
        }

        public ICommand ContinueToInstallCommand { get; }

        public ICommand ReturnToChooseComponentsCommand { get; }

        public ICommand SkipPTCreateCommand { get; }

        void Continue()
        {
            Trace.Info($"PTCreate {Version} selected. Continue with installation");
            PageNavigator.NextPage(true);
        }

        void Return()
        {
            Trace.Info($"PTCreate {Version} selected. Return to component selection.");
            PageNavigator.PreviousPage(false);
        }

        //
        // CNS 1860 - Command for Skip PTCreate Install
        //
        void SkipPTCreate()
        {
            // Clears the Pro component's flag before going back, so the selection page's
            // ComponentsToInstall drops it and its handler raises NextPage.
            ShouldInstall = false;
            Trace.Info($"PTCreate {Version} selected. Cancel PTCreate installation.");
            PageNavigator.PreviousPage(false);
        }
    }
}
