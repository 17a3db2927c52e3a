using System;
using SolleLor.Application.ViewModel;
using SolleLor.Application.WPF.Views.InstallPages;
using Xunit;

namespace SolleLor.Tests.Install
{
    public class OperationTests
    {
        [Theory]
        [InlineData(InstallSoftwareEvent.Start, ActionState.InProgress, null)]
        [InlineData(InstallSoftwareEvent.Succeeded, ActionState.Finished, null)]
        [InlineData(InstallSoftwareEvent.Failed, ActionState.Failed, "Exit Code: 1603")]
        public void Software_install_events_set_the_step_state(InstallSoftwareEvent installEvent, ActionState state, string message)
        {
            var operation = new InstallSoftwareOperation(SoftwareTitle.PrinterUtility, 5);
            var progress = installEvent == InstallSoftwareEvent.Failed ? InstallSoftwareProgress.InstallerFailed(message)
                : installEvent == InstallSoftwareEvent.Succeeded ? InstallSoftwareProgress.Success(new Version(1, 2), new Version(1, 2))
                : InstallSoftwareProgress.Running();

            operation.Report(progress);

            Assert.Equal(state, operation.State);
            Assert.Equal(message, operation.ErrorMessage);
            Assert.Equal(installEvent == InstallSoftwareEvent.Succeeded ? new Version(1, 2) : null, operation.InstalledVersion);
        }
    }
}
