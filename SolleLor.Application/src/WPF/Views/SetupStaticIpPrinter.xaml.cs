/*
 * Code-behind for a WPF user control with no logic of its own; InitializeComponent builds its
 * XAML-defined layout.
 */
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for SetupStaticIpPrinter.xaml
    /// </summary>
    public partial class SetupStaticIpPrinter : UserControl
    {
        public SetupStaticIpPrinter()
        {
            InitializeComponent();
        }
    }
}
