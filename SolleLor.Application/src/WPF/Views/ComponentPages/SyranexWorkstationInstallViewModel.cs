using System;
using System.Windows.Input;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using SolleLor.Application.WPF.Views.FinishPage;
using SolleLor.Application.WPF.Views.Navigation;

namespace SolleLor.Application.WPF.Views.ComponentPages
{
    public class SyranexWorkstationInstallViewModel : ViewModelBase
    {
        public SyranexWorkstationInstallViewModel(INavigatePages pageNavigator, ITrace trace)
        {
            PageNavigator = pageNavigator;
            Trace = trace;
            OpenSyranexWorkstationWebpageCommand = new RelayCommand(_ => OpenWorkstationDownloadPage());
        }

        ITrace Trace { get; }

        public INavigatePages PageNavigator { get; }

        public ICommand OpenSyranexWorkstationWebpageCommand { get; }

        /// <summary>
        /// Stored without a scheme, because the scheme is added when the Uri is built; including
        /// one here would give a malformed address.
        /// </summary>
        public string SyranexWorkstationInstallUrl => @"workstation.example";


        /// <summary>
        /// Launch the web page.
        /// </summary>
        public void OpenWorkstationDownloadPage()
        {
            WebLauncher.OpenUrl(new Uri("https://" + SyranexWorkstationInstallUrl), Trace);
        }
    }
}
