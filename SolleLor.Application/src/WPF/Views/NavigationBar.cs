/*
 * Code-behind for the navigation bar; it only loads its XAML.
 */
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    public partial class NavigationBar : UserControl
    {
        public NavigationBar()
        {
            InitializeComponent();
        }
    }
}
