/*
 * Code-behind for a WPF user control; its constructor only loads the layout declared in the
 * matching XAML.
 */
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for SetupHostNamePrinter.xaml
    /// </summary>
    public partial class SetupHostNamePrinter : UserControl
    {
        public SetupHostNamePrinter()
        {
            InitializeComponent();
        }
    }
}
