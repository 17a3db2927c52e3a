using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for SetupDynamicPrinter.xaml
    /// </summary>
    public partial class SetupDynamicPrinter : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML content; named elements stay null until it runs.
        /// </summary>
        public SetupDynamicPrinter()
        {
            InitializeComponent();
        }
    }
}
