/*
 * Maps driver-install events onto the shared Operation state; no byte counts are reported, so
 * progress is driven toward fixed fractions instead. Start animates toward 0.7, Succeeded sets
 * 0.9, and InstalledNewerVersion sets 1 and records the version found. Model records which printer
 * the driver is for.
 */
using System;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.InstallPages;
using SolleLor.Devices;

namespace SolleLor.Application.ViewModel
{
    public class InstallDriverOperation :
        Operation, IProgress<InstallDriverProgress>
    {
        private Version _installedVersion;
        private InstallDriverEvent _installState;

        public InstallDriverOperation(PrinterModel model, int relativeLength) : base("Install Driver", relativeLength)
        {
            Model = model;
        }

        public Version InstalledVersion
        {
            get => _installedVersion;
            set
            {
                _installedVersion = value;

                OnPropertyChanged(nameof(InstalledVersion));
            }
        }

        public InstallDriverEvent InstallState { get => _installState; set { _installState = value; OnPropertyChanged(nameof(InstallState)); } }
        public PrinterModel Model { get; }

        public void Report(InstallDriverProgress value)
        {
            // InstallState is stored before the switch so bindings see every event, including ones
            // the switch ignores.
            InstallState = value.InstallEvent;
            switch (InstallState)
            {
                case InstallDriverEvent.Start:
                    State = ActionState.InProgress;
                    // Start only sets a target; the bar moves toward 0.7 at the
                    // InvertedProximityRateCalculation rate instead of jumping.
                    SetProgressPercentage(0.7, PercentAnimation.InvertedProximityRateCalculation);
                    break;

                case InstallDriverEvent.Succeeded:
                    State = ActionState.Finished;
                    SetProgressPercentage(0.9, PercentAnimation.StaticRate);
                    break;

                // Only this case records DriverVersion; a plain Succeeded leaves InstalledVersion
                // unchanged.
                case InstallDriverEvent.InstalledNewerVersion:
                    InstalledVersion = value.DriverVersion;
                    State = ActionState.Finished;
                    SetProgressPercentage(1, PercentAnimation.StaticRate);
                    break;

                case InstallDriverEvent.Failed:
                    ErrorMessage = value.ErrorMessage;
                    State = ActionState.Failed;
                    break;

                // A rejected newer version and a cancel both end as Failed but leave ErrorMessage
                // as it was.
                case InstallDriverEvent.RejectedNewerVersion:
                case InstallDriverEvent.Cancelled:
                    State = ActionState.Failed;
                    break;

                default:
                    break;
            }
        }
    }
}
