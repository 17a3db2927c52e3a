/*
 * Lists three connection kinds: dynamic IP, dynamic host name and static IP.
 */
namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public enum NetworkConnectionType
    {
        DynamicIp,
        DynamicHostName,
        StaticIp
    }
}
