/*
 * Lists three network install modes, numbered zero to two by position.
 */
namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public enum NetworkInstallModes
    {
        DynamicIP,
        HostName,
        StaticIP
    }
}
