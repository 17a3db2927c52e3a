/*
 * Code-behind for the Syranex workstation install view; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for SyranexWorkstationInstallView.xaml
    /// </summary>
    public partial class SyranexWorkstationInstallView : UserControl
    {
        public SyranexWorkstationInstallView()
        {
            InitializeComponent();
        }
    }
}
