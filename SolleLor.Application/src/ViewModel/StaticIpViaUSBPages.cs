/*
 * Enumerates eight pages for setting a static IP over USB, valued zero to seven by position.
 */
namespace SolleLor.Application.ViewModel
{
    public enum StaticIpViaUSBPages
    {
        CurrentDynamic,
        SettingStaticIp,
        StaticSetFailed,
        ReadyToInstall,
        Installing,
        InstalledSuccessfully,
        InstallFailed,
        InstalledMissingPrintQueue
    }
}
