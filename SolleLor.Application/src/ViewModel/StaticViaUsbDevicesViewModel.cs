/*
 * Keeps a live list of online USB printers that can be given a static IP, and opens a
 * SetupStaticIpOverUsbViewModel for the chosen one. A polling timer refreshes the USB printers in
 * a shared printer collection. Its added and removed events feed MaintainedList, which holds every
 * USB printer, and InstalledPrinters, which holds only those that reached online. Starting an
 * install stops polling, and the child's ReturnToDevices event restarts it. Start and Stop control
 * polling from outside.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using Torlafen.Common.UI.WPF.Command.Generic;
using Torlafen.Common.UI.WPF.MVVM;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages;
using SolleLor.Application.WPF.Views.PrinterInstall.UsbPages;
using Torlafen.Print;
using Torlafen.Print.Connection;

namespace SolleLor.Application.ViewModel
{
  /// <summary>
  /// Provides a list of online USB printers that can be set up with a static IP.
  /// </summary>
  public class StaticViaUsbDevicesViewModel : ViewModelBase
  {
    /// <summary>
    /// Used to run every InstalledPrinters change on the UI dispatcher.
    /// </summary>
    private IInteractionService Interaction { get; } = new Win32InteractionService();
    public ObservableCollection<DisplayPrinterStaticViaUsbViewModel> InstalledPrinters { get; } = new ObservableCollection<DisplayPrinterStaticViaUsbViewModel>();

    /// <summary>
    /// Holds every USB printer seen, online or not, so InstallStatus can tell AllOffline from
    /// NoneFound.
    /// </summary>
    private List<ITorlafenPrinter> MaintainedList { get; } = new List<ITorlafenPrinter>();

    private SetupStaticIpOverUsbViewModel? _installingPrinter;

    #region Events

    public event EventHandler? ReturnToDevices;

    #endregion Events

    #region Public Constructors

    public StaticViaUsbDevicesViewModel(ConstructorRegistry constructors, ISystemInformation systemInfo, INavigatePages navigator, ITrace trace)
    {
      Constructors = constructors;
      SystemInfo = systemInfo;
      Navigator = navigator;
      Trace = trace;
      // RefreshTypes.Everything is passed to the collection builder; RefreshPrinters calls
      // RefreshUsbPrintersAsync on it.
      Printers = PrinterCollection.Builder
        .FromRegistry(constructors)
        .WithTracing(trace.TraceSource)
        .WithRefreshType(RefreshTypes.Everything)
        .Build();

      Printers.PrinterAdded += Printers_PrinterAdded;
      Printers.PrinterRemoved += Printers_PrinterRemoved;

      // Calls RefreshPrinters on each tick once Start is called; it does not run from the
      // constructor.
      RefreshPolling = new PollingTimer("Static Over USB Enum", RefreshPrinters, 1000);

      NetworkDiscoveryEnumCommand = new RelayCommand((obj) =>
      {
        ReturnToDevices?.Invoke(this, new EventArgs());
      });

      InstallDeviceCommand = new RelayCommand<DisplayPrinterStaticViaUsbViewModel>(StartInstallDevice);

      ContinueCommand = new RelayCommand((obj) =>
      {
        navigator.NextPage(false);
      });
    }


    #endregion Public Constructors

    #region Public Properties

    public ConstructorRegistry Constructors { get; }

    public ISystemInformation SystemInfo { get; }

    #endregion Public Properties

    #region Private Properties

    private INavigatePages Navigator { get; }

    private IPrinterCollection Printers { get; }

    private PollingTimer RefreshPolling { get; }

    private ITrace Trace { get; }

    #endregion Private Properties

    #region Public Commands

    public System.Windows.Input.ICommand ContinueCommand { get; }

    public System.Windows.Input.ICommand InstallDeviceCommand { get; }

    public System.Windows.Input.ICommand NetworkDiscoveryEnumCommand { get; }

    #endregion Public Commands

    #region Public Properties

    public InstallerPage? NextPage { get; }

    public SetupStaticIpOverUsbViewModel? InstallingPrinter
    {
      get
      {
        return _installingPrinter;
      }
      set
      {
        // Detaching from the old installer first means a replaced installer can no longer restart
        // polling or clear this property.
        if(_installingPrinter is not null) { _installingPrinter.ReturnToDevices -= ReturnToUsbDevices; }
        _installingPrinter = value;
        if(_installingPrinter is not null) { _installingPrinter.ReturnToDevices += ReturnToUsbDevices; }
        OnPropertyChanged(nameof(InstallingPrinter));
      }
    }

    public UsbPrinterInstallsStatus InstallStatus
    {
      get
      {
        // AnyOnline looks at the listed entries, AllOffline and NoneFound at every USB printer
        // found, online or not. Non-USB printers in the collection do not count.
        if(InstalledPrinters.Any(p => p.IsOnline()))
        {
          return UsbPrinterInstallsStatus.AnyOnline;
        }
        else if (MaintainedList.Any())
        {
          return UsbPrinterInstallsStatus.AllOffline;
        }
        else
        {
          return UsbPrinterInstallsStatus.NoneFound;
        }
      }
    }
    #endregion Public Properties

    #region Internal Methods

    internal void Start()
    {
      RefreshPolling.Start();
    }

    internal void Stop()
    {
      RefreshPolling.Stop();
    }

    #endregion Internal Methods

    #region Private Methods

    private async Task AddOnlinePrinter(ITorlafenPrinter printer)
    {
      // The wait's result is not checked, so the display entry is built whether or not the printer
      // reached Ready.
      await printer.WaitForStatusAsync(SystemStatus.Ready, 25000, 1000);
      var toAdd = await DisplayPrinterStaticViaUsbViewModel.FromPrinterAsync(printer, Trace);

      // A collection bound to a WPF view must be changed on its dispatcher thread, and this can
      // run from a background refresh.
      // The online-status handler may have added the printer while this one waited for Ready.
      Interaction.Dispatch(() =>
      {
        if (!InstalledPrinters.Any(p => p.Printer == printer)) { InstalledPrinters.Add(toAdd); }
      });
      OnPropertyChanged(nameof(InstallStatus));
    }

    /// <summary>
    /// async void handlers cannot be awaited, so every exception is caught and traced here rather
    /// than escaping to the caller's context.
    /// </summary>
    private async void Printer_OnlineStatusChanged(ITorlafenPrinter printer, bool isOnline)
    {
      try
      {
        var containsExisting = InstalledPrinters.Any(p => p.Printer == printer);

        if (!containsExisting && printer.IsOnline)
        {
          await this.AddOnlinePrinter(printer);
        }
        else if (containsExisting && !printer.IsOnline)
        {
          RemoveOfflinePrinter(printer);
        }
      }
      catch (Exception ex)
      {
        Trace.Error(ExceptionMessage.Handled(ex, "Unexpected exception when handling status change"));
      }
    }

    /// <summary>
    /// Printers that are not on a USB connection are ignored and get no status subscription.
    /// </summary>
    private async void Printers_PrinterAdded(object? sender, ITorlafenPrinter printer)
    {
      try
      {
        if (printer.Connection is not UsbPrinterApi) { return; }
        // The lambda captures this printer, so the handler knows which device changed without
        // using the sender.
        printer.OnlineStatusChanged += (s, isOnline) => { Printer_OnlineStatusChanged(printer, isOnline); };
        MaintainedList.Add(printer);

        // Offline printers stay only in MaintainedList until their status handler sees them come
        // online.
        if (!printer.IsOnline) { return; }
        await AddOnlinePrinter(printer);
      }
      catch (Exception ex)
      {
        Trace.Error(ExceptionMessage.Handled(ex, "Unexpected exception when adding printer."));
      }
    }

    private void Printers_PrinterRemoved(object? sender, ITorlafenPrinter printer)
    {
      try
      {
        // Removed from both lists, so InstallStatus stops counting the printer.
        MaintainedList.Remove(printer);
        RemoveOfflinePrinter(printer);
      }
      catch (Exception ex)
      {
        Trace.Error(ExceptionMessage.Handled(ex, "Unexpected exception when removing printer."));
      }
    }

    private async Task RefreshPrinters()
    {
      await Printers.RefreshUsbPrintersAsync();
      // InstallStatus is computed, so it is raised after each poll for the view to read it again.
      OnPropertyChanged(nameof(InstallStatus));
    }

    private void RemoveOfflinePrinter(ITorlafenPrinter printer)
    {
      var toRemove = InstalledPrinters.FirstOrDefault(u => u.Printer == printer);
      if (toRemove is not null)
      {
        // The lookup runs on the calling thread, but the removal is dispatched to the UI thread.
        Interaction.Dispatch(() => InstalledPrinters.Remove(toRemove));
        OnPropertyChanged(nameof(InstallStatus));
      }
    }

    /// <summary>
    /// Setting InstallingPrinter to null also detaches this handler from the finished installer.
    /// </summary>
    private void ReturnToUsbDevices(object? sender, EventArgs e)
    {
      RefreshPolling.Start();
      InstallingPrinter = null;
    }

    private async void StartInstallDevice(DisplayPrinterStaticViaUsbViewModel display)
    {
      // Polling stays paused while the installer is shown, until ReturnToUsbDevices restarts it.
      // An installer that cannot be made leaves the list polling again.
      RefreshPolling.Stop();
      try
      {
        InstallingPrinter = await SetupStaticIpOverUsbViewModel.FromPrinterAsync(display.Printer, Constructors, SystemInfo, this.Navigator, Trace);
      }
      catch (Exception ex)
      {
        Trace.Error(ExceptionMessage.Handled(ex, "Unexpected exception when starting the static IP setup."));
        RefreshPolling.Start();
      }
    }

    #endregion Private Methods

  }
}
