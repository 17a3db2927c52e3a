/*
 * Checks two install-step parts in isolation: each kind of software install progress sets a step's
 * state, error message and installed version, and a percent animation settles on a rounded value.
 */
using System;
using System.Threading.Tasks;
using SolleLor.Application.ViewModel;
using SolleLor.Application.ViewModel.ViewModels;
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
            // Each event comes from its own factory. Only a failure carries a message and only a
            // success carries versions, so the other rows expect null for those.
            var progress = installEvent == InstallSoftwareEvent.Failed ? InstallSoftwareProgress.InstallerFailed(message)
                : installEvent == InstallSoftwareEvent.Succeeded ? InstallSoftwareProgress.Success(new Version(1, 2), new Version(1, 2))
                : InstallSoftwareProgress.Running();

            operation.Report(progress);

            Assert.Equal(state, operation.State);
            Assert.Equal(message, operation.ErrorMessage);
            // The installed version is the first version given to Success, here 1.2 for both
            // arguments.
            Assert.Equal(installEvent == InstallSoftwareEvent.Succeeded ? new Version(1, 2) : null, operation.InstalledVersion);
        }

        [Fact]
        public async Task A_progress_animation_stops_at_a_target_with_more_decimals()
        {
            using (var animation = new PercentAnimation(0, 1 / 3.0, PercentAnimation.StaticRate))
            {
                animation.StartAnimation();

                await Stores.Until(() => !animation.IsAnimating);
                // The target 1/3 is about 0.3333, but the animation ends on 0.33, its two-decimal
                // value, rather than the exact target.
                Assert.Equal(0.33, animation.CurrentPercent);
            }
        }
    }
}
