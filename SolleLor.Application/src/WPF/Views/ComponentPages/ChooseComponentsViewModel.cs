/*
 * Builds the component-selection page from the printer installation info. It takes the driver
 * component and then the post-printer components, sorts them by kind, wraps them in
 * EditComponentViewModel instances and splits them into required, optional and up-to-date groups.
 * A .NET entry is listed only when GetInstalledVersion returns null. The two PTCreate editions are
 * held back and joined into one PTCreateVersionViewModel, which is shown only when both are
 * present. Each wrapper's ShouldInstallChanged raises a change for NextPage. Confirming logs the
 * flagged components and moves forward, and returning moves back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.Navigation;


namespace SolleLor.Application.WPF.Views.ComponentPages
{
    public class ChooseComponentsViewModel : ViewModelBase, ISelectComponentsForPrinter, IDisposable
    {
        #region Constructors

        public ChooseComponentsViewModel(IPrinterInstallationInfo installationInfo, ITrace trace, INavigatePages pages)
        {
            InstallationInfo = installationInfo;
            Trace = trace;
            PageNavigator = pages;


            // The driver comes first and the post-printer components follow, and this order
            // carries into AllComponentVMs, with the PTCreate entry appended last. The sequence is
            // deferred LINQ, so each use of ComponentsToInstall enumerates it again.
            AllComponents = new[] { InstallationInfo.DriverComponent }
            .Concat(InstallationInfo.PostPrinterComponents)
            ;
            SoftwareInformation proPTCreate = null;
            SoftwareInformation stdPTCreate = null;
            IList<IInstallationInfo> otherComponents = new List<IInstallationInfo>();

            // Filter out installer sections that are already installed and check against required software information.
            // This allows the installer of specific software versions as neeeded.
            foreach (var c in AllComponents)
            {
                switch (c)
                {
                    case DotNetInformation dotNet:
                        // Any non-null installed version removes the .NET entry from the page,
                        // whatever version it reports.
                        if (dotNet.GetInstalledVersion() == null) otherComponents.Add(c);
                        break;
                    case SoftwareInformation s:
                        // The two PTCreate titles are kept out of the list so they can be offered
                        // as one choice; if a title appears more than once, the later component
                        // replaces the earlier.
                        switch (s.Title)
                        {
                            case SoftwareTitle.SnmpPtCreatePro:
                                proPTCreate = s;
                                break;
                            case SoftwareTitle.SnmpPtCreate:
                                stdPTCreate = s;
                                break;
                            default:
                                otherComponents.Add(c);
                                break;
                        }
                        break;
                    default:
                        otherComponents.Add(c);
                        break;
                }
            }
            // Whether a component is required is worked out once here against the printer model.
            // ToList creates the wrappers once, so the three groups below and the handlers
            // attached further down all refer to these same instances.
            var editComponents = otherComponents.Select(c => new EditComponentViewModel(c, c.IsComponentRequired(installationInfo.Model), Trace)).ToList();
            // If either edition is missing, neither is shown and a warning is logged. Both still
            // remain in AllComponents, so their ShouldInstall flags still count toward
            // ComponentsToInstall.
            if (proPTCreate == null || stdPTCreate == null)
            {
                Trace.Warning("Did not receive both PTCreate versions. Not displaying this software.");
            }
            else
            {
                editComponents.Add(new PTCreateVersionViewModel(proPTCreate, stdPTCreate, InstallationInfo, PageNavigator, Trace));
            }
            foreach (var c in editComponents)
            {
                // The new value is ignored; raising NextPage makes the view read PeekNextPage
                // again after any selection change.
                c.ShouldInstallChanged += (s, a) => OnPropertyChanged("NextPage");
                Trace.Info($"{c.ComponentName} - Installed [{c.InstalledVersion} : {c.IsUpToDate}] - Release [{c.ReleaseVersion}]");
            }
            AllComponentVMs = editComponents;

            // These lazy queries check IsUpToDate again on every enumeration. Each wrapper lands
            // in exactly one group: up to date, or else required or optional.
            RequiredComponents = editComponents.Where(e => e.IsRequired && !e.IsUpToDate);
            OptionalComponents = editComponents.Where(e => !e.IsRequired && !e.IsUpToDate);
            UpToDateComponents = editComponents.Where(e => e.IsUpToDate);

            ReturnCommand = new RelayCommand(Return);
            ConfirmInstallationCommand = new RelayCommand(_ => ConfirmInstallation());
        }

        #endregion

        #region Properties

        public ICommand ConfirmInstallationCommand { get; }

        public IPrinterInstallationInfo InstallationInfo { get; }

        public INavigatePages PageNavigator { get; }

        public ICommand ReturnCommand { get; }

        public ITrace Trace { get; }

        #endregion

        public ICommand SkipToRegistrationCommand { get; }

        /// <summary>
        /// Any required component that is not up to date counts, whatever its ShouldInstall flag;
        /// an optional one counts only when ticked, and up-to-date ones never count.
        /// </summary>
        public bool HasChosenComponentsToInstall => RequiredComponents.Any() || OptionalComponents.Any(p => p.ShouldInstall);

        public bool HasOptionalComponents => OptionalComponents.Any();

        public bool HasRequiredComponents => RequiredComponents.Any();

        public bool HasUpToDateComponents => UpToDateComponents.Any();

        /// <summary>
        /// True exactly when every wrapper is in the up-to-date group.
        /// </summary>
        public bool IsAllUpToDate => !HasRequiredComponents && !HasOptionalComponents;

        /// <summary>
        /// Read on each access, so the change raised by ShouldInstallChanged makes the view pick up
        /// a fresh value.
        /// </summary>
        public InstallerPage NextPage => PageNavigator.PeekNextPage.Value;

        public IEnumerable<EditComponentViewModel> AllComponentVMs { get; }

        public IEnumerable<EditComponentViewModel> OptionalComponents { get; }

        public IEnumerable<EditComponentViewModel> RequiredComponents { get; }

        public IEnumerable<EditComponentViewModel> UpToDateComponents { get; }

        private IEnumerable<IInstallationInfo> AllComponents { get; }

        /// <summary>
        /// Filters the raw components rather than the wrappers, so entries not shown on the page,
        /// such as an installed .NET runtime, still count if their flag is set.
        /// </summary>
        private IEnumerable<IInstallationInfo> ComponentsToInstall => AllComponents.Where(c => c.ShouldInstall);

        void ConfirmInstallation()
        {
            if (ComponentsToInstall.Any())
            {
                // Joins the names with ", " for the log; for a SoftwareInformation titled A and a
                // driver for model X the message reads "A, X Driver". Any other kind adds an empty
                // name between commas. Aggregate with no seed throws on an empty sequence, which
                // the Any check above rules out.
                var message = ComponentsToInstall.Select(c =>
                {
                    if (c is SoftwareInformation soft)
                    {
                        return soft.Title.ToString();
                    }

                    if (c is DeviceDriverInformation dev)
                    {
                        return dev.Model + " Driver";
                    }
                    return "";
                }).Aggregate((a, b) => a + ", " + b);
                Trace.Info("Confirming installation selection. [ToInstall: " + message + "]");
            }
            else
            {
                Trace.Info("No components selected to install. Continue to next page.");
            }
            PageNavigator.NextPage(false);
        }

        void Return(object obj)
        {
            PageNavigator.PreviousPage(false);
        }
    }
}
