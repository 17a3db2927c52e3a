using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for PrinterInstallationTypeView.xaml
    /// </summary>
    public partial class PrinterInstallationTypeView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML.
        /// </summary>
        public PrinterInstallationTypeView()
        {
            InitializeComponent();
        }
    }
}
