/*
 * Lists three USB printer statuses: none found, all offline, or any online.
 */
namespace SolleLor.Application.WPF.Views.PrinterInstall.UsbPages
{
    public enum UsbPrinterInstallsStatus
    {
        NoneFound,
        AllOffline,
        AnyOnline
    }
}
