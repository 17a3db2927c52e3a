/*
 * View model for the page shown when a file transfer fails. Retry receives the stored file object
 * again, Cancel stops the attempt that is running, and Close shuts the application down.
 * RetryState drives the commands: Retry and Close are disabled while a retry is InProgress, while
 * Cancel is always enabled. A successful retry raises DownloadComplete with the package and then
 * moves to the next page. A failure or cancellation keeps this page and records the outcome in
 * RetryState.
 */
using SolleLor.Application.WPF.Views.InstallPages;
using SolleLor.Application.WPF.Views.Navigation;
using Torlafen.WEB;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;
using System.Threading.Tasks;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;

namespace SolleLor.Application.WPF.Views
{
    public class MissingConnectionViewModel : ViewModelBase, IDisposable
    {
        public MissingConnectionViewModel(IFileStoreObject retryFileObject, InstallerPage continuePage,
                                          INavigatePages pageNavigator, Vendor oem,
                                          IShutdownApplication shutdownSource, ITrace trace)
        {
            RetryFileObject = retryFileObject;
            PageNavigator = pageNavigator;
            ContinuePage = continuePage;
            Oem = oem;
            ShutdownSource = shutdownSource;
            Trace = trace;

            // An async command whose task returns the retry result. Its can-execute check is
            // re-queried by the RetryState setter.
            RetryCommand = new Torlafen.Common.UI.WPF.Command.Generic.AsyncCommand<object, bool>(Retry, (obj) => RetryState != ActionState.InProgress);
            CancelCommand = new RelayCommand((obj) => Cancel());
            CloseCommand = new RelayCommand((obj) => Shutdown(), (obj) => RetryState != ActionState.InProgress);
        }

        /// <summary>
        /// Invoked when downloading is finished.
        /// </summary>
        public event EventHandler<FilePackage> DownloadComplete;

        public Vendor Oem { get; }

        public InstallerPage ContinuePage { get; }

        private INavigatePages PageNavigator { get; }

        private IFileStoreObject RetryFileObject { get; }

        private IShutdownApplication ShutdownSource { get; }

        private ITrace Trace { get; }

        // Command accessbiles in UI
        public ICommand CancelCommand { get; }

        public ICommand CloseCommand { get; }

        public ICommand RetryCommand { get; }

        /// <summary>
        /// Replaced at each retry, so a cancellation stops only the retry that was running.
        /// </summary>
        private CancellationTokenSource CancelSource { get; set; } = new CancellationTokenSource();

        /// <summary>
        /// Dropping all DownloadComplete subscribers means the view model no longer keeps their
        /// handlers alive or calls them.
        /// </summary>
        public void Dispose()
        {
            this.DownloadComplete = null;
        }
        
        private ActionState _retryState;

        public ActionState RetryState
        {
            get => _retryState;
            // Raises the change and re-queries both commands on every assignment, even if the
            // value has not changed, so the buttons always match the state.
            set
            {
                _retryState = value;
                base.OnPropertyChanged(nameof(RetryState));
                RetryCommand.RaiseCanExecuteChanged();
                CloseCommand.RaiseCanExecuteChanged();
            }
        }

        private void Cancel()
        {
            Trace.Info($"Cancelling retry operation. [FileStoreOperation: {RetryFileObject}]");
            // Only affects the source set by the latest Retry. A cancel before any retry cancels
            // the initial source, which the next Retry replaces.
            CancelSource.Cancel();
        }

        private async Task<bool> Retry(object obj)
        {
            Trace.Info($"Retrying file operation. [FileStoreOperation: {RetryFileObject}]");
            RetryState = ActionState.InProgress;
            // A fresh source per attempt means an earlier cancel does not stop this retry at once.
            CancelSource = new CancellationTokenSource();

            try
            {
                var package = await RetryFileObject.ReceiveInLocalDirectoryAsync(null, null, CancelSource.Token);
                if (package.Result)
                {
                    Trace.Info($"Retry file operation success. [FinalLocation: {package.DestinationPath}]");
                    RetryState = ActionState.Finished;
                    // Subscribers get the package before navigation moves on.
                    DownloadComplete?.Invoke(this, package);
                    PageNavigator.NextPage(false);
                }
                else
                {
                    Trace.Warning($"Retry file operation failure. [Error: {package.Error}]");
                    RetryState = ActionState.Failed;
                }
                return package.Result;
            }
            catch (OperationCanceledException)
            {
                Trace.Warning("Retry file operation cancelled.");
                RetryState = ActionState.Cancelled;
                return false;
            }
        }

        private void Shutdown()
        {
            Trace.Info("Shutting down application from missing connection.");
            ShutdownSource.Shutdown();
        }
    }
}
