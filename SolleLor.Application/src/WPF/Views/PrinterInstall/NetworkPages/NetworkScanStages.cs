/*
 * Names two scan stages, IpSweep as zero and RefreshPrinters as one.
 */
namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public enum NetworkScanStages
    {
        IpSweep,
        RefreshPrinters
    }
}
