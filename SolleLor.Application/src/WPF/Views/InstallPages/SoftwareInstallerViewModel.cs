/*
 * Installs one SoftwareInformation component as an IInstallAndVerify step. It picks an installer
 * by title, asks the file store for the update object for that title and version, and builds
 * progress operations for the steps the object requires. It then receives the media into a local
 * directory and runs the installer on the result. InstallerState moves from InProgress to Finished
 * or Failed, IsVerified records success so the install page can skip this step on a retry, and the
 * page sets IsRunningInSequence.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using SolleLor.Application.ViewModel;
using SolleLor.Application.WPF.Views.PrinterComponentOptions;
using SolleLor.Implementations;
using SolleLor.Manifest;
using Torlafen.WEB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Operations.DotNet;

namespace SolleLor.Application.WPF.Views.InstallPages
{
  public class SoftwareInstallerViewModel : ViewModelBase, IInstallAndVerify
  {
    private ActionState _installerState;
    private bool _isRunningInSequence;
    private OperationHost _operations;
    private double _progressPercentage;

    public SoftwareInstallerViewModel(SoftwareInformation info, IFileStore fileStore, ITrace trace)
    {
      Info = info;
      FileStore = fileStore;
      Trace = trace;

      Trace.Verbose($"Creating installer for {info.Title}. [Version: {info.Version}]");
    }

    public IFileStore FileStore { get; }
    public SoftwareInformation Info { get; }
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

    public async Task<bool> InstallAndVerify(CancellationToken token)
    {
      // Components not marked for install report Finished and return true at once; IsVerified
      // keeps its current value.
      if (Info.ShouldInstall == false)
      {
        InstallerState = ActionState.Finished;
        return true;
      }
      InstallerState = ActionState.InProgress;
      Trace.Verbose($"Starting installer for {Info.Title}. [Version: {Info.Version}]");
      // The installer is chosen before any media is received, so the choice depends only on the
      // title.
      var installer = GetInstaller(Info);
      var updateObject = FileStore.GetSoftwareUpdateObject(Info.Title, Info.Version);
      
      CreateOperationProgressObjects(updateObject);

      Trace.Info($"Receiving {Info.Title} installation media.");
      
      // Download and Extract are null when the update object does not require them. A null result
      // means the media was not received, and IsVerified is left as it was. The token reaches only
      // this call, so cancellation surfaces here and propagates to the caller.
      var fileResult = (string)await updateObject.ReceiveInLocalDirectoryAsync(Download, Extract, token);
      
      if (fileResult == null)
      {
        Trace.Warning($"Failed to receive {Info.Title} installation media successfully.");
        InstallerState = ActionState.Failed;
        return false;
      }
      
      Trace.Info($"Successfully received installation media file. Starting {Info.Title} installation...");
      // A false install result clears IsVerified and marks the step Failed; exceptions are left to
      // the caller.
      if (await installer.InstallAsync(fileResult, Info.Version, InstallOperation) == false)
      {
        Trace.Warning($"{Info.Title} installation media failed to complete.");
        IsVerified = false;
        InstallerState = ActionState.Failed;
        return false;
      }

      IsVerified = true;
      Trace.Info($"{Info.Title} verification successful.");

      InstallerState = ActionState.Finished;
      // The returned task completes 1.5 seconds after Finished is set, delaying the caller's next
      // step.
      await Task.Delay(TimeSpan.FromSeconds(1.5));

      return true;
    }

    public override string ToString() => $"Software {Info.Title}";
    
    private void CreateOperationProgressObjects(IFileStoreObject updateObject)
    {
      // Same layout as the .NET installer: optional download and extract operations in that order,
      // then the install operation named by the title.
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
      
      InstallOperation = new InstallSoftwareOperation(Info.Title, 5);
      ops.Add(InstallOperation);
      Operations = new OperationHost(ops.ToArray());
    }


    private SoftwareInstaller GetInstaller(SoftwareInformation info)
    {
      // EasyPrint, PowerTouchCreate9200 and TransactionTerminal go through ExeInstaller with an
      // empty third argument; every other title uses MsiInstaller, whose constructor takes the
      // installation before the title string.
      switch (info.Title)
      {
        case SoftwareTitle.EasyPrint:
        case SoftwareTitle.PowerTouchCreate9200:
        case SoftwareTitle.TransactionTerminal:

          return new ExeInstaller(info.Title.ToString(), info.CurrentInstallation, string.Empty, Trace);
        default:
          return new MsiInstaller(info.CurrentInstallation, info.Title.ToString(), Trace);
      }
    }
  }
}
