using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for FinishView.xaml
    /// </summary>
    public partial class FinishView : UserControl
    {
        /// <summary>
        /// No logic beyond loading the XAML markup.
        /// </summary>
        public FinishView()
        {
            InitializeComponent();
        }
    }
}
