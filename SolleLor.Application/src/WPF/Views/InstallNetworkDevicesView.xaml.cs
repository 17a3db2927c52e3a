/*
 * Code-behind for a WPF user control with no logic of its own; InitializeComponent builds the
 * element tree its XAML declares.
 */
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for InstallNetworkDevicesView.xaml
    /// </summary>
    public partial class InstallNetworkDevicesView : UserControl
    {
        public InstallNetworkDevicesView()
        {
            InitializeComponent();
        }
    }
}
