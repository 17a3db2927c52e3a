/*
 * View model for picking a printer installation type. The bound SelectInstallTypeCommand passes
 * the chosen PrinterInstallType to SelectInstallType. That method logs the choice, stores it in
 * InstallType with a change notification, and then asks the navigator for the next page.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command.Generic;
using SolleLor.Application.WPF.Views.Navigation;
using System.Windows.Input;

namespace SolleLor.Application.WPF.Views.PrinterInstall
{
    public class SelectPrinterInstallationVM : ViewModelBase
    {
        public SelectPrinterInstallationVM(INavigatePages pages, ITrace trace)
        {
            Navigator = pages;
            Trace = trace;
            SelectInstallTypeCommand = new RelayCommand<PrinterInstallType>(SelectInstallType);
        }

        private INavigatePages Navigator { get; }
        private ITrace Trace { get; }

        public ICommand SelectInstallTypeCommand { get; }

        private PrinterInstallType _installType;
        public PrinterInstallType InstallType
        {
            get { return _installType; }
            set
            {
                _installType = value;
                OnPropertyChanged();
            }
        }

        private void SelectInstallType(PrinterInstallType type)
        {
            Trace.Info($"Selected installation type. Navigating. [InstallType: {type}]");
            // The choice is stored before NextPage runs, so anything that reads InstallType during
            // navigation already sees it.
            InstallType = type;
            Navigator.NextPage(false);
        }
    }
}
