using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for ApplicationFlowView.xaml
    /// </summary>
    public partial class ApplicationFlowView : UserControl
    {
        /// <summary>
        /// No logic beyond loading the XAML markup.
        /// </summary>
        public ApplicationFlowView()
        {
            InitializeComponent();
        }
    }
}
