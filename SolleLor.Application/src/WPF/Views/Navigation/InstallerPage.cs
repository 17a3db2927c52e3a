/*
 * Lists fourteen installer pages, numbered zero to thirteen by position; the peeks in
 * INavigatePages return these values or null.
 */
namespace SolleLor.Application.WPF.Views.Navigation
{
    public enum InstallerPage
    {
        Select,
        Setup,
        Choose,
        PTCreateLicense,
        InstallDriver,
        InstallSoftware,
        Register,
        Finish,
        MissingConnection,
        UsbPrinterInstallation,
        SelectConnectionType,
        NetworkPrinterInstallation,
        BartenderInstall,
        SyranexWorkstationInstall
    }
}
