/*
 * Names two install requests: start the install, or switch to static.
 */
namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public enum InstallerRequestOptions
    {
        StartInstall,
        SwitchToStatic
    }
}
