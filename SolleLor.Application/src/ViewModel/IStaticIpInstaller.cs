/*
 * Declares what a static-IP installer exposes for binding: two editable strings and two read-only
 * commands.
 */
using System.Windows.Input;

namespace SolleLor.Application.ViewModel
{
    public interface IStaticIpInstaller
    {
        string Description { get; set; }
        ICommand InstallPrinterCommand { get; }
        string PrinterName { get; set; }
        ICommand SetPrinterStaticIpCommand { get; }
    }
}
