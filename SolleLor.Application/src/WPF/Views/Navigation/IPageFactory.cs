/*
 * Creates the printer-selection and component-selection view models, and the installation info
 * that the component selection consumes. Both page factories receive the navigator along with
 * their input.
 */
using System.Collections.Generic;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.ComponentPages;
using SolleLor.Application.WPF.Views.SelectPages;
using SolleLor.Manifest;

namespace SolleLor.Application.WPF.Views.Navigation
{
    public interface IPageFactory
    {
        ISelectPrinters NewSelectPrinters(IEnumerable<PrinterModel> modelSelection, INavigatePages pages);
        ISelectComponentsForPrinter NewSelectComponentsForPrinter(IPrinterInstallationInfo info, INavigatePages pages);
        IPrinterInstallationInfo NewInstallationInfo(PrinterModel model, VersionPriority priority, InstallerManifest manifest);
    }
}
