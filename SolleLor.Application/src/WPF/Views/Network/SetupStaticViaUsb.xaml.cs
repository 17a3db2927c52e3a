/*
 * Code-behind for a user control whose constructor calls InitializeComponent to build the visual
 * tree declared in the matching XAML; no other behavior is defined in this code.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.Net;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command.Generic;
using Torlafen.Common.Utilities.IdentificationHelpers;
using SolleLor.Application.ViewModel.Models;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.InstallPages;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Application.WPF.Views.PrinterInstall;
using Torlafen.Print;
using Torlafen.Print.Printers;
using Torlafen.SystemPrinter;
using Torlafen.SystemPrinter.Windows;
using System.Windows;
using System.Windows.Controls;
using IP = Torlafen.Common.Net.IP;

namespace SolleLor.Application.WPF.Views.Network
{
    /// <summary>
    /// Interaction logic for SetupStaticViaUsb.xaml
    /// </summary>
    public partial class SetupStaticViaUsb : UserControl
    {
        public SetupStaticViaUsb()
        {
            // This call must run before any element named in the markup is used, because those
            // fields are assigned inside it.
            InitializeComponent();
        }
    }
}
