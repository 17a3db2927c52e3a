/*
 * Lists three network device install pages, numbered zero to two by position.
 */
namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public enum InstallNetworkDevicesPages
    {
        EnumDevices,
        StaticViaUsb,
        InstallDevice
    }
}
