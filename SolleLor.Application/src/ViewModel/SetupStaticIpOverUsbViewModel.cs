/*
 * Runs the static-IP-over-USB setup for one printer and then installs it as a network printer.
 * FromPrinterAsync checks the printer, reads its network settings, serial and description over
 * USB, and fills the input fields, falling back to the host's own mask and gateway.
 * SetPrinterStaticIpCommand then applies the typed settings through ConfigureForStaticIpAction and
 * keeps the network printer it returns. InstallPrinterCommand uses that network printer, so it
 * needs a successful static-IP step first. The Page property moves through the setup states, and
 * ReturnToDevices hands control back to the list that owns this view model.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using Torlafen.Common.UI.WPF.Command.Generic;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages;
using Torlafen.Print;
using Torlafen.Print.Connection;
using Torlafen.Print.Modules;
using Torlafen.Print.PrinterDefinitions;
using Torlafen.Print.Printers;

namespace SolleLor.Application.ViewModel
{
  /// <summary>
  /// This class is special.
  /// Unlike most views, this one isn't fire-and-forget.
  /// It can still happen that more than one of these might exist at once, but there should generally be only 1, and it returns to a different list of printers.
  /// </summary>
  public class SetupStaticIpOverUsbViewModel : ViewModelBase, IStaticIpInstaller, INotifyDataErrorInfo
  {
    /// <summary>
    /// Holds validation errors by property name; HasErrors, GetErrors and ErrorsChanged all read
    /// from this one provider, so WPF binding validation shows whatever the Description and
    /// PrinterName setters add.
    /// </summary>
    public DictionaryDataErrorProvider<InputErrors> ErrorProvider { get; } = new();

    /// <summary>
    /// Forwards subscriptions straight to the provider, so a change in the provider reaches the
    /// view without being raised here.
    /// </summary>
    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
    {
      add => ErrorProvider.ErrorsChanged += value;
      remove => ErrorProvider.ErrorsChanged -= value;
    }

    #region Events

    public event EventHandler? ReturnToDevices;

    #endregion Events

    #region Private Fields

    private string? _description;
    private IPAddress? _gatewayIp;
    private IPAddress? _ipAddress;
    private MacAddress? _macAddress;
    private StaticIpViaUSBPages _page;
    private string? _printerName;
    private SetStaticIpStates _setStaticState;
    private IPAddress? _subnetMask;
    private NetworkConfiguration? _recentNetworkConfig;

    #endregion Private Fields

    #region Public Constructors

    /// <summary>
    /// Private, so FromPrinterAsync is the only way in; it reads the printer and fills the fields
    /// before the view sees the object.
    /// </summary>
    private SetupStaticIpOverUsbViewModel(IHaveNetworkConnection printer, ConstructorRegistry constructors, ISystemInformation systemInfo, StaticIpInput staticIpSettings, INavigatePages navigator, ITrace trace)
    {
      UsbPrinter = printer;
      Constructors = constructors;
      SystemInfo = systemInfo;
      StaticIpSettings = staticIpSettings;
      Trace = trace;
      DeviceInstaller = new(Trace);

      // Read once at construction; a later change in the navigator's next page does not show here.
      NextPage = navigator.PeekNextPage;

      // The second lambda is the can-execute test, so the button stays disabled while
      // StaticIpSettings reports any error.
      SetPrinterStaticIpCommand = new AsyncCommand<object, bool>(async _ => await SetUsbStaticIp(), _ => !StaticIpSettings.HasErrors);
      // Reports true whether the install succeeds or not; the outcome is shown only through Page.
      InstallPrinterCommand = new AsyncCommand<object, bool>(async _ =>
      {
        await InstallPrinter();
        return true;
      });
      ReturnToDevicesCommand = new RelayCommand(_ =>
      {
        // CancelSource is null until SetUsbStaticIp has run once. Leaving while that is running cancels
        // its token.
        this.CancelSource?.Cancel();
        ReturnToDevices?.Invoke(this, new EventArgs());
      });
      // The false argument is passed as is to the navigator's NextPage.
      ContinueCommand = new RelayCommand(_ =>
      {
        navigator.NextPage(false);
      });
    }

    #endregion Public Constructors

    #region Public Properties

    public ConstructorRegistry Constructors { get; }

    public ISystemInformation SystemInfo { get; }

    public StaticIpInput StaticIpSettings { get; }

    public IHaveNetworkConnection UsbPrinter { get; }

    #endregion Public Properties

    #region Private Properties

    private NetworkDeviceInstaller DeviceInstaller { get; }

    private IHaveNetworkConnection? NetworkPrinter { get; set; }

    private ITrace Trace { get; }

    #endregion Private Properties

    #region Public Commands

    public ICommand ContinueCommand { get; }

    public ICommand InstallPrinterCommand { get; }

    public ICommand ReturnToDevicesCommand { get; }

    public ICommand SetPrinterStaticIpCommand { get; }

    #endregion Public Commands

    #region Public Properties

    /// <summary>
    /// Checks run again on every set: longer than 64 characters adds TooLong, and any non-ASCII
    /// character adds InvalidCharacter. Both errors can be present at once.
    /// </summary>
    public string? Description
    {
      get => _description;
      set
      {
        _description = value;
        ErrorProvider.ClearErrors(nameof(Description));
        // The setter expects a non-null value, since Length is read without a check.
        if (_description!.Length > 64) { ErrorProvider.AddError(nameof(Description), InputErrors.TooLong); }
        if (HasNonASCIIChars(_description)) { ErrorProvider.AddError(nameof(Description), InputErrors.InvalidCharacter); }
        OnPropertyChanged(nameof(Description));
      }
    }

    public IPAddress GatewayIP
    {
      get => _gatewayIp!;
      set
      {
        _gatewayIp = value;
        OnPropertyChanged(nameof(GatewayIP));
      }
    }

    public IPAddress IpAddress
    {
      get => _ipAddress!;
      private set
      {
        _ipAddress = value;
        OnPropertyChanged(nameof(IpAddress));
      }
    }

    public MacAddress MacAddress
    {
      get => _macAddress!;
      set
      {
        _macAddress = value;
        OnPropertyChanged(nameof(MacAddress));
      }
    }

    public InstallerPage? NextPage { get; }

    public StaticIpViaUSBPages Page
    {
      get => _page;
      set
      {
        _page = value;
        OnPropertyChanged(nameof(Page));
      }
    }

    /// <summary>
    /// Longer than 255 characters adds TooLong, and a backslash or comma anywhere adds
    /// InvalidCharacter. For example, "Front, Desk" gets InvalidCharacter.
    /// </summary>
    public string? PrinterName
    {
      get => _printerName;
      set
      {
        _printerName = value;
        ErrorProvider.ClearErrors(nameof(PrinterName));
        if (_printerName!.Length > 255) { ErrorProvider.AddError(nameof(PrinterName), InputErrors.TooLong); }
        if (_printerName.Any(c => (c == '\\' || c == ','))) { ErrorProvider.AddError(nameof(PrinterName), InputErrors.InvalidCharacter); }
        OnPropertyChanged(nameof(PrinterName));
      }
    }

    public PrinterDescription? RecentDescription { get; set; }

    public string? RecentSerial { get; set; }

    public SetStaticIpStates SetStaticState
    {
      get => this._setStaticState;
      set
      {
        this._setStaticState = value;
        OnPropertyChanged(nameof(SetStaticState));
      }
    }

    public IPAddress SubnetMask
    {
      get => _subnetMask!;
      set
      {
        _subnetMask = value;
        OnPropertyChanged(nameof(SubnetMask));
      }
    }

    public bool HasErrors => ErrorProvider.HasErrors;

    #endregion Public Properties

    #region Private Properties

    private CancellationTokenSource? CancelSource { get; set; }

    /// <summary>
    /// Each non-null config is copied into IpAddress, SubnetMask and GatewayIP, which raise change
    /// notifications. A null config leaves those values as they were.
    /// </summary>
    private NetworkConfiguration RecentNetworkConfig
    {
      get => _recentNetworkConfig!;
      set
      {
        _recentNetworkConfig = value;
        if (_recentNetworkConfig is not null)
        {
          IpAddress = _recentNetworkConfig.IpAddress!;
          SubnetMask = _recentNetworkConfig.StaticSubnetMask!;
          GatewayIP = _recentNetworkConfig.StaticGatewayIP!;
        }
      }
    }

    #endregion Private Properties

    #region Public Methods

    public IEnumerable GetErrors(string propertyName)
    {
      return ErrorProvider.GetErrors(propertyName);
    }

    #endregion Public Methods

    #region Internal Methods

    /// <summary>
    /// Throws if the printer has no network support, is offline or its values cannot be read over
    /// USB. RefreshUsbValues must succeed before RecentNetworkConfig and RecentDescription are read
    /// below.
    /// </summary>
    internal static async Task<SetupStaticIpOverUsbViewModel> FromPrinterAsync(ITorlafenPrinter printer, ConstructorRegistry constructors, ISystemInformation systemInfo, INavigatePages navigator, ITrace trace)
    {
      if (printer is not IHaveNetworkConnection networkPrinter)
      {
        throw new InvalidOperationException("Cannot create a Static IP printer over USB if the printer does not support networking...");
      }

      if (!printer.IsOnline)
      {
        throw new PrinterException("Printer was offline");
      }

      var input = new StaticIpInput();
      // RefreshUsbValues is an instance method, so the object is built before any printer data is
      // read.
      var installer = new SetupStaticIpOverUsbViewModel(networkPrinter, constructors, systemInfo, input, navigator, trace);
      if (!await installer.RefreshUsbValues())
      {
        throw new PrinterException("Printer values could not be read over USB");
      }

      // Reads the MAC from the printer's cached network settings and not from RecentNetworkConfig.
      installer.MacAddress = networkPrinter.NetworkSettings.MacAddressValue!;

      input.IpAddressSetting = CoerceBadIp(installer.RecentNetworkConfig.IpAddress)?.ToString() ?? "";
      input.SubnetMaskSetting = (CoerceBadIp(installer.RecentNetworkConfig.StaticSubnetMask) ?? NetworkUtils.GetSubnetMask()).ToString();
      input.GatewayIpSetting = (CoerceBadIp(installer.RecentNetworkConfig.StaticGatewayIP) ?? NetworkUtils.GetDefaultGateway()).ToString();
      // Seeds Description from the printer, which also runs its validation.
      installer.Description = installer.RecentDescription!.Text;
      installer.Page = StaticIpViaUSBPages.CurrentDynamic;

      return installer;
    }

    /// <summary>
    /// A null address and 255.255.255.255 carry the same meaning.
    /// This coerces 255.255.255.255 back to null for simplicity's sake.
    /// </summary>
    private static IPAddress? CoerceBadIp(IPAddress? ip)
    {
      if (ip is null) { return null; }
      if (ip.Equals(IPAddress.Broadcast)) { return null; }
      return ip;
    }

    private static bool HasNonASCIIChars(string str)
    {
      // An ASCII character encodes to one UTF-8 byte, so the counts match only for pure ASCII. For
      // "Café", 5 bytes against a length of 4 returns true.
      return (System.Text.Encoding.UTF8.GetByteCount(str) != str.Length);
    }

    #endregion Internal Methods

    #region Private Methods

    /// <summary>
    /// Returns early if Description or PrinterName has errors. After that, each path ends by
    /// setting Page to one of the install result states.
    /// </summary>
    private async Task InstallPrinter()
    {
      if (HasErrors)
      {
        Trace.Warning("Installer had errors. Cancelling install finish.");
        return;
      }

      try
      {
        Page = StaticIpViaUSBPages.Installing;

        // The IP comes from the live TCP connection of the printer returned by the static-IP step.
        // A connection of any other type gives null and the InstallFailed page.
        var ip = (NetworkPrinter!.Connection as TcpPrinterAPI)?.ConnectionInfo.IpAddress;
        if(ip == null)
        {
          Trace.Error("IP address should not be null.");
          Page = StaticIpViaUSBPages.InstallFailed;
          return;
        }
        
        // The same address string is passed for both of the last two arguments.
        DeviceInstaller.InstallPrinter(NetworkPrinter.Driver, PrinterName!, ip.ToString(), ip.ToString());

        // The new and current description texts both go to SetDescriptionAsync. RecentDescription
        // is replaced only when it returns true, so later comparisons use what the printer holds.
        if (await NetworkPrinterSettings.SetDescriptionAsync(NetworkPrinter, Description!, RecentDescription!.Text, Trace))
        {
          RecentDescription = new PrinterDescription(Description!);
        }

        await NetworkUtils.RefreshPrintQueueForPrinter(NetworkPrinter, SystemInfo);
        // Success is split on whether a print queue was found after the refresh, not on whether
        // InstallPrinter ran.
        Page = NetworkPrinter.PrintQueue is not null ? StaticIpViaUSBPages.InstalledSuccessfully : StaticIpViaUSBPages.InstalledMissingPrintQueue;
      }
      catch (Exception e)
      {
        Trace.Error(ExceptionMessage.Handled(e, "Exception encountered while installing printer."));
        Page = StaticIpViaUSBPages.InstallFailed;
      }
    }

    /// <summary>
    /// Same read sequence as RefreshUsbValues, but over the network printer. Any exception returns
    /// false, and values read before the failure are kept.
    /// </summary>
    private async Task<bool> RefreshNetworkValues()
    {
      if (NetworkPrinter is null || !NetworkPrinter.IsOnline) { return false; }

      try
      {
        Trace.Info("Refreshing printer values from TCP connection.");
        RecentNetworkConfig = await NetworkPrinter.NetworkSettings.GetNetworkConfiguration(true);
        RecentSerial = await NetworkPrinter.DeviceInfo!.GetDeviceSerialNumber(true);
        RecentDescription = await NetworkPrinter.DeviceInfo.GetDescriptionAsync(true);
        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Reads the config, then the serial, then the description. FromPrinterAsync relies on the
    /// config and description being set when this returns true.
    /// </summary>
    private async Task<bool> RefreshUsbValues()
    {
      if (!UsbPrinter.IsOnline) { return false; }

      try
      {
        Trace.Info("Refreshing printer values from USB connection.");
        RecentNetworkConfig = await UsbPrinter.NetworkSettings.GetNetworkConfiguration(true);
        RecentSerial = await UsbPrinter.DeviceInfo!.GetDeviceSerialNumber(true);
        RecentDescription = await UsbPrinter.DeviceInfo.GetDescriptionAsync(true);
        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Returns false with the StaticSetFailed page on a failed result or any exception. Validation
    /// errors return false before the page changes.
    /// </summary>
    private async Task<bool> SetUsbStaticIp()
    {
      if (StaticIpSettings.HasErrors) { Trace.Warning("Cannot set printer to Static IP using current settings."); return false; }
      try
      {
        Page = StaticIpViaUSBPages.SettingStaticIp;
        var ip = StaticIpSettings.IpAddress;
        var mask = StaticIpSettings.SubnetMask;
        var gateway = StaticIpSettings.GatewayIp;

        // Progress<T> posts ProgressChanged to the synchronization context captured here, so
        // SetStaticState updates arrive on the thread that created it.
        var progress = new Progress<SetStaticIpStates>();
        progress.ProgressChanged += (s, state) => { this.SetStaticState = state; };

        // A new source for each attempt; ReturnToDevicesCommand cancels whichever one is current.
        CancelSource = new CancellationTokenSource();
        var result = await ConfigureForStaticIpAction.Configure(UsbPrinter, Constructors, SystemInfo, ip, mask, gateway, Trace, progress, CancelSource.Token);

        if (result.Success)
        {
          NetworkPrinter = result.ResultPrinter!;
          
          await RefreshNetworkValues();
          // The host name is taken from the TCP connection's cached info page and used to build a
          // default name. For example, driver "X" and host "lab1" give "X (lab1)".
          var host = (NetworkPrinter.Connection as TcpPrinterAPI)?.CachedInfoPage!.Value!.HostName;
          PrinterName = $"{NetworkPrinter.Driver.DriverName} ({host})";
          Page = StaticIpViaUSBPages.ReadyToInstall;
          return true;

        }
        else
        {
          Page = StaticIpViaUSBPages.StaticSetFailed;
          return false;
        }

      }
      catch (Exception e)
      {
        Trace.Error(ExceptionMessage.Handled(e, "Exception encountered while setting static IP."));
        Page = StaticIpViaUSBPages.StaticSetFailed;
        return false;
      }
    }

    #endregion Private Methods

  }
}
