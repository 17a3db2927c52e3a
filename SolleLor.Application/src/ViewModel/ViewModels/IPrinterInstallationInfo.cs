/*
 * Gathers the printer model, driver, registration, printer collection and extra components of one
 * installation behind a single interface, so several pages can share the same installation
 * details.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Torlafen.Print;

namespace SolleLor.Application.ViewModel.ViewModels
{
    /// <summary>
    /// SelectedPTCreateVersion is the only settable member. GetInstalledPrinterAsync yields one
    /// printer, not a collection.
    /// </summary>
    public interface IPrinterInstallationInfo
    {
        DeviceDriverInformation DriverComponent { get; }
        bool HasBartender { get; }
        bool HasEthernet { get; }
        PrinterModel Model { get; }
        IPrinterCollection Printers { get; }
        IRegistration<ITorlafenPrinter> Registration { get; }
        PTCreateVersion SelectedPTCreateVersion { get; set; }
        IEnumerable<IInstallationInfo> PostPrinterComponents { get; }
        /// <summary>
        /// Asynchronous, so callers must await the returned task to get the installed printer.
        /// </summary>
        Task<ITorlafenPrinter> GetInstalledPrinterAsync();
        /// <summary>
        /// Lets each software title be accepted or skipped individually; the rule itself belongs to
        /// the implementation.
        /// </summary>
        bool ShouldInstallTitle(SoftwareTitle title);
    }
}
