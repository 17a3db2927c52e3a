/*
 * Code-behind for a WPF user control; its constructor only loads the layout defined in the
 * matching XAML.
 */
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for EnumNetworkDevicesView.xaml
    /// </summary>
    public partial class EnumNetworkDevicesView : UserControl
    {
        public EnumNetworkDevicesView()
        {
            InitializeComponent();
        }
    }
}
