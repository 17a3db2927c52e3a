/*
 * Distinguishes USB from network printer installs; USB, as zero, is the enum's default value.
 */
namespace SolleLor.Application.WPF.Views.PrinterInstall
{
    public enum PrinterInstallType
    {
        USB,
        Network
    }
}
