/*
 * Code-behind for a WPF user control whose constructor does nothing beyond building its
 * XAML-declared layout.
 */
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for NetworkDeviceInstallerView.xaml
    /// </summary>
    public partial class NetworkDeviceInstallerView : UserControl
    {
        public NetworkDeviceInstallerView()
        {
            InitializeComponent();
        }
    }
}
