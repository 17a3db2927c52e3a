/*
 * Code-behind for the install-components view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for InstallComponentsView.xaml
    /// </summary>
    public partial class InstallComponentsView : UserControl
    {
        public InstallComponentsView()
        {
            InitializeComponent();
        }
    }
}
