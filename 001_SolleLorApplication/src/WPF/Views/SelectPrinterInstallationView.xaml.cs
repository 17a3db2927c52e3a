using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for SelectPrinterInstallationView.xaml
    /// </summary>
    public partial class PrinterInstallationTypeView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; the class name differs from the file name.
        /// </summary>
        public PrinterInstallationTypeView()
        {
            InitializeComponent();
        }
    }
}
