/*
 * Holds the options for building an offline installer: source locations, transfer mode, version
 * priority, the printer models to include and a target folder path the view can edit. The
 * constructor selects every offered model and proposes a folder under the user's Personal folder,
 * named from this assembly's file name and version. CreateOfflineInstallerAsync passes the current
 * selection and path to OfflineInstallerCreator and returns its result.
 */
using System.Collections.Immutable;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Torlafen.Common.Logging;
using SolleLor.Application.WPF.OfflineMode;
using SolleLor.Application.WPF.Views.CreateOfflineInstaller;
using Torlafen.WEB;
using Torlafen.WEB.Locations;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SolleLor.Application.WPF.Views.CreateOfflineInstaller
{
    public class OfflineInstallerOptionsVM : ObservableObject
    {
        #region Backing fields

        private string _targetFilepath;

        #endregion

        /// <summary>
        /// Taken from the shared TracerST instance rather than passed into the constructor.
        /// </summary>
        public ITrace Trace { get; } = TracerST.Instance;

        public OfflineInstallerOptionsVM(IFileStoreLocations sourceLocations, FileStoreTransferMode sourceTransferMode, ImmutableArray<PrinterModel> printerModelSelection, VersionPriority priority)
        {
            SourceLocations = sourceLocations;
            SourceTransferMode = sourceTransferMode;
            PrinterModelSelection = printerModelSelection;
            Priority = priority;
            // The selection starts as every offered model; assigning a new array later leaves
            // PrinterModelSelection as it was.
            SelectedPrinterModels = printerModelSelection;

            // Strip path and extension from assembly name.
            var assemblyName = typeof(OfflineInstallerOptionsVM).Assembly.GetName();
            var version = assemblyName.Version;
            var assemblyFilename = Path.GetFileNameWithoutExtension(assemblyName.CodeBase);
            var folderName = $"{assemblyFilename}.{version}.Offline";
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            TargetFilepath = Path.Combine(folderPath, folderName);
        }

        #region Immutable properties

        public ImmutableArray<PrinterModel> PrinterModelSelection { get; }
        public VersionPriority Priority { get; }
        public IFileStoreLocations SourceLocations { get; }

        public FileStoreTransferMode SourceTransferMode { get; }

        #endregion

        #region Mutable properties

        /// <summary>
        /// A plain auto-property that raises no change notification, so the view is not told when
        /// code replaces the selection.
        /// </summary>
        public ImmutableArray<PrinterModel> SelectedPrinterModels { get; set; }

        public string TargetFilepath
        {
            get => _targetFilepath;
            set
            {
                // SetProperty raises PropertyChanged only when the new value differs from the
                // stored one.
                SetProperty(ref _targetFilepath, value);
            }
        }

        #endregion

        public async Task<bool> CreateOfflineInstallerAsync()
        {
            // A new creator is built for each call from the values current at that moment, so
            // later property changes do not reach a creation already running.
            var creator = new OfflineInstallerCreator(SelectedPrinterModels, TargetFilepath, SourceLocations, SourceTransferMode, Priority);
            return await creator.CreateOfflineInstallerAsync();
        }
    }
}
