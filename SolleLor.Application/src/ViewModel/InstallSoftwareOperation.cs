/*
 * Maps software-install events onto the shared Operation state for one SoftwareTitle, driving
 * progress toward fixed fractions since no byte counts arrive. Start aims at 0.1 and
 * DownloadSucceeded at 0.9, both animated; Succeeded moves to 1 and records the installed and
 * target versions. Failed copies the message, while DownloadFailed fails without one.
 */
using System;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.InstallPages;
using SolleLor.Devices;

namespace SolleLor.Application.ViewModel
{
    public class InstallSoftwareOperation : Operation, IProgress<InstallSoftwareProgress>
    {
        private string _errorMessage;
        private Version _installedVersion;
        private InstallSoftwareEvent _installSoftwareEvent;
        private Version _targetVersion;

        public InstallSoftwareOperation(SoftwareTitle title, int relativeLength) : base("Install Software", relativeLength)
        {
            SoftwareTitle = title;
        }
        public string ErrorMessage { get => _errorMessage; set { _errorMessage = value; OnPropertyChanged(nameof(ErrorMessage)); } }

        public Version InstalledVersion
        {
            get => _installedVersion;
            set
            {
                _installedVersion = value;

                OnPropertyChanged(nameof(InstalledVersion));
            }
        }

        public InstallSoftwareEvent InstallEvent { get => _installSoftwareEvent; set { _installSoftwareEvent = value; OnPropertyChanged(nameof(InstallEvent)); } }
        public SoftwareTitle SoftwareTitle { get; }

        public Version TargetVersion
        {
            get => _targetVersion;
            set
            {
                _targetVersion = value;

                OnPropertyChanged(nameof(TargetVersion));
            }
        }

        public void Report(InstallSoftwareProgress value)
        {
            // Stored before the switch so the event is visible to bindings even when no case
            // handles it.
            InstallEvent = value.InstallEvent;

            switch (InstallEvent)
            {
                // Both fractions are animation targets; if one is still running when the next
                // event arrives, Operation retargets it instead of starting over.
                case InstallSoftwareEvent.Start:
                    State = ActionState.InProgress;
                    SetProgressPercentage(0.1, PercentAnimation.InvertedProximityRateCalculation);
                    break;

                case InstallSoftwareEvent.DownloadSucceeded:
                    State = ActionState.InProgress;
                    SetProgressPercentage(0.9, PercentAnimation.InvertedProximityRateCalculation);
                    break;

                case InstallSoftwareEvent.Succeeded:
                    State = ActionState.Finished;
                    InstalledVersion = value.InstalledVersion;
                    TargetVersion = value.TargetVersion;
                    // 1 is passed with StaticRate; Operation snaps to it only if the bar is within
                    // 0.03, otherwise it animates up to it.
                    SetProgressPercentage(1, PercentAnimation.StaticRate);
                    break;

                case InstallSoftwareEvent.Failed:
                    ErrorMessage = value.ErrorMessage;
                    State = ActionState.Failed;
                    break;

                // Unlike Failed, no message is copied, so ErrorMessage keeps any earlier value.
                case InstallSoftwareEvent.DownloadFailed:
                    State = ActionState.Failed;
                    break;

                default:
                    break;
            }
        }
    }
}
