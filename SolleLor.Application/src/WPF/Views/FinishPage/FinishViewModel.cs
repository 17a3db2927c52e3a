/*
 * Backs the final installer page by building a list of installed programs that may be offered for
 * launch, once at construction. Each program is wrapped in a ShouldDecorator whose flag starts
 * true, and toggling any flag re-raises WillLaunch and re-evaluates the launch command. That
 * command starts every flagged program and then shuts the application down.
 * GetFilteredSoftwareComponents keeps at most one of the two PT Create variants, and ShouldLaunch
 * decides by title which installed programs appear.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using SolleLor.Application.ViewModel;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SolleLor.Application.WPF.Views.FinishPage
{
  public class FinishViewModel : ViewModelBase
  {
    public FinishViewModel(
      IPrinterInstallationInfo info, 
      IShutdownApplication shutdownService,
      INavigatePages pages,
      ITrace trace)
    {
      Info = info;
      ShutdownService = shutdownService;
      PageNavigator = pages;
      Trace = trace;
      // ToList runs the query once here, so the decorators and their handlers persist; if it
      // stayed lazy, each enumeration of InstalledSoftware would build new wrappers and lose the
      // user's choices. Because of the && short-circuit, ShouldLaunch only sees titles that have
      // an installed version.
      InstalledSoftware = GetFilteredSoftwareComponents(info)
        .Where(c => c.GetInstalledVersion() != null && ShouldLaunch(c.Title))
        .Select(c =>
        {
          var launcher = new ShouldDecorator<ILaunch>(new SoftwareLauncher(c, Trace));
          // The handler reads LaunchAndCloseCommand only when a flag changes, which happens after
          // the constructor has assigned it below.
          launcher.PropertyChanged += (s, a) =>
          {
            OnPropertyChanged(nameof(WillLaunch));
            LaunchAndCloseCommand.RaiseCanExecuteChanged();
          };
          return launcher;
        })
        .ToList();
      
      // Launch runs before Close, so an exception thrown by a launcher leaves the application
      // open; the command is enabled only while at least one entry is flagged.
      LaunchAndCloseCommand = new RelayCommand(
        obj =>
        {
          Launch();
          Close();
        },
        obj => WillLaunch);

      // Enabled only while the navigator reports a previous page.
      PreviousPageCommand = new RelayCommand(
        obj => ReviewRegistration(), 
        _ => PageNavigator.PeekPreviousPage != null);
      CloseCommand = new RelayCommand(
        obj => Close()
        );
    }
    
    
    // Return the list of SoftwareInformation objects in the info param, removing the correct
    // PowerTouch Create version based on Info.SelectedPTCreateVersion
    private static IEnumerable<SoftwareInformation> 
      GetFilteredSoftwareComponents(IPrinterInstallationInfo info)
    {
      // Components that are neither variant pass straight through, and the two variants are held
      // aside so that only one can be added back.
      SoftwareInformation powerTouch9200 = null;
      SoftwareInformation easyPrint = null;
      IList<SoftwareInformation> list = new List<SoftwareInformation>();
      foreach (var c in info.PostPrinterComponents.OfType<SoftwareInformation>())
      {
        if (c.Title == SoftwareTitle.PowerTouchCreate9200)
          powerTouch9200 = c;
        else if (c.Title == SoftwareTitle.EasyPrint)
          easyPrint = c;
        else
          list.Add(c);
      }
      
      // If either variant is missing from the components, neither is added back, not even the one
      // that is present.
      if (powerTouch9200 == null || easyPrint == null)
        return list;

      var powerTouch9200Version = powerTouch9200.GetInstalledVersion();
      var easyPrintVersion = easyPrint.GetInstalledVersion();
      
      // The selected variant is preferred, and the other is the fallback when the preferred one
      // has no installed version; if neither is installed, neither is added. Example:
      // PowerTouch9200 selected, 9200 not installed, EasyPrint installed, so EasyPrint is added.
      // Any selection other than PowerTouch9200 prefers EasyPrint.
      if (info.SelectedPTCreateVersion == PTCreateVersion.PowerTouch9200)
      {
        if (powerTouch9200Version != null)
          list.Add(powerTouch9200);
        else if (easyPrintVersion != null)
          list.Add(easyPrint);
      }
      else
      {
        if (easyPrintVersion != null)
          list.Add(easyPrint);
        else if (powerTouch9200Version != null)
          list.Add(powerTouch9200);
      }
        
      return list;
    }

    public IPrinterInstallationInfo Info { get; }
    public INavigatePages PageNavigator { get; }
    public IShutdownApplication ShutdownService { get; }
    public ITrace Trace { get; }
    
    public ICommand CloseCommand { get; }
    public ICommand LaunchAndCloseCommand { get; }
    public ICommand PreviousPageCommand { get; }

    public IEnumerable<ShouldDecorator<ILaunch>> InstalledSoftware { get; }
    /// <summary>
    /// False when no installed component passed the filters.
    /// </summary>
    public bool IsAnySoftwareInstalled => InstalledSoftware.Count() > 0;
    public PrinterModel PrinterModel => Info.Model;
    /// <summary>
    /// False for an empty list, which keeps the launch-and-close command disabled.
    /// </summary>
    public bool WillLaunch => InstalledSoftware.Any(s => s.Should);
    public InstallerPage? PreviousPage => PageNavigator.PeekPreviousPage;

    /// <summary>
    /// Close the application
    /// </summary>
    public void Close()
    {
      Trace.Info("Closing application from Finish page");
      ShutdownService.Shutdown();
    }

    /// <summary>
    /// Launch the installed software the user selected
    /// </summary>
    public void Launch()
    {
      
      // Starts flagged entries in list order; a SoftwareLauncher throws NotSupportedException when
      // no process starts, and that stops the remaining launches.
      foreach (var s in InstalledSoftware)
      {
        if (s.Should)
          s.Value.Launch();
      }
    }
    
    /// <summary>
    /// Navigate back to the previous page
    /// </summary>
    public void ReviewRegistration() => PageNavigator.PreviousPage(false);
    
    
    /// <summary>
    /// Whether the software can be offered for launch on the Finish page
    /// </summary>
    public static bool ShouldLaunch(SoftwareTitle title)
    {
      // Titles offered for launch return true and the rest return false. Any title not listed
      // throws ArgumentOutOfRangeException, so a new SoftwareTitle member must be added here, or
      // building the Finish page fails once such a component is installed.
      switch (title)
      {
        case SoftwareTitle.PrintQualityTool:
        case SoftwareTitle.ScaleTool:
        case SoftwareTitle.EasyPrint:
        case SoftwareTitle.PowerTouchCreate9200:
        case SoftwareTitle.RegistrationSoftware:
          return true;
        case SoftwareTitle.PS4Tool:
        case SoftwareTitle.ColorAlignCL:
          return false;
        case SoftwareTitle.TransactionTerminal:
        case SoftwareTitle.ColorAlign:
          return true;
        case SoftwareTitle.GSInstaller9000Or8000:
          return false;
        case SoftwareTitle.ColorAlignPT:
          return true;
        case SoftwareTitle.GSInstaller11:
          return false;
        case SoftwareTitle.GSInstaller:
          return true;
        case SoftwareTitle.PrinterUtility:
          return false;
        case SoftwareTitle.VendorUnisoftwareWinPCS:
        case SoftwareTitle.VendorSyranexDocLOC:
        case SoftwareTitle.VendorHTMediaLOC:
        case SoftwareTitle.PrintNodeRx:
        case SoftwareTitle.TorlafenCareConfig:
        case SoftwareTitle.GenuineConsumables:
        case SoftwareTitle.TroubleshootingTool:
          return true;
        case SoftwareTitle.PerformanceFirmwareUpdater:
        case SoftwareTitle.VendorIzarusRemoteUpdater:
        case SoftwareTitle.VendorFenermoFirmwareUpdater:
        case SoftwareTitle.VendorRayzUpdater:
        case SoftwareTitle.PrintNodeRxMonitor:
        case SoftwareTitle.TorlafenCareMonitor:
          return false;
        default:
          throw new ArgumentOutOfRangeException(nameof(title), title, null);
      }
    }
  }
}
