/*
 * Code-behind for a WPF user control; its content and bindings all come from its XAML, loaded by
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for InstallUsbDevicesView.xaml
    /// </summary>
    public partial class InstallUsbDevicesView : UserControl
    {
        public InstallUsbDevicesView()
        {
            InitializeComponent();
        }
    }
}
