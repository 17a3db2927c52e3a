/*
 * Code-behind for a user control; the constructor only calls InitializeComponent, which loads the
 * matching XAML and assigns any elements named in it.
 */
using Torlafen.Common;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.Utilities.IdentificationHelpers;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.Navigation;
using Torlafen.Print;
using System.Windows;
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views.Network
{
    public partial class StaticIpReady : UserControl
    {
        public StaticIpReady()
        {
            InitializeComponent();
        }
    }
}
