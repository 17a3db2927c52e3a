/*
 * Downloads, extracts and installs one device driver while exposing its state and progress to WPF
 * bindings. InstallAndVerify picks an install strategy from the model and asks the file store for
 * the driver update object. It then builds progress operations for the steps that object needs,
 * receives the media into a local directory and passes the resulting file to DriverInstaller.
 * CreateOperationsProgressObjects has to run before the receive call, because the Download and
 * Extract operations it creates are handed to that call. InstallerState goes to InProgress, then
 * to Failed or Finished.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using SolleLor.Application.ViewModel;
using SolleLor.Implementations;
using SolleLor.Manifest;
using Torlafen.WEB;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SolleLor.Application.WPF.Views.InstallPages
{
    public class DriverInstallerViewModel : ViewModelBase, IInstallAndVerify
    {
        private ActionState _installerState;
        private bool _isRunningInSequence;
        private OperationHost _operations;
        private double _progressPercentage;

        public DriverInstallerViewModel(DeviceDriverInformation info, IFileStore fileStore, ITrace trace)
        {
            this.Info = info;
            this.FileStore = fileStore;
            this.Trace = trace;
            this.Trace.Verbose($"Creating installer for {info.Model} driver. [Version: {info.Version}]");
        }

        public IFileStore FileStore { get; }
        public DeviceDriverInformation Info { get; }
        public ITrace Trace { get; }
        public string HardwareID => this.Info.HardwareID;
        public ActionState InstallerState
        {
            get { return _installerState; }
            set { _installerState = value; OnPropertyChanged(nameof(InstallerState)); }
        }
        public bool IsRunningInSequence
        {
            get { return _isRunningInSequence; }
            set { _isRunningInSequence = value; OnPropertyChanged(nameof(IsRunningInSequence)); }
        }
        public bool IsVerified { get; private set; }
        public OperationHost Operations
        {
            get { return _operations; }
            set { _operations = value; OnPropertyChanged(nameof(Operations)); }
        }
        public double ProgressPercentage
        {
            get { return _progressPercentage; }
            private set { _progressPercentage = value; OnPropertyChanged(nameof(ProgressPercentage)); }
        }
        private DownloadOperation Download { get; set; }
        private ExtractOperation Extract { get; set; }
        private InstallDriverOperation InstallDriverOperation { get; set; }
        /// <summary>
        /// Same as the token overload with CancellationToken.None, so the receive step cannot be
        /// cancelled.
        /// </summary>
        public async Task<bool> InstallAndVerify()
        {
            return await InstallAndVerify(CancellationToken.None);
        }

        public async Task<bool> InstallAndVerify(CancellationToken token)
        {
            // A skipped driver reports success and leaves InstallerState, IsVerified and
            // Operations unchanged, so callers treat it as done.
            if (!this.Info.ShouldInstall)
            {
                return true;
            }

            this.InstallerState = ActionState.InProgress;

            this.Trace.Verbose($"Starting installer for {this.Info.Model} driver. [Version: {this.Info.Version}]");
            var driverVersion = this.Info.Version;
            // The Msi model uses the MSI strategy. Every other model uses the CAT file strategy,
            // built from the model's registration, with this driver's HardwareID passed as the ID
            // to replace.
            var installStrategy = this.Info.Model == PrinterModel.Msi
                ? (IDriverInstallStrategy)new MsiDriverInstallStrategy(Trace)
                : new CatFileDriverInstallStrategy(this.Info.Model.GetRegistration(), this.Trace, hardwareIdToReplace: this.Info.HardwareID);
            DriverInstaller installer = new DriverInstaller(this.Info.InstalledDriverInfo, installStrategy, this.Trace);

            IFileStoreObject driverUpdate = this.FileStore.GetDriverUpdateObject(this.Info.Model, driverVersion);
            // Sets Download, Extract and InstallDriverOperation. The first two are passed to the
            // receive call on the next line.
            CreateOperationsProgressObjects(driverUpdate);
            string installFile = await driverUpdate.ReceiveInLocalDirectoryAsync(this.Download, this.Extract, token);

            // A null or empty path means the media was not received. The installer is never run,
            // and IsVerified keeps its previous value.
            if (string.IsNullOrEmpty(installFile))
            {
                this.Trace.Warning($"Failed to receive {this.Info.Model} driver installation media successfully.");
                this.InstallerState = ActionState.Failed;
                return false;
            }

            this.Trace.Info($"Successfully received installation media file. Starting {this.Info.Model} driver installation...");
            if (!await installer.InstallAsync(installFile, driverVersion, this.InstallDriverOperation))
            {
                this.Trace.Warning($"{this.Info.Model} driver installation media failed to complete.");
                this.IsVerified = false;
                this.InstallerState = ActionState.Failed;
                return false;
            }

            // Verification here means only that InstallAsync returned true; no separate check
            // follows.
            this.IsVerified = true;
            this.Trace.Info($"{this.Info.Model} driver verification successful.");
            this.InstallerState = ActionState.Finished;

            await Task.Delay(System.TimeSpan.FromSeconds(1.5)); // Allow read of finished operation for 1.5 seconds.
            return true;
        }

        public override string ToString()
        {
            // For example, "Driver Msi" for the Msi model.
            return "Driver " + this.Info.Model.ToString();
        }

        /// <summary>
        /// Operations are listed in the order download, extract, install. The first two are created
        /// only when the update object's FileOperationsRequired flags include them. When a flag is
        /// absent, the matching property is not assigned here and keeps whatever value it already
        /// held. Replacing Operations raises its change notification, so bound views pick up the
        /// new set.
        /// </summary>
        private void CreateOperationsProgressObjects(IFileStoreObject updateObject)
        {
            var ops = new List<Operation>();
            if (updateObject.FileOperationsRequired.HasFlag(FileOperationsRequired.Download))
            {
                Download = new DownloadOperation(20);
                ops.Add(Download);
            }
            if (updateObject.FileOperationsRequired.HasFlag(FileOperationsRequired.Extract))
            {
                Extract = new ExtractOperation(20);
                ops.Add(Extract);
            }

            InstallDriverOperation = new InstallDriverOperation(this.Info.Model, 5);
            ops.Add(InstallDriverOperation);
            this.Operations = new OperationHost(ops.ToArray());
        }
    }
}
