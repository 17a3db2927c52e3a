/*
 * Builds view models for the installer's page flow from settings fixed at construction: vendor,
 * file store locations, transfer mode, offline flag, trace and version priority. Each New method
 * creates one page view model and passes it the shared trace. NewSelectPrinters also builds the
 * offline installer options from the same model list.
 */
using Torlafen.Common.Logging;
using SolleLor.Application.WPF.Views.ComponentPages;
using SolleLor.Application.WPF.Views.CreateOfflineInstaller;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Application.WPF.Views.SelectPages;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Manifest;
using Torlafen.WEB;
using Torlafen.WEB.Locations;
using System.Collections.Generic;
using System.Collections.Immutable;
using SolleLor.Application.WPF;

namespace SolleLor.Application.ViewModel
{
    public class ViewModelFactory : IPageFactory
    {
        public VersionPriority Priority { get; }
        public Vendor Oem { get; }
        public IFileStoreLocations SourceLocations { get; }
        public FileStoreTransferMode SourceTransferMode { get; }
        public bool OfflineMode { get; }
        public ITrace Trace { get; }

        public ViewModelFactory(Vendor oem, IFileStoreLocations sourceLocations, FileStoreTransferMode sourceTransferMode, bool offlineMode, ITrace trace, VersionPriority priority)
        {
            Oem = oem;
            SourceLocations = sourceLocations;
            SourceTransferMode = sourceTransferMode;
            OfflineMode = offlineMode;
            Trace = trace;
            Priority = priority;
        }

        public IPrinterInstallationInfo NewInstallationInfo(PrinterModel model, VersionPriority priority, InstallerManifest manifest)
        {
            // The priority argument is used here, not the factory's Priority property, which only
            // NewSelectPrinters reads.
            return new PrinterInstallationInfo(model, manifest, priority, Trace);
        }

        public ISelectComponentsForPrinter NewSelectComponentsForPrinter(IPrinterInstallationInfo info, INavigatePages pages)
        {
            return new ChooseComponentsViewModel(info, Trace, pages);
        }

        public ISelectPrinters NewSelectPrinters(IEnumerable<PrinterModel> modelSelection, INavigatePages pages)
        {
            // The options view model gets an immutable snapshot of the selection taken now.
            // SelectPrinterVM receives the sequence as it was passed in.
            var optionsVM = new OfflineInstallerOptionsVM(SourceLocations, SourceTransferMode, modelSelection.ToImmutableArray(), Priority);

            return new SelectPrinterVM(Oem, modelSelection, pages, OfflineMode, optionsVM, Trace);
        }
    }
}
