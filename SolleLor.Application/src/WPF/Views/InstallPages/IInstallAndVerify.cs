/*
 * Declares an install step that reports its state, progress and verification, and can run with or
 * without a cancellation token, returning an asynchronous success flag.
 */
using System.Threading;
using System.Threading.Tasks;
using SolleLor.Application.ViewModel;

namespace SolleLor.Application.WPF.Views.InstallPages
{
    public interface IInstallAndVerify
    {
        ActionState InstallerState { get; set; }
        bool IsVerified { get; }
        bool IsRunningInSequence { get; set; }
        OperationHost Operations { get; }
        double ProgressPercentage { get; }
        Task<bool> InstallAndVerify(CancellationToken token);
        Task<bool> InstallAndVerify();
    }
}
