/*
 * Lists five network installer pages, from mode selection to success, numbered zero to four.
 */
namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public enum NetworkInstallerPages
    {
        SelectMode,
        SettingUpPrinter,
        Installing,
        InstallFailed,
        InstalledSuccessfully
    }
}
