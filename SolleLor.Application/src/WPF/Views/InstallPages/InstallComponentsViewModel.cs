/*
 * Runs the install page: it creates an optional driver installer and one installer view model per
 * post-printer component. Only components marked ShouldInstall are kept, and the PT Create variant
 * that was not selected is dropped. InstallDriver and InstallSoftware each run one sequence with a
 * fresh CancellationTokenSource, record in IsDriverSequence which sequence ran last, and navigate
 * on only when that sequence fully succeeds. Retry reruns the last sequence, and since
 * InstallSoftware skips verified installers, a retry repeats only the failed ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Operations.DotNet;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using Torlafen.Common.UI.WPF.Command.Generic;
using SolleLor.Application.Manifest;
using SolleLor.Application.ViewModel;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Implementations;
using SolleLor.Manifest;
using SolleLor.Manifest.Remote;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Application.WPF.Views.PrinterComponentOptions;
using Torlafen.WEB;

namespace SolleLor.Application.WPF.Views.InstallPages
{
  public class InstallComponentsViewModel : ViewModelBase
  {
    private IEnumerable<IInstallAndVerify> _postPrinterInstallers;
    private IInstallAndVerify _selectedInstaller;

    public InstallComponentsViewModel(
      IPrinterInstallationInfo info,
      IFileStore fileStore,
      ITrace trace,
      INavigatePages pages)
    {
      Info = info;
      FileStore = fileStore;
      Trace = trace;
      PageNavigator = pages;

      // DriverInstaller stays null when the driver is not to be installed.
      if (Info.DriverComponent.ShouldInstall)
        DriverInstaller = new DriverInstallerViewModel(Info.DriverComponent, FileStore, trace);

      // ToList keeps one view model per component, so IsVerified and InstallerState survive from a
      // first run into a retry.
      PostPrinterInstallers = Info.PostPrinterComponents.Where(FilterUnselectedPTCreate)
        .Where(s => s.ShouldInstall)
        .Select(CreateInstallerVM)
        .ToList();
      // The driver installer, when present, comes before the post-printer installers.
      AllInstallers = new List<IInstallAndVerify>();
      if (DriverInstaller != null)
        AllInstallers = AllInstallers.Append(DriverInstaller);
      
      AllInstallers = AllInstallers.Concat(PostPrinterInstallers);

      // Cancel is enabled only while a sequence runs and a token source exists.
      CancelCommand = new RelayCommand(
        obj => Cancel(),
        obj => Installing && TokenSource != null);

      // Retry is enabled only when no sequence runs and the last one left an installer unverified.
      RetryCommand = new AsyncCommand<object, bool>(
        async obj => await RetryAsync(),
        obj => !Installing && HasSequenceFailed());
    }

    private IInstallAndVerify CreateInstallerVM(IInstallationInfo installInfo)
    {
      // Picks a view model by the runtime type of the info; any other type throws
      // InvalidOperationException.
      switch (installInfo)
      {
        case SoftwareInformation s:
          return new SoftwareInstallerViewModel(s, FileStore, Trace);
        case DeviceDriverInformation driver:
          return new DriverInstallerViewModel(driver, FileStore, Trace);
        case DotNetInformation dotNet:
          return new DotNetInstallerVM(dotNet, FileStore, Trace);
        default:
          throw new InvalidOperationException();
      }
    }
    

    public IFileStore FileStore { get; }
    public IPrinterInstallationInfo Info { get; }
    public INavigatePages PageNavigator { get; }
    public ITrace Trace { get; }
    public ICommand CancelCommand { get; }
    public IAsyncCommand InstallSoftwareCommand { get; }
    public ICommand RetryCommand { get; }

    public IEnumerable<IInstallAndVerify> AllInstallers { get; }
    public DriverInstallerViewModel DriverInstaller { get; }

    public bool DriverInstallSuccess => DriverInstaller.IsVerified;
    /// <summary>
    /// Value throws InvalidOperationException when the navigator reports no next page.
    /// </summary>
    public InstallerPage NextPage => PageNavigator.PeekNextPage.Value;

    public IInstallAndVerify SelectedInstaller
    {
      get => _selectedInstaller;
      set
      {
        _selectedInstaller = value;
        OnPropertyChanged(nameof(SelectedInstaller));
      }
    }

    public IEnumerable<IInstallAndVerify> PostPrinterInstallers
    {
      get => _postPrinterInstallers;
      set
      {
        _postPrinterInstallers = value;
        OnPropertyChanged(nameof(PostPrinterInstallers));
      }
    }

    /// <summary>
    /// True for an empty list, since All over no elements is true.
    /// </summary>
    public bool SoftwareInstallSuccess => PostPrinterInstallers.All(s => s.IsVerified);
    private bool IsDriverSequence { get; set; }
    private bool Installing { get; set; }
    private CancellationTokenSource TokenSource { get; set; }

    public async Task<bool> InstallDriver()
    {
      // A new token source per run keeps an earlier cancellation from carrying into a retry.
      TokenSource = new CancellationTokenSource();
      Installing = true;
      SetSequence(true);
      SelectedInstaller = DriverInstaller;
      try
      {
        if (await DriverInstaller.InstallAndVerify(TokenSource.Token))
        {
          Trace.Info($"Driver Installation succeeded. [Installer: {SelectedInstaller}]");
          InstallationFinished();
          return true;
        }

        Trace.Info($"Driver Installation failed. [Installer: {SelectedInstaller}]");
        return false;
      }
      catch (OperationCanceledException e)
      {
        // Cancellation marks the driver Cancelled and other exceptions mark it Failed; both return
        // false, so retry stays available.
        Trace.Warning("Driver installation cancelled");
        DriverInstaller.InstallerState = ActionState.Cancelled;
        return false;
      }
      catch (Exception e)
      {
        Trace.Warning(ExceptionMessage.Handled(e, "Unexpected exception in driver installation."));
        DriverInstaller.InstallerState = ActionState.Failed;
        return false;
      }
      finally
      {
        Installing = false;
        RetryCommand.RaiseCanExecuteChanged();
        CancelCommand.RaiseCanExecuteChanged();
      }
    }

    public async Task<bool> InstallSoftware()
    {
      TokenSource = new CancellationTokenSource();
      Trace.Verbose("Beginning software installation sequence");
      SetSequence(false);
      Installing = true;
      bool allSuccess = true;
      try
      {
        // Example: with three installers where the second fails, the third still runs and false is
        // returned; a retry then skips the verified first and third and reruns only the second.
        foreach (var installer in PostPrinterInstallers)
        {
          if (installer.IsVerified)
            continue;

          SelectedInstaller = installer;
          Trace.Info($"Starting Installation. [Installer: {SelectedInstaller}]");
          try
          {
            installer.InstallerState = ActionState.InProgress;
            if (await installer.InstallAndVerify(TokenSource.Token) == false)
            {
              Trace.Warning($"Installation failed. [Installer: {SelectedInstaller}]");
              allSuccess = false;
            }
          }
          catch (OperationCanceledException e)
          {
            // Cancellation ends the whole sequence at once and returns false without navigating;
            // finally still clears Installing and refreshes both commands.
            Trace.Warning($"Software installation cancelled. [Installer: {SelectedInstaller}]");
            installer.InstallerState = ActionState.Cancelled;
            return false;
          }
          catch (Exception e)
          {
            // Any other exception marks only this installer Failed, and the loop moves on to the
            // next one.
            Trace.Warning(ExceptionMessage.Handled(e, $"Unexpected exception in software installation. [Installer: {SelectedInstaller}]"));
            installer.InstallerState = ActionState.Failed;
            allSuccess = false;
          }
        }
      }
      finally
      {
        Installing = false;
        RetryCommand.RaiseCanExecuteChanged();
        CancelCommand.RaiseCanExecuteChanged();
      }


      // Installers skipped as already verified count as success, so a retry that clears every
      // failure navigates on.
      if (allSuccess)
      {
        Trace.Info("Software install success. Navigate to next page automatically");
        InstallationFinished();
        return true;
      }

      Trace.Info("Install failure(s).  Don't navigate to Registration page");
      return false;
    }

    private void Cancel()
    {
      Trace.Info("Installation Cancel requested.");
      // CancelCommand's enable check already requires a token source, so this guards direct calls.
      if (TokenSource == null)
        throw new InvalidOperationException("Cannot cancel install when there is no token defined.");
      TokenSource.Cancel();
    }

    private bool FilterUnselectedPTCreate(IInstallationInfo info)
    {
      // Components other than software always pass; EasyPrint is kept only when Easy is selected,
      // and PowerTouchCreate9200 only when PowerTouch9200 is selected.
      if (info is not SoftwareInformation s)
        return true;

      if (s.Title == SoftwareTitle.EasyPrint && Info.SelectedPTCreateVersion != PTCreateVersion.Easy)
        return false;
      
      if (s.Title == SoftwareTitle.PowerTouchCreate9200 && Info.SelectedPTCreateVersion != PTCreateVersion.PowerTouch9200)
        return false;

      return true;
    }

    /// <summary>
    /// IsDriverSequence is true when the driver ran last. Only that run's results decide whether
    /// retry is offered.
    /// </summary>
    private bool HasSequenceFailed() =>
      IsDriverSequence ? DriverInstaller.IsVerified == false : SoftwareInstallSuccess == false;

    /// <summary>
    /// The argument is true only when the next page is Finish; a null next page compares false.
    /// </summary>
    private void InstallationFinished() =>
      PageNavigator.NextPage(PageNavigator.PeekNextPage == InstallerPage.Finish);

    private async Task<bool> RetryAsync()
    {
      // Reruns whichever sequence ran last.
      if (IsDriverSequence)
        return await InstallDriver();
      return await InstallSoftware();
    }
    
    private void SetSequence(bool isDriver)
    {
      // Flags only the running group as in sequence and clears the flag on the other group.
      IsDriverSequence = isDriver;
      if (DriverInstaller != null)
        DriverInstaller.IsRunningInSequence = isDriver;
      foreach (var s in PostPrinterInstallers) 
        s.IsRunningInSequence = !isDriver;
    }
  }
}
