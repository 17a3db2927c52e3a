/*
 * Gathers what is needed to install one printer model from an InstallerManifest: the model's
 * driver, the software titles and supplemental drivers that go with it, and the .NET dependencies
 * of those titles. The constructor builds software and printer catalogs from the manifest and
 * version priority, then fills PostPrinterComponents in a fixed order: software found in the
 * catalog, supplemental model drivers, then .NET dependencies. It also sets up a printer
 * collection seeded with the model's registration and network discovery, which
 * GetInstalledPrinterAsync refreshes to find an installed printer of this model.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Torlafen.Common.Logging;
using SolleLor.Manifest;
using SolleLor.Devices;
using SolleLor.Application.ViewModel.ViewModels;
using Torlafen.Print;
using SolleLor.Application.WPF;

namespace SolleLor.Application.ViewModel
{
    ///<inheritdoc/>
    public class PrinterInstallationInfo : IPrinterInstallationInfo
    {
        /*-----NOTE-----
            PrinterInstallationInfo represents a Printer titled by PrinterModel, the software, and driver compatible
            with it. It also holds onto the PrinterCatalog and the SoftwareCatalog object that was built from the
            manifest it was given on construction.
        */

        /// <summary>
        /// Default constructor for <see cref="PrinterInstallationInfo"/>. Builds its own <see cref="SoftwareCatalog"/>
        /// and <see cref="PrinterCatalog"/> using, <paramref name="model"/>, <paramref name="manifest"/>,
        /// <paramref name="priority"/>, and <paramref name="trace"/>
        /// </summary>
        /// <param name="model">Value that represents the printer hardware this <see cref="PrinterInstallationInfo"/>
        /// should contain.</param>
        /// <param name="manifest">Holds the information for all possible printers being shown.</param>
        /// <param name="priority">Sets the setting for which version should be priortized. See
        /// <see cref="VersionPriority"/> for more information.</param>
        public PrinterInstallationInfo(PrinterModel model, InstallerManifest manifest, VersionPriority priority, ITrace trace)
        {
            Model = model;
            Trace = trace;
            // Both catalogs are built from the same manifest and priority passed in.
            SoftwareCatalog = new SoftwareCatalog(manifest, priority, Trace);
            PrinterCatalog = new PrinterCatalog(manifest, priority);
            PostPrinterComponentList = new List<IInstallationInfo>();
            // The driver entry comes from the catalog's record for this model; supplemental
            // drivers are gathered separately below.
            DriverComponent = PrinterCatalog.FromModel(Model).DriverInstallInformation;
            Registration = Model.GetRegistration();
            // Seeded with this model's registration only, with network discovery through a
            // NetworkExplorer and logging through the same trace.
            Printers = PrinterCollection.Builder
                                .FromRegistrations(
                                    new[] {
                                        Model.GetRegistration()
                                    }
                                )
                                .EnableNetworkDiscovery(new NetworkExplorer(Trace))
                                .WithTracing(Trace.TraceSource)
                                .Build();


            // The local functions below read Model, which is assigned first in the constructor, so
            // these calls have to stay after that assignment.
            HasBartender = getHasBartender();
            HasEthernet = getHasEthernet();

            var software = InstallationElements.GetSoftwareForModel(Model);

            // Titles with no catalog entry are skipped by TryAddTitle, so the list can hold fewer
            // software entries than the model lists.
            foreach (var softwareTitle in software)
            {
                TryAddTitle(softwareTitle);
            }

            var supplementalModels = InstallationElements.GetSupplementalModels(Model);
            foreach (var supplementalModel in supplementalModels)
            {
                var supplementalInfo = PrinterCatalog.FromModel(supplementalModel);
                PostPrinterComponentList.Add(supplementalInfo.DriverInstallInformation);
            }

            // Dependencies are looked up from the full title list, including titles TryAddTitle
            // skipped.
            foreach (var dependency in manifest.GetDotNetDependencies(software))
            {
                PostPrinterComponentList.Add(new DotNetInformation(dependency));
            }

            // Fixed model list; any model not named here gets false.
            bool getHasBartender()
            {
                switch (Model)
                {
                    case PrinterModel.Advantage4:
                    case PrinterModel.Advantage512:
                    case PrinterModel.Discovery3400:
                    case PrinterModel.Discovery5200:
                    case PrinterModel.Discovery6200:
                    case PrinterModel.Discovery7600:
                    case PrinterModel.Discovery8600:
                    case PrinterModel.V8:
                        return true;
                    default:
                        return false;
                }
            }
            bool getHasEthernet()
            {
                switch (Model)
                {
                    case PrinterModel.Advantage512:
                    case PrinterModel.Advantage4:
                    case PrinterModel.Discovery8600:
                    case PrinterModel.SignatureSlideEVO:
                    case PrinterModel.SignatureCassetteEVO:
                    case PrinterModel.SignatureLite:
                    case PrinterModel.V8:
                    case PrinterModel.SmartWriteLegacy:
                        return true;
                    default:
                        return false;
                }
            }
        }

        ///<inheritdoc/>
        public DeviceDriverInformation DriverComponent { get; }

        public bool HasBartender { get; }
        public bool HasEthernet { get; }

        ///<inheritdoc/>
        public PrinterModel Model { get; }
        /// <summary>
        /// Yields the private list in the order the constructor filled it.
        /// </summary>
        public IEnumerable<IInstallationInfo> PostPrinterComponents => PostPrinterComponentList;
        public IPrinterCollection Printers { get; private set; }

        ///<inheritdoc/>
        public IRegistration<ITorlafenPrinter> Registration { get; }
        public PTCreateVersion SelectedPTCreateVersion { get; set; }
        private List<IInstallationInfo> PostPrinterComponentList { get; }
        private PrinterCatalog PrinterCatalog { get; }
        private SoftwareCatalog SoftwareCatalog { get; }
        private ITrace Trace { get; }

        /// <summary>
        /// Refreshes the collection first, then returns the first printer whose CodeName equals the
        /// model's enum name and that is not Disabled, or null when none matches.
        /// </summary>
        public async Task<ITorlafenPrinter?> GetInstalledPrinterAsync()
        {
            await Printers.RefreshAllPrintersAsync();
            return Printers.GetCollection().FirstOrDefault(p => p.CodeName == Model.ToString() && p.CurrentState != SystemStatus.Disabled);
        }

        ///<inheritdoc/>
        public bool ShouldInstallTitle(SoftwareTitle title)
        {
            // Only SoftwareInformation entries count, so driver and .NET entries never match; a
            // title missing from the list gives false.
            return PostPrinterComponents.OfType<SoftwareInformation>().Any(s => s.Title == title && s.ShouldInstall);
        }

        /// <summary>
        /// A null from FromTitle means the catalog has no entry for this title, and the title is
        /// left out.
        /// </summary>
        private void TryAddTitle(SoftwareTitle title)
        {
            var softwareInfo = SoftwareCatalog.FromTitle(title);
            if (softwareInfo == null)
            {
                return;
            }

            PostPrinterComponentList.Add(softwareInfo);
        }
    }
}
