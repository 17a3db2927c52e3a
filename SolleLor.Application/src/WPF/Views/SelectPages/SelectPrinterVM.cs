/*
 * Backs the printer selection page and its offline installer button. The constructor wraps each
 * model in a SelectedPrinterRecord and picks a layout from the count: several models start with
 * nothing selected, a single model is preselected, and an empty list throws. Selection flows
 * through SelectedLogo, whose setter also notifies SelectedPrinter and the confirm command, and
 * confirming moves to the next page. Offline installer creation asks for confirmation and disables
 * its own command. It shows a wait cursor while OfflineVm builds the installer, then reports the
 * result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Torlafen.Common.Logging;
using SolleLor.Application.WPF.Properties;
using SolleLor.Application.WPF.Views.CreateOfflineInstaller;
using SolleLor.Application.WPF.Views.Navigation;
using Torlafen.WEB;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SolleLor.Application.WPF.Views.SelectPages
{
    public record SelectedPrinterRecord(PrinterModel Model)
    {
        /// <summary>
        /// Fixed from Model at construction: 30 for the five models listed and 24 for every other
        /// model.
        /// </summary>
        public int Height { get; } = Model switch
        {
            PrinterModel.Steel_9Series or PrinterModel.Steel_33inch or
            PrinterModel.FusePro_9Series or PrinterModel.FusePro_33inch or
            PrinterModel.Industrial_9Series => 30,
            _ => 24
        };
    }

    public class SelectPrinterVM : ObservableObject, ISelectPrinters
    {
        public SelectPrinterVM(Vendor oem, IEnumerable<PrinterModel> selectFromModels, INavigatePages pageNavigator, bool offlineMode, OfflineInstallerOptionsVM offlineVm, ITrace trace)
        {
            PageNavigator = pageNavigator;
            OfflineMode = offlineMode;
            OfflineVm = offlineVm;
            Trace = trace;
            // Materialised once, so later counts and IsSinglePrinter see a fixed list even if the
            // source sequence changes.
            PrinterSelection = selectFromModels.Select(s => new SelectedPrinterRecord(s)).ToImmutableArray();

            int printerSelectionCount = PrinterSelection.Count();

            // Enabled only once a printer is selected; SelectedLogo's setter refreshes it.
            ConfirmSelectionCommand = new RelayCommand(
                                                ConfirmSelection,
                                                () => SelectedPrinter.HasValue);

            // Needs the feature flag and online mode, and no creation that is running or has
            // already succeeded.
            StartOfflineInstallerCreationCommand = new AsyncRelayCommand(
                StartOfflineInstallerCreation,
                () => OfflineInstallerFlag && !OfflineMode && CanCreateOfflineInstaller);

            if (printerSelectionCount > 1) // Multiple printers to select from
            {
                SelectedLogo = null;
                LetsGetStartedAlignment = HorizontalAlignment.Left;
                CanvasColumn = 1;
            }
            else if (printerSelectionCount == 1) // only one printer to choose from
            {
                // With one model it is preselected, so confirm is enabled at once.
                SelectedLogo = PrinterSelection.First();
                LetsGetStartedAlignment = HorizontalAlignment.Right;
                CanvasColumn = 0;
            }
            else // No printers to choose from
            {
                throw new ArgumentException("Select printers was created with a printer list with no elements");
            }
        }

        public bool OfflineMode { get; }
        public OfflineInstallerOptionsVM OfflineVm { get; }
        public INavigatePages PageNavigator { get; }
        public ITrace Trace { get; }
        public bool DisplayOfflineInstallerButton => !OfflineMode && OfflineInstallerFlag;

        public AsyncRelayCommand StartOfflineInstallerCreationCommand { get; }

        public async Task StartOfflineInstallerCreation()
        {
            if (!CanCreateOfflineInstaller)
            {
                return;
            }

            var doCreateOfflineInstaller = MessageBox.Show($"{Strings.OfflineInstallerLocation}{OfflineVm.TargetFilepath}{Environment.NewLine}{Environment.NewLine}{Strings.OfflineInstallerDescription}{Environment.NewLine}{Environment.NewLine}{Strings.ContinueQuestion}", Strings.OfflineInstaller_CreateButtonText, MessageBoxButton.YesNo) == MessageBoxResult.Yes;

            if (!doCreateOfflineInstaller)
            {
                return;
            }

            // Disabled before the await so the button cannot start a second creation; it stays
            // disabled after a success.
            CanCreateOfflineInstaller = false;
            StartOfflineInstallerCreationCommand.NotifyCanExecuteChanged();
            try
            {
                // The main window shows a wait cursor until the finally block restores the arrow,
                // even if creation throws.
                System.Windows.Application.Current.MainWindow.Cursor = Cursors.Wait;

                var creationSuccess = await OfflineVm.CreateOfflineInstallerAsync();
                if (creationSuccess)
                {
                    MessageBox.Show(Strings.OfflineInstaller_Success, Strings.Success);
                    // Explorer's /select switch opens the containing folder with the new file
                    // highlighted, and the path is quoted so spaces survive.
                    var argument = "/select,\"" + OfflineVm.TargetFilepath + "\"";
                    Process.Start(new ProcessStartInfo { Arguments = argument, FileName = "explorer.exe" });
                }
                else
                {
                    MessageBox.Show(Strings.OfflineInstaller_Failure, Strings.ErrorEncountered);
                    // Only a reported failure re-enables the command for another attempt.
                    CanCreateOfflineInstaller = true;
                    StartOfflineInstallerCreationCommand.NotifyCanExecuteChanged();
                }
            }
            finally
            {
                System.Windows.Application.Current.MainWindow.Cursor = Cursors.Arrow;
            }
        }

        public RelayCommand ConfirmSelectionCommand { get; }
        public HorizontalAlignment LetsGetStartedAlignment { get; }
        private void ConfirmSelection()
        {
            // Guard for direct calls; the command's CanExecute already requires a selection.
            if (!SelectedPrinter.HasValue)
            {
                throw new InvalidOperationException("Selected Printer cannot be confirmed if it is null");
            }
            Trace.Info($"Printer selection confirmed. [Model: {SelectedPrinter}]");
            PageNavigator.NextPage(false);
        }

        /// <summary>
        /// Matches the single-model layout chosen in the constructor.
        /// </summary>
        public bool IsSinglePrinter => PrinterSelection.Count() == 1;
        public IEnumerable<SelectedPrinterRecord> PrinterSelection { get; }

        private SelectedPrinterRecord _selectedLogo;
        public SelectedPrinterRecord SelectedLogo
        {
            get => _selectedLogo;
            set
            {
                // SetProperty compares records by value, so selecting the same model again raises
                // no notifications.
                if (SetProperty(ref _selectedLogo, value))
                {
                    OnPropertyChanged(nameof(SelectedPrinter));
                    ConfirmSelectionCommand.NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Derived, so it is notified from SelectedLogo's setter, and it is null while nothing is
        /// selected.
        /// </summary>
        public PrinterModel? SelectedPrinter => SelectedLogo?.Model;

        /// <summary>
        /// Setting this raises nothing, so callers call NotifyCanExecuteChanged on the command
        /// themselves.
        /// </summary>
        public bool CanCreateOfflineInstaller { get; set; } = true;

        /// <summary>
        /// Read once from the feature flags when the view model is created.
        /// </summary>
        public bool OfflineInstallerFlag { get; } = FeatureFlags.Default.OfflineMode;

        /// <summary>
        /// The constructor assigns it in every case that does not throw, so this initial 1 is
        /// always overwritten.
        /// </summary>
        public int CanvasColumn { get; } = 1;

        public void SelectFromModel(PrinterModel model)
        {
            // Builds a new record, which is equal to the current one when the model matches.
            SelectedLogo = new SelectedPrinterRecord(model);
        }
    }
}
