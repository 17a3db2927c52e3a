/*
 * Installs one .NET version as an IInstallAndVerify step. It asks the file store for the update
 * object matching the version string and builds progress operations for the download, extract and
 * install steps that object needs. It then receives the media into a local directory and runs
 * DotNetInstaller on the result. InstallerState moves from InProgress to Finished or Failed, and
 * IsVerified records success, which the install page uses to skip or retry this step; the page
 * also sets IsRunningInSequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Operations.DotNet;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using SolleLor.Application.ViewModel;
using SolleLor.Application.WPF.Views.PrinterComponentOptions;
using SolleLor.Manifest;
using Torlafen.WEB;

namespace SolleLor.Application.WPF.Views.InstallPages
{
  public class DotNetInstallerVM : ViewModelBase, IInstallAndVerify
  {
    private ActionState _installerState;
    private bool _isRunningInSequence;
    private OperationHost _operations;
    private double _progressPercentage;

    public DotNetInstallerVM(DotNetInformation info, IFileStore fileStore, ITrace trace)
    {
      Info = info;
      FileStore = fileStore;
      Trace = trace;

      Trace.Verbose($"Creating installer for .NET. [Version: {info.VersionString}]");
    }

    public IFileStore FileStore { get; }
    public DotNetInformation Info { get; }
    public ITrace Trace { get; }

    public ActionState InstallerState
    {
      get => _installerState;
      set
      {
        _installerState = value;
        OnPropertyChanged(nameof(InstallerState));
      }
    }

    public bool IsRunningInSequence
    {
      get => _isRunningInSequence;
      set
      {
        _isRunningInSequence = value;
        OnPropertyChanged(nameof(IsRunningInSequence));
      }
    }

    public bool IsVerified { get; private set; }

    public OperationHost Operations
    {
      get => _operations;
      set
      {
        _operations = value;
        OnPropertyChanged(nameof(Operations));
      }
    }

    public double ProgressPercentage
    {
      get => _progressPercentage;
      private set
      {
        _progressPercentage = value;
        OnPropertyChanged(nameof(ProgressPercentage));
      }
    }

    private DownloadOperation Download { get; set; }
    private ExtractOperation Extract { get; set; }
    private InstallSoftwareOperation InstallOperation { get; set; }

    public async Task<bool> InstallAndVerify() => await InstallAndVerify(CancellationToken.None);

    /// <summary>
    /// When the component is not marked for install, reports Finished and returns true at once
    /// without setting IsVerified.
    /// </summary>
    public async Task<bool> InstallAndVerify(CancellationToken token)
    {
      if (Info.ShouldInstall == false)
      {
        InstallerState = ActionState.Finished;
        return true;
      }
      InstallerState = ActionState.InProgress;
      
      Trace.Verbose($"Starting installer for .NET. [Version: {Info.Version}]");
      var updateObject = FileStore.GetDotNetUpdateObject(Info.VersionString);
      
      CreateOperationProgressObjects(updateObject);

      Trace.Info("Receiving .NET " + Info.VersionString + " installation media.");
      
      // Download and Extract stay null when the update object does not require them, and a null
      // result counts as failed receipt. The token reaches only this receive step, so cancellation
      // surfaces here and propagates to the caller; the install step below is not given the token.
      var fileResult = (string)await updateObject.ReceiveInLocalDirectoryAsync(Download, Extract, token);
      
      if (fileResult == null)
      {
        Trace.Warning("Failed to receive .NET " + Info.VersionString + " installation media successfully.");
        InstallerState = ActionState.Failed;
        return false;
      }
      
      Trace.Info("Successfully received installation media file. Starting .NET " + Info.VersionString + " installation...");
      // A false install result clears IsVerified and marks the step Failed; exceptions from either
      // await are not caught here.
      if (await DotNetInstaller.InstallAsync(fileResult, Info.VersionString, InstallOperation) == false)
      {
        Trace.Warning(".NET " + Info.VersionString + " installation media failed to complete.");
        IsVerified = false;
        InstallerState = ActionState.Failed;
        return false;
      }

      IsVerified = true;
      Trace.Info(".NET " + Info.VersionString + " verification successful.");

      InstallerState = ActionState.Finished;
      // The task completes 1.5 seconds after the state turns Finished, so a caller awaiting it
      // moves on only after that pause.
      await Task.Delay(TimeSpan.FromSeconds(1.5));

      return true;
    }

    public override string ToString() => $".NET {Info.VersionString}";

    private void CreateOperationProgressObjects(IFileStoreObject updateObject)
    {
      // Operations lists download and then extract, each only when FileOperationsRequired carries
      // its flag, and always ends with the install step.
      var ops = new List<Operation>();
      if (updateObject.FileOperationsRequired.HasFlag(FileOperationsRequired.Download))
      {
        Download = new DownloadOperation(20);
        ops.Add(Download);
      }

      if (updateObject.FileOperationsRequired.HasFlag(FileOperationsRequired.Extract))
      {
        Extract = new ExtractOperation(10);
        ops.Add(Extract);
      }
      
      InstallOperation = new InstallSoftwareOperation(SoftwareTitle.DotNet, 5);
      ops.Add(InstallOperation);
      Operations = new OperationHost(ops.ToArray());
    }
  }
}
