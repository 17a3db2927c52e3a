using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for SelectNetworkMode.xaml
    /// </summary>
    public partial class SelectNetworkMode : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; the view depends entirely on its data bindings.
        /// </summary>
        public SelectNetworkMode()
        {
            InitializeComponent();
        }
    }
}
