/*
 * Wraps one installation component for display. The constructor picks a localized name and
 * description according to the component's concrete type and reads the installed version once.
 * ReleaseVersion and ShouldInstall read straight through to the component. Setting ShouldInstall
 * writes to the component itself, raises a property change and fires ShouldInstallChanged with the
 * new value, which the selection page listens to. IsUpToDate is virtual so a subclass can compare
 * more than one version.
 */
using System;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using SolleLor.Application.ViewModel;
using SolleLor.Application.WPF.Properties;

namespace SolleLor.Application.WPF.Views.ComponentPages
{
    public class EditComponentViewModel : ViewModelBase
    {
        /// <summary>
        ///     ViewModel used to update the state of an installed component and display it properly in a view.
        /// </summary>
        /// <param name="component">Component to pull data from.</param>
        /// <param name="isRequired">Is this a required component or an optional one?</param>
        public EditComponentViewModel(IInstallationInfo component, bool isRequired, ITrace trace)
        {
            Component = component;
            IsRequired = isRequired;
            Trace = trace;

            // Only software, device driver and .NET components are handled; any other
            // IInstallationInfo makes the constructor throw InvalidOperationException, so a new
            // kind needs a case here and in the description switch.
            ComponentName = component switch
            {
                SoftwareInformation soft => StringResourceIdentifier.GetLocalizedSoftwareTitle(soft.Title),
                DeviceDriverInformation driver => String.Format(Strings.DriverTitle, StringResourceIdentifier.GetPrinterName(driver.Model)),
                DotNetInformation dotNet => $".NET {dotNet.Version}",
                _ => throw new InvalidOperationException()
            };
            ComponentDescription = component switch
            {
                SoftwareInformation soft => StringResourceIdentifier.GetSoftwareDescription(soft.Title),
                DeviceDriverInformation driver when driver.Model == PrinterModel.SvasScanner => "Optional. You may have purchased a DataLogic scanner through Torlafen. Install the driver to use this scanner.",
                DeviceDriverInformation _ => Strings.PrinterDriverRequired,
                DotNetInformation _ => "Other software to be installed requires this .NET runtime",
                _ => throw new InvalidOperationException()
            };

            // Read once and never refreshed, even if the component is installed while this object
            // exists.
            InstalledVersion = Component.GetInstalledVersion();
        }

        public IInstallationInfo Component { get; }

        public ITrace Trace { get; }

        public event EventHandler<bool> ShouldInstallChanged;

        public string ComponentDescription { get; }

        public string ComponentName { get; }

        public Version InstalledVersion { get; }

        public bool IsRequired { get; }

        /// <summary>
        /// Uses Version comparison: with release 2.1 and installed 2.0 the result is false, and
        /// with installed 2.1 it is true. A null InstalledVersion compares as smaller, so a
        /// component that reports no installed version is not up to date.
        /// </summary>
        public virtual bool IsUpToDate => ReleaseVersion <= InstalledVersion;

        public Version ReleaseVersion => Component.Version;

        public bool ShouldInstall
        {
            get => Component.ShouldInstall;
            set
            {
                // The event and notification fire only on a real change.
                if (ShouldInstall != value)
                {
                    Component.ShouldInstall = value;
                    OnPropertyChanged();
                    ShouldInstallChanged?.Invoke(this, Component.ShouldInstall);
                }
            }
        }
    }
}
